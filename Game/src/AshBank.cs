using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps the loudness curve (ash) of the current song and caches each song's curve in an ash file
/// under the persistent data folder, so a second choice of a song skips the decode.
/// </summary>
public class AshBank
{
	public float[] ashSums;

	static AshBank instance;

	public static AshBank Instance
	{
		get {
			if (instance == null)
			{
				instance = new AshBank();
			}
			return instance;
		}
	}

	public void SetAshSums(float[] sums)
	{
		ashSums = sums;
	}

	/// <summary>
	/// A file in persistentDataPath/folder named by a hash of the song's path, keeping the path's
	/// extension; the folder is made if needed.
	/// </summary>
	public string GetCachePath(Song song, string folder)
	{
		string dir = Application.persistentDataPath + "/" + folder;
		Directory.CreateDirectory(dir);
		string name = BitConverter.ToString(MD5.HashData(Encoding.UTF8.GetBytes(song.Path))).Replace("-", "");
		return dir + "/" + name + System.IO.Path.GetExtension(song.Path.Split('?')[0]);
	}

	public IEnumerator AttemptLoadAsh(Song song)
	{
		ReadAshFile(song, false);
		yield break;
	}

	public IEnumerator SaveAsh(Song song, float[] sums)
	{
		SetAshSums(sums);
		WriteAshFile(song);
		yield break;
	}

	/// <summary>
	/// Sets ashSums from the song's ash file, or to null when there is none or the song file is
	/// newer than it; reportMissing logs that case.
	/// </summary>
	public void ReadAshFile(Song song, bool reportMissing)
	{
		ashSums = null;
		string ash = AshPath(song);
		string file = song.getSpecialPath();
		if (!File.Exists(ash) || (File.Exists(file) && File.GetLastWriteTimeUtc(file) > File.GetLastWriteTimeUtc(ash)))
		{
			if (reportMissing) Debug.Log("AshBank: no ash file for " + song.Path);
			return;
		}
		try
		{
			using (BinaryReader br = new BinaryReader(File.OpenRead(ash)))
			{
				float[] sums = new float[br.ReadInt32()];
				for (int i = 0; i < sums.Length; i++) sums[i] = br.ReadSingle();
				ashSums = sums;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("AshBank: cannot read " + ash + ": " + e.Message);
		}
	}

	/// <summary>
	/// Writes ashSums to the song's ash file; an empty curve (a failed decode) is not stored.
	/// </summary>
	public void WriteAshFile(Song song)
	{
		if (ashSums == null || ashSums.Length == 0)
		{
			Debug.LogError("AshBank: no loudness curve to store for " + song.Path);
			return;
		}
		using (BinaryWriter bw = new BinaryWriter(File.Create(AshPath(song))))
		{
			bw.Write(ashSums.Length);
			foreach (float f in ashSums) bw.Write(f);
		}
	}

	string AshPath(Song song)
	{
		return GetCachePath(song, "ash") + ".ash";
	}
}
