/*
 * Static, shared song list with a cursor. Add creates the list on first use.
 */
using System;
using System.Collections.Generic;

public static class Playlist
{
	public static List<Song> songs;
	public static int index;

	public static void Clear()
	{
		if(songs != null)
		{
			songs.Clear();
		}
	}

	public static void Add(Song song)
	{
		if(songs == null)
		{
			songs = new List<Song>();
		}
		songs.Add(song);
	}

	/// <summary>
	/// Increments before reading, so from index 0 the first call returns songs[1]. Past the end it
	/// returns null while index keeps rising.
	/// </summary>
	public static Song AdvanceToNextSong()
	{
		index++;
		if(songs!=null)
		if(index < songs.Count)
		{
			return songs[index];
		}
		return null;
	}
}
