using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The song browser: lists the folders and song files of the music folder, with a random song from
/// the song library at the top, and makes the picked song current; the songs after it in its
/// folder become the playlist. Each folder entered is a history tab.
/// </summary>
public class SongSelector : MonoBehaviour
{
	public UIScrollList scrollList;
	public GameObject prefab_ListItem;

	static readonly string[] songExtensions = { ".wav", ".ogg", ".mp3" };
	List<string> history = new List<string>();
	// Full paths of the listed folders and files; null stands for the random library song.
	List<string> entries = new List<string>();

	void Start()
	{
		UIGlobals.Instance.RegisterSongSelector(this);
		Directory.CreateDirectory(Music.Instance.gameLibraryPath);
		history.Add(Music.Instance.gameLibraryPath);
		Fill();
	}

	void OnDestroy()
	{
		UIGlobals.Instance.DeRegisterSongSelector();
	}

	void Fill()
	{
		string dir = history[history.Count - 1];
		entries.Clear();
		if (history.Count == 1)
		{
			entries.Add(null);
		}
		List<string> dirs = new List<string>(Directory.GetDirectories(dir));
		List<string> files = new List<string>();
		foreach (string f in Directory.GetFiles(dir))
		{
			if (Array.IndexOf(songExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0) files.Add(f);
		}
		dirs.Sort(StringComparer.OrdinalIgnoreCase);
		files.Sort(StringComparer.OrdinalIgnoreCase);
		entries.AddRange(dirs);
		entries.AddRange(files);

		scrollList.ClearList(true);
		foreach (string e in entries)
		{
			IUIListObject item = scrollList.CreateItem(prefab_ListItem);
			item.Text = e == null ? "Random song from your library" : Directory.Exists(e) ? Path.GetFileName(e) + "/" : Path.GetFileName(e);
			item.AddValueChangedDelegate(UIGlobals.Instance.ListItemClickedDelegate);
		}
	}

	/// <summary>
	/// A folder is entered; a song that cannot be decoded is reported in the log and not chosen.
	/// </summary>
	public void OnListItemSelected(int index)
	{
		if (index < 0 || index >= entries.Count)
		{
			return;
		}
		string e = entries[index];
		if (e != null && Directory.Exists(e))
		{
			history.Add(e);
			Fill();
			return;
		}
		Song song = e == null ? ASDatabase.instance.GetRandomSong() : Music.Instance.GetSongWithMetaData(e);
		if (song == null)
		{
			Debug.LogError("SongSelector: the song library is empty");
			return;
		}
		float seconds = Music.Instance.GetDuration(song);
		if (seconds <= 0f)
		{
			Debug.LogError("SongSelector: " + song.Path + " is missing or not a playable song file");
			return;
		}
		song.DurationSeconds = seconds;
		song.durationMilliseconds = (uint)(seconds * 1000f);
		ASDatabase.instance.AddSong(song);

		Playlist.Clear();
		Playlist.index = 0;
		Playlist.Add(song);
		for (int i = index + 1; e != null && i < entries.Count; i++)
		{
			Playlist.Add(Music.Instance.GetSongWithMetaData(entries[i]));
		}
		Music.Instance.SetCurrentSong(song);
	}

	/// <summary>
	/// Goes up one folder (not above the music folder); refresh lists it at once.
	/// </summary>
	public void OnBackSelected(bool refresh)
	{
		if (history.Count > 1)
		{
			history.RemoveAt(history.Count - 1);
			if (refresh) Fill();
		}
	}

	/// <summary>
	/// Goes back to the folder of history tab tabNum (0 is the music folder).
	/// </summary>
	public void BackToHistoryTab(int tabNum)
	{
		if (tabNum >= 0 && tabNum < history.Count - 1)
		{
			history.RemoveRange(tabNum + 1, history.Count - tabNum - 1);
			Fill();
		}
	}
}
