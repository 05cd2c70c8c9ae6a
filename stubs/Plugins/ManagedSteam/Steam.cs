// Stand-in for the Steam client wrapper (ManagedSteam): the signed-in local user's client, whose results reach the registered callbacks on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ManagedSteam.SteamTypes;
using UnityEngine;

namespace ManagedSteam
{
	public class Steam
	{
		public IUser User { get; private set; }
		public IFriends Friends { get; private set; }
		public ICloud Cloud { get; private set; }

		// The local machine user, with a stable id derived from the user name.
		internal readonly SteamID userId = new SteamID(76561197960265728UL + BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.UserName)), 0));
		List<Action> pending = new List<Action>();

		internal Steam()
		{
			User = new IUser(this);
			Friends = new IFriends(this);
			Cloud = new ICloud(this);
		}

		// The stand-in's own data folder.
		internal string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "steam_stub"); }
		}

		internal void Post(Action callback)
		{
			pending.Add(callback);
		}

		// Delivers the results queued before this call; results queued meanwhile wait for the next one.
		internal void RunCallbacks()
		{
			List<Action> due = pending;
			pending = new List<Action>();
			foreach (Action callback in due)
			{
				try
				{
					callback();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}
		}
	}
}
