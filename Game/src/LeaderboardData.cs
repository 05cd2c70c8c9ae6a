using UnityEngine;
using System;
using System.Xml.Serialization;

public class LeaderboardData{
	
	public Data 	data;
	public static LeaderboardData instance;
	
	public string currentSongKey;	//key for hash
	public string currentSongTitle;	//title to display online.
	public string currentSongArtist;//artist to display online.
	public int currentSongDuration;	//how long the song is, used for both demos and for in-game songs

	int activeUser = 0;
	
	/// <summary>
	/// currentSongDuration is left at its default of 0 here.
	/// </summary>
	public LeaderboardData(){
		Debug.LogWarning("#################Creating new LeaderboardData. Cleared currentSongTitle");
		data = new Data ();
		currentSongKey = null;
		currentSongTitle = null;
		currentSongArtist = null;
		
	}
	
	//a ton of methods defined, but they just call the same name method in LeaderboardContents
	
	
	bool scoreboardRun(int _activePlayer)
	{
		return LeaderboardContents.instance.leaderboardRun (_activePlayer);
	}
	
	bool scoreboardSet (string username, string title, string artist, string namekey, int universe, int score, int characterId, int duration, int density, byte[] shape)
	{
		return LeaderboardContents.instance.leaderboardSet(username, this.mangleName(duration, title), artist , namekey, universe, score, characterId, duration, density, shape);		
	}
	
	int scoreboardGet(string namekey, int universe, int duration, int rating)
	{
		return LeaderboardContents.instance.leaderboardGet(currentSongTitle, currentSongArtist, namekey, universe, duration, rating);	
	}
	/*
	 * Arguments: string that represents name of song.
	 * Returns: string that is used in the local score table, and used to identify a song by title and duration.
	 * 
	 * Not for using key as hash, used so that we can look up a song by title and get a score, and a shape for that
	 * score.
	 * */
	private String mangleName(int duration, string name)
	{
		String mangledName = name;
		mangledName = mangledName.ToLower();
		// Matched as substrings of the whole lowercased text, not as whole words, so "the" is also
		// stripped from inside words such as "other", and "and" from "band".
		string[] lst = {" ", "(", ")", "the", "and", "&", "[", "]", "'", "\"", "-", "albumversion", "originalmix"};
		
		// Order matters: spaces are removed before "albumversion" and "originalmix" are searched
		// for, so "Album Version" and "Original Mix" are caught too.
		foreach(string s in lst)
		{
			mangledName = mangledName.Replace(s,String.Empty);
		}
		// Duration goes in front, so one title at two lengths gives two keys. Example: duration
		// 215 with "The Song (Album Version)" gives "215song".
		return (duration.ToString() + mangledName);
	}
	
	public int GetSongID()										//this should not be used, check parameterized function.
	{
		return GetSongID(currentSongArtist, currentSongTitle, currentSongDuration);	
	}
	
	/*
	 * Arguments: Artist name, title of song, duration of song
	 * Return: songID in the leaderboard, or -3 if it doesn't match the current song.
	 * 
	 * Queries the LeaderboardContents for songID if the title, artist, and duration match what we were 
	 * trying to check.
	 * */
	public int GetSongID(string artist, string title, int duration)
	{
		// Plain string equality against the values from setSong, so any difference in case or
		// spacing returns -3 instead of querying.
		if (artist == currentSongArtist &&
			title == currentSongTitle && 
			duration == currentSongDuration)
			return LeaderboardContents.instance.GetSongID();
		else
			return -3;		
	}
	
	/*
	 * Arguments: Artist name of current song in game, title of current song in game, duration of current song in game
	 * Return: none
	 * 
	 * Sets the current song here, and mangles name for consumption by LeaderboardContents
	 * 
	 * Also sets duration, useful for about demo song duration, and using a score with a duration to help categorize
	 * scores
	 * 
	 * */
	public void setSong(string artist, string title, int duration)
	{
		
		currentSongTitle = title;
		currentSongArtist = artist;
		
		// The song key mangles artist and title together, while scoreboardSet mangles the title
		// alone, so the two strings differ for the same song.
		currentSongKey = mangleName(duration, artist + title);
		currentSongDuration = duration;
		
	}
	
	/*
	 * Arguments: none
	 * Return: none
	 * 
	 * Clears current song info
	 * */
	public void setNoSong()
	{
		currentSongKey = null;
		currentSongTitle = null;
		currentSongArtist = null;
		currentSongDuration = 0;
	}
	
	/*
	 * Arguments: Artist name, song title, elapsed, universe, and id of shape
	 * Return: none
	 * 
	 * Pass on information to leaderboard Contents, tagged with the username from there
	 * */
	public void setScore(string title, string artist, int score, int universe, int characterId, int duration, int density, byte[] shape)
	{		
		setScore("na", title, artist, score, universe, characterId, duration, density, shape);
	}
	
	/*
	 * Arguments: Artist name, song title, elapsed, universe, and id of shape
	 * Return: none
	 * 
	 * Pass on score information to leaderboard Contents, tagged with the username from there
	 * */
	
	public void setScore(string username, string title, string artist, int score, int universe, int characterId, int duration, int density, byte[] shape)
	{
		Debug.Log("$#$ setting score " + score + " for song: " + title);
		// The key is built from the duration, artist and title passed, the same way setSong builds it.
		scoreboardSet (username, title, artist, mangleName(duration, artist + title), universe, score, characterId, duration, density, shape);
	}
	
	
	
	public bool startDemoSong()
	{
		return true;
	}
	
	/*
	 * Arguments: universe that the scorekeeping is tagged under.
	 * Return: number of entries in the active universe.
	 * 
	 * Call the scoreboardGet function on the song that we currently want to get the score for.
	 * Used to generate rankings.
	 * 
	 * More metadata can be added.
	 * */
	public int getNmEntries(int universe)
	{
		
		// -2 means no song is set, kept apart from the -3 that GetSongID returns for a mismatch.
		if(currentSongKey == null) return -2;
		
		// Titles and artist passed on are the stored current ones, and the rating is always 0.
		return scoreboardGet(currentSongKey, universe, currentSongDuration, 0);
	}
	
	
	public void loadLocalStorage()
	{
			
		//invented because it seems we can't do anything with our own formats.
		data = new Data();
		// The callback fills the Data created just above; any earlier data is replaced first.
		StorageManager.instance.load(StorageManager.Content.User, "scores.bin", delegate(byte[] ldata) {
			if(ldata == null)
			{
				// No stored scores yet, so the empty store is saved to create the file.
				data.save();
			}
			else
				data.unserialize(ldata);
	    });
	   
	}

	public void run() 
	{
		int activePlayer = (int)Game.Instance.userIndex;
		scoreboardRun (activePlayer);
		
	}
}
