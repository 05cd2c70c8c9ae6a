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
	// The music service's folder tree, entered from the music folder; kept signed in for the session.
	public static SoundCloud soundCloud = new SoundCloud();
	static readonly string scRoot = "sc:" + Path.DirectorySeparatorChar;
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
			entries.Add(scRoot);
		}
		List<string> dirs = new List<string>();
		List<string> files = new List<string>();
		if (dir.StartsWith(scRoot))
		{
			soundCloud.getFolder(dir, dirs, files);
			dirs = dirs.ConvertAll(d => dir + d + Path.DirectorySeparatorChar);
			files = files.ConvertAll(t => dir + t);
		}
		else
		{
			dirs.AddRange(Directory.GetDirectories(dir));
			foreach (string f in Directory.GetFiles(dir))
			{
				if (Array.IndexOf(songExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0) files.Add(f);
			}
		}
		dirs.Sort(StringComparer.OrdinalIgnoreCase);
		files.Sort(StringComparer.OrdinalIgnoreCase);
		entries.AddRange(dirs);
		entries.AddRange(files);

		scrollList.ClearList(true);
		foreach (string e in entries)
		{
			IUIListObject item = scrollList.CreateItem(prefab_ListItem);
			// A music-service title may hold the separator, so it is all that follows the folder.
			item.Text = e == null ? "Random song from your library" : e == scRoot ? "SoundCloud/" : (e.StartsWith(scRoot) ? e.Substring(dir.Length).TrimEnd(Path.DirectorySeparatorChar) : Path.GetFileName(e.TrimEnd(Path.DirectorySeparatorChar))) + (IsFolder(e) ? "/" : "");
			item.AddValueChangedDelegate(UIGlobals.Instance.ListItemClickedDelegate);
		}
		// The rows are linked in a ring for the gamepad and keyboard; the first row takes the focus.
		// Sideways moves go through the list's own compass, whose first child is the first row.
		UIGamepadCompass listCompass = scrollList.GetComponent<UIGamepadCompass>();
		if (listCompass != null) listCompass.ClearChildren();
		for (int i = 0; i < entries.Count; i++)
		{
			UIGamepadCompass c = scrollList.GetItem(i).gameObject.GetComponent<UIGamepadCompass>();
			c.parentCompass = listCompass;
			if (listCompass != null) listCompass.AddChild(c);
			c.nextUp = scrollList.GetItem((i + entries.Count - 1) % entries.Count).gameObject.GetComponent<UIGamepadCompass>();
			c.nextDown = scrollList.GetItem((i + 1) % entries.Count).gameObject.GetComponent<UIGamepadCompass>();
		}
		if (entries.Count > 0) UIGamepadManager.instance.HoverFocusTo(scrollList.GetItem(0).gameObject);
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
		if (e == scRoot && !soundCloud.getLoggedIn())
		{
			soundCloud.login(() => { soundCloud.hideLoginWindow(); history.Add(e); Fill(); }, () => { soundCloud.hideLoginWindow(); Debug.LogError("SongSelector: SoundCloud login failed"); });
			return;
		}
		if (IsFolder(e))
		{
			history.Add(e);
			Fill();
			return;
		}
		Song song = e == null ? ASDatabase.instance.GetRandomSong() : GetSong(e);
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
			Playlist.Add(GetSong(entries[i]));
		}
		Music.Instance.SetCurrentSong(song);
	}

	// A music-service folder ends with the separator, so it needs no lookup.
	static bool IsFolder(string e)
	{
		return e != null && (e.StartsWith(scRoot) ? e.EndsWith(Path.DirectorySeparatorChar) : Directory.Exists(e));
	}

	static Song GetSong(string e)
	{
		return e.StartsWith(scRoot) ? soundCloud.getSong(e) : Music.Instance.GetSongWithMetaData(e);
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
