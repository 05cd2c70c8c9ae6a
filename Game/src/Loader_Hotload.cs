/*
 * Polls a local asset file for changes and reloads it as a texture or mesh through Loader while
 * the dev editor is open. WatchFileChanges starts one coroutine per file when the object is
 * active. The coroutine records the file's write time, checks it about every two seconds, and
 * reloads by file extension when it changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Loader_Hotload : MonoBehaviour {
    public void WatchFileChanges(string path, string textureName, GameObject destGo, Material destMat, string completionMessage) {
        // Coroutines cannot start on an inactive object.
        if (gameObject.activeSelf) {
            StartCoroutine(WatchForFileChanges(path, textureName, 2.0f, destGo, destMat, completionMessage));
        }
    }
     
    private IEnumerator WatchForFileChanges(String filePath, string textureName, float interval, GameObject destGo, Material destMat, string completionMessage) {
        bool fileContainsHttp = filePath.Contains("http:");
        // Paths containing "http:" are never watched, and nothing is watched unless the game
        // allows asset hotloading.
        if (!fileContainsHttp && Game.Instance.HotloadAssets()) {
            float lastRunTime = Time.realtimeSinceStartup;
            DateTime lastLoadedFileTime = File.GetLastWriteTime(filePath);
            while (true) {
                yield return new WaitForEndOfFrame();
                // Checked once per frame end, but the file is only read again after the interval
                // in real time has passed, so timing ignores Time.timeScale.
                if (Time.realtimeSinceStartup - lastRunTime > interval) {
                    lastRunTime = Time.realtimeSinceStartup;

                    // check that dev editor is open
                    if (CodeEditor.editorOpen) {
                        DateTime dt2 = File.GetLastWriteTime(filePath);
                        if (dt2 != lastLoadedFileTime) {
                            lastLoadedFileTime = dt2;
                            // we must reload the file
                            yield return new WaitForEndOfFrame();
                            // The last three characters, lowercased, choose the loader: "Tex.PNG"
                            // gives "png"; other extensions are skipped, though the new write time
                            // is still recorded.
                            string fileType = filePath.Substring(filePath.Length - 3, 3).ToLower();
                            switch (fileType) {
                                case "png":
                                case "jpg":
                                    {
                                        Loader.instance.AsyncLoadTextureInto(filePath, null, destMat, textureName, TextureWrapMode.Repeat, true, FilterMode.Bilinear);
                                        break;
                                    }
                                case "obj":
                                    {
                                        Debug.Log("Hotloading Mesh: " + filePath);
                                        Loader.instance.AsyncLoadMeshInto(filePath, destGo.GetComponent<MeshFilter>(), null, completionMessage, false);
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
        }
    }
}
