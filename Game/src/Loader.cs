using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Loads mod files (textures, .obj meshes, text) from disk or http. The async loads run as
/// coroutines on this persistent object and end by sending their completion message.
/// </summary>
public class Loader : MonoBehaviour
{
	public static Loader instance = null;
	readonly HashSet<string> watched = new HashSet<string>();

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public string SyncGetText(string path)
	{
		return File.ReadAllText(path);
	}

	/// <summary>
	/// Puts the image into material's property (the main texture when null); notify then gets
	/// "OnTextureLoaded" with the texture.
	/// </summary>
	public void AsyncLoadTextureInto(string path, GameObject notify, Material material, string property = null,
	                                 TextureWrapMode wrap = TextureWrapMode.Repeat, bool mipmap = true, FilterMode filter = FilterMode.Bilinear)
	{
		Watch(path, property, null, material, null);
		StartCoroutine(LoadTexture(path, notify, material, property, wrap, mipmap, filter));
	}

	/// <summary>
	/// Reads the .obj through ObjReader into meshFilter (its shared mesh when useSharedMesh); then
	/// message goes to notify, or to the mesh filter's object when notify is null.
	/// </summary>
	public void AsyncLoadMeshInto(string path, MeshFilter meshFilter, GameObject notify, string message, bool useSharedMesh)
	{
		Watch(path, null, meshFilter != null ? meshFilter.gameObject : null, null, message);
		StartCoroutine(LoadMesh(path, meshFilter, notify, message, useSharedMesh));
	}

	IEnumerator LoadTexture(string path, GameObject notify, Material material, string property, TextureWrapMode wrap, bool mipmap, FilterMode filter)
	{
		WWW www = new WWW(ToUrl(path));
		yield return www;
		if (www.error != null)
		{
			Debug.LogWarning("Loader: " + www.error);
			yield break;
		}
		Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, mipmap);
		if (!tex.LoadImage(www.bytes))
		{
			Debug.LogWarning("Loader: not an image: " + path);
			yield break;
		}
		tex.name = Path.GetFileNameWithoutExtension(path);
		tex.wrapMode = wrap;
		tex.filterMode = filter;
		if (material != null)
		{
			material.SetTexture(property ?? "_MainTex", tex);
		}
		if (notify != null)
		{
			notify.SendMessage("OnTextureLoaded", tex, SendMessageOptions.DontRequireReceiver);
		}
	}

	IEnumerator LoadMesh(string path, MeshFilter meshFilter, GameObject notify, string message, bool useSharedMesh)
	{
		WWW www = new WWW(ToUrl(path));
		yield return www;
		if (www.error != null)
		{
			Debug.LogWarning("Loader: " + www.error);
			yield break;
		}
		Mesh mesh = ObjReader.instance.ConvertString(www.text, Path.GetFileNameWithoutExtension(path));
		if (meshFilter == null)
		{
			yield break;
		}
		if (useSharedMesh)
		{
			meshFilter.sharedMesh = mesh;
		}
		else
		{
			meshFilter.mesh = mesh;
		}
		GameObject target = notify != null ? notify : meshFilter.gameObject;
		if (!string.IsNullOrEmpty(message))
		{
			target.SendMessage(message, mesh, SendMessageOptions.DontRequireReceiver);
		}
	}

	// The first load of a file into a material or object starts its hot-reload watch (Loader_Hotload reloads it while the code editor is open).
	void Watch(string path, string property, GameObject go, Material material, string message)
	{
		if (!watched.Add(path + "|" + (material != null ? material.GetInstanceID() : go != null ? go.GetInstanceID() : 0))) return;
		Loader_Hotload hotload = GetComponent<Loader_Hotload>();
		if (hotload == null) hotload = gameObject.AddComponent<Loader_Hotload>();
		hotload.WatchFileChanges(path, property, go, material, message);
	}

	// Local paths become file:// addresses; http and file addresses pass unchanged.
	static string ToUrl(string path)
	{
		return path.Contains("://") ? path : new Uri(Path.GetFullPath(path)).AbsoluteUri;
	}
}
