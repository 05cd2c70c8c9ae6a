/*
 * Holds lobby and launch state for a game session, with a Follower record type and a getter for
 * the follower list; OnLaunching is the only member here whose body changes state.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameSocket : MonoBehaviour
{
	public static GameSocket Instance = null;

	public bool readyToLaunch;
	public bool launching;
	
	private List<Follower> followers;
	
	public bool inLobby = true;
	
	public struct Follower
	{
		public string randomID;
		public string username;
		public uint userid;
		public ulong steamid;
	}
	private void SendLobbyStatus()
	{
	}

	public void OnStartedLoadingSong()
	{
	}
	
	
	public void OnLaunching(bool isMulti)
	{	
		// Notify game status: launching
		launching = true;
		// launching is set before SendLobbyStatus runs and inLobby is cleared only after it, so
		// that call sees launching true while still in the lobby.
		SendLobbyStatus();
		
		// Back to true when game has ended
		inLobby = false;
	}
	
	public void Disconnect()
	{
	}

	public List<Follower> GetFollowers()
	{
		return followers;
	}
}
