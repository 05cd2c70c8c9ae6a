/*
 * In the editor, on GameplayStart, draws a 256x128 side profile of the track heights and writes it
 * as Minimap.png under the data path. Each column samples one Highway node, places a line at its
 * height in the node color, and fills below it.
 */
using UnityEngine;
using System.IO;

public class Track2D_PictureMaker : MonoBehaviour
{
    void OnEnable() {
        Messenger.AddListener("GameplayStart", OnGameplayStart);
    }

    void OnDisable() {
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);
    }

    void OnGameplayStart() {
        if(Application.isEditor) {
            Texture2D mapTex = GenerateMinimapEmblem();
            Output2DImageFromTexture(mapTex);
        }
    }

    Texture2D GenerateMinimapEmblem() {
        TrackServer.Node[] nodes = Highway.Instance.rings;
        
        int imageResX = 256;
        int imageResY = 128;
        
        Texture2D tex = new Texture2D(imageResX, imageResY);
        Color[] colors = new Color[imageResX*imageResY];
        for(int i = 0; i < colors.Length; i++) {
            colors[i] = new Color(0f, 0f, 0f, 0f);
        }
        tex.SetPixels(colors);
        
        int highestY = -1;
        bool eightyPercentAlpha = true;
        bool seventyFivePercentAlpha = false;
        for(int i = 0; i < imageResX; i++) {
            float ratio = i/(float)imageResX;
            // Column i reads node floor(nodes.Length*i/256). With 1000 nodes, column 128 reads
            // node 500.
            int nodeIndex = (int)(nodes.Length*ratio);

            float nodeYPos = nodes[nodeIndex].pos.y;
            float nodeYPosFlatter = nodeYPos - Highway.Instance.trackBounds_Min.y;

            float lessFlattered = nodeYPosFlatter / (Highway.Instance.trackBounds_Max.y-Highway.Instance.trackBounds_Min.y);
            // Height normalized to the track's y range maps to rows from 15 up, which leaves a
            // 15-row base. Halfway up gives 15+(int)(113*0.5)=71.
            int truePixel = 15 + (int)((imageResY-15) * lessFlattered);
            if(highestY < 0) {
                highestY = truePixel;
            }
            tex.SetPixel(i, truePixel, nodes[nodeIndex].color);

            if(seventyFivePercentAlpha) {
                Color col = nodes[nodeIndex].color;
                tex.SetPixel(i, Mathf.Max(0, truePixel-1), nodes[nodeIndex].color);
                tex.SetPixel(i, Mathf.Max(0, truePixel-2), nodes[nodeIndex].color);
                
                for(int j = truePixel-3; j >= 0; j--) {
                    tex.SetPixel(i, j, col);                    
                    col *= .97f;
                }
            } else if(eightyPercentAlpha) {
                tex.SetPixel(i, Mathf.Max(0, truePixel-1), nodes[nodeIndex].color);
                tex.SetPixel(i, Mathf.Max(0, truePixel-2), nodes[nodeIndex].color);
                
                for(int j = truePixel-3; j >= 0; j--) {
                    tex.SetPixel(i, j, new Color32(246,225,142,255));
                }
            } else {
                tex.SetPixel(i, Mathf.Max(0,truePixel-1), nodes[nodeIndex].color);
                tex.SetPixel(i, Mathf.Max(0,truePixel-2), nodes[nodeIndex].color);
            }
        }
        
        // The bottom row, and the left column up to the first column's height, are painted opaque
        // black as an outline.
        for(int i = 0; i < imageResX; i++) {
            tex.SetPixel(i, 0, new Color(0f, 0f, 0f, 1f));
        }
        for(int i = 0; i < highestY; i++) {
            tex.SetPixel(0, i, new Color(0f, 0f, 0f, 1f));
        }
        
        return tex;
    }

    void Output2DImageFromTexture(Texture2D texture) {
        byte[] bytes = texture.EncodeToPNG();     
        // FileMode.Create overwrites any earlier Minimap.png in the data folder.
        FileStream file = File.Open(Application.dataPath + "/Minimap.png", FileMode.Create, FileAccess.Write);     
        
        BinaryWriter binary = new BinaryWriter(file);     
        binary.Write(bytes);     
        file.Close();
    }
}
