// Stand-in for the Steam client wrapper (ManagedSteam): the friends interface (persona, friends listed in the stand-in's friends.txt, overlay).
using System;
using System.Collections.Generic;
using System.IO;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;
using UnityEngine;

namespace ManagedSteam
{
	public class IFriends
	{
		readonly Steam steam;

		public event Action<GameOverlayActivated> GameOverlayActivated;

		internal IFriends(Steam steam)
		{
			this.steam = steam;
		}

		public string GetPersonaName()
		{
			return Environment.UserName;
		}

		public int GetFriendCount(FriendFlags flags)
		{
			return List().Count;
		}

		public SteamID GetFriendByIndex(int index, FriendFlags flags)
		{
			return new SteamID(List()[index].Key);
		}

		public FriendRelationship GetFriendRelationship(SteamID friend)
		{
			return Name(friend) != null ? FriendRelationship.Friend : FriendRelationship.None;
		}

		public string GetFriendPersonaName(SteamID friend)
		{
			return Name(friend) ?? string.Empty;
		}

		// The overlay opens nothing: the address is logged, and the overlay reports itself shown, then closed a frame later.
		public void ActivateGameOverlayToWebPage(string url)
		{
			Debug.Log("Steam overlay (stand-in) not opening: " + url);
			steam.Post(() =>
			{
				GameOverlayActivated?.Invoke(new GameOverlayActivated { Active = true });
				steam.Post(() => GameOverlayActivated?.Invoke(new GameOverlayActivated { Active = false }));
			});
		}

		string Name(SteamID friend)
		{
			foreach (KeyValuePair<ulong, string> f in List())
			{
				if (f.Key == friend.AsUInt64) return f.Value;
			}
			return null;
		}

		// friends.txt: one friend a line, "<steam id> <persona name>".
		List<KeyValuePair<ulong, string>> List()
		{
			List<KeyValuePair<ulong, string>> l = new List<KeyValuePair<ulong, string>>();
			string path = Path.Combine(steam.Folder, "friends.txt");
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, 2);
					ulong id;
					if (ulong.TryParse(parts[0], out id)) l.Add(new KeyValuePair<ulong, string>(id, parts.Length > 1 ? parts[1].Trim() : string.Empty));
				}
			}
			return l;
		}
	}
}
