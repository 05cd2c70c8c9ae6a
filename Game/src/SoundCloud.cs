/*
 * Logs in to SoundCloud through an embedded web view and builds an in-memory tree of the account's
 * audio, which callers browse by path. login puts a fresh LansaNixView and SoundCloudLoginCatcher
 * on the login camera; when the catcher reports a token, getMyContent downloads the profile and
 * fills root with Tracks, Following and Groups folders plus activity tracks. Following and group
 * folders stay empty until findItem first walks into them and runs their populateItems. getSong
 * and getFolder both resolve paths through findItem and return null or false until root exists.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


public class SoundCloud
{
	public class Item
	{
		public string title;
	}

	public class Track: Item
	{
		public string url;
		public string artist;
		public long duration;
		public long id;
	}

	public class Folder: Item
	{
		/// <summary>
		/// Null means not loaded yet; findItem then calls populateItems once and expects it to have
		/// set this list.
		/// </summary>
		public List<Item> items = null;
		public Action populateItems = null;
	}

	/// <summary>
	/// Null means logged out; it is appended as the oauth_token query value to every API URL and
	/// every track stream URL.
	/// </summary>
	public string token = null;
	public Folder root = null;
	/// <summary>
	/// One shared client; every download is synchronous and blocks the calling thread.
	/// </summary>
	WebClient client = new WebClient();
	
	
	public SoundCloud()
	{

	}

	string chopQuotes(string s)
	{
		// Drops the first and last character, the quotes around a serialized JSON string, so
		// "\"Tracks\"" becomes "Tracks"; a string shorter than two characters throws.
		return s.Substring (1, s.Length - 2);
	}

	public void print(string s)
	{
		UnityEngine.Debug.Log (s);
	}

	public bool getLoggedIn()
	{
		return token != null;
	}

	/// <summary>
	/// GameObject.Find only returns active objects, so the first child of Web_Solrovio is switched
	/// on before the camera is looked up.
	/// </summary>
	UnityEngine.GameObject getLoginCamera()
	{
		UnityEngine.GameObject webSolrovio = UnityEngine.GameObject.Find ("Web_Solrovio");
		webSolrovio.transform.GetChild(0).gameObject.SetActive(true);
		return UnityEngine.GameObject.Find ("WebViewCamera");
	}

	/// <summary>
	/// Uses deferred Destroy, unlike login; getLoginCamera re-activates the child first so the
	/// camera can be found.
	/// </summary>
	public void hideLoginWindow()
	{
		UnityEngine.GameObject webViewCamera = getLoginCamera ();
		LansaNixView view = webViewCamera.GetComponent<LansaNixView>();
		if (view != null)
			UnityEngine.Object.Destroy(view);

		SoundCloudLoginCatcher loginCatcher = webViewCamera.GetComponent<SoundCloudLoginCatcher>();
		if (loginCatcher != null)
			UnityEngine.Object.Destroy(loginCatcher);

		UnityEngine.GameObject webSolrovio = UnityEngine.GameObject.Find ("Web_Solrovio");
		webSolrovio.transform.GetChild(0).gameObject.SetActive(false);
		
	}

	/// <summary>
	/// Any earlier view and catcher are destroyed at once so the camera holds one LansaNixView, which
	/// the new login catcher then finds.
	/// </summary>
	public void login(System.Action loggedInCallback, System.Action failedLogInCallback)	
	{
		UnityEngine.GameObject webViewCamera = getLoginCamera ();

		LansaNixView view = webViewCamera.GetComponent<LansaNixView>();
		if (view != null)
			UnityEngine.Object.DestroyImmediate(view);
		SoundCloudLoginCatcher loginCatcher = webViewCamera.GetComponent<SoundCloudLoginCatcher>();
		if (loginCatcher != null)
			UnityEngine.Object.DestroyImmediate(loginCatcher);

		view = webViewCamera.AddComponent<LansaNixView> ();
		loginCatcher = webViewCamera.AddComponent<SoundCloudLoginCatcher> ();
		
		view.Page = ServiceAddresses.Map("https://soundcloud.com/connect?client_id=YOUR_SOUNDCLOUD_CLIENT_ID&redirect_uri=qq%3A%2F%2Fq&scope=non-expiring&response_type=code_and_token&display=popup");
		
		// Stores the token and builds the whole content tree, with all its network calls, before
		// the caller's callback runs.
		loginCatcher.loggedInCallback = (string token) => {
			this.token = token;
			getMyContent();
			loggedInCallback();
		};
		loginCatcher.failedLogInCallback = failedLogInCallback;
		// A refused page is reported through the same failure callback as a redirect without a
		// token.
		view.Refused += failedLogInCallback;
	}

	static void assert(bool condition)
	{
		if (!condition)
			throw new Exception ();
	}

	/// <summary>
	/// Walks the path one segment at a time from root. Empty and "sc:" segments are skipped. A
	/// matching Track is returned at once, even if segments remain. An unmatched last segment gives
	/// null. With separator '/', "sc:/Following/AC/DC" tries "AC", fails, retries as "AC/DC", and
	/// returns that folder.
	/// </summary>
	Item findItem(string path)
	{
		if (root == null)
			return null;

		Folder currentFolder = root;
		string[] pathItems = path.Split (Path.DirectorySeparatorChar);
		for (int i = 0; i < pathItems.Length; i++)
		{
			string s = pathItems[i];
			if (s == string.Empty)
				continue;

			if (s == "sc:")
				continue;

			bool subItemFound = false;

			foreach (Item item in currentFolder.items)
			{
				if (item.title != s)
					continue;

				if (item is Track)
					return item; //found song

				if (item is Folder)
				{
					//found folder
					Folder folder = (Folder)item;

					// First visit to a followed user or group downloads its tracks here.
					if (folder.items == null && folder.populateItems != null)
					{
						print ("pooopulate");
						folder.populateItems();
						assert(folder.items != null);
					}

					subItemFound = true;
					currentFolder = folder;
					break;
				}
			}

			if (!subItemFound)
			{
				if (i + 1 == pathItems.Length)
					return null;
				// A title may hold the separator: an unmatched segment is joined to the next one.
				pathItems[i + 1] = s + Path.DirectorySeparatorChar + pathItems[i + 1];
			}
		}

		// All segments consumed: the last folder reached, or root for an empty path.
		return currentFolder;
	}

	public Song getSong(string path)
	{
		Item item = findItem (path);

		if (!(item is Track))
			return null;


		Track track = (Track)item;

		Song song = new Song (path);
		song.specialPath = track.url;
		song.Name = track.title;
		song.artist.Name = track.artist;
		// Duration arrives in milliseconds, e.g. 215000 gives 215.0 seconds for both second
		// fields.
		song.durationMilliseconds = (uint)track.duration;
		song.specialDuration = song.DurationSeconds = (float)song.durationMilliseconds / 1000.0f;

		return song;
	}

	/// <summary>
	/// Appends titles to the given lists without clearing them, folders to dirList and everything
	/// else to fileList; false when the path does not end on a folder.
	/// </summary>
	public bool getFolder(string path, List<string> dirList, List<string> fileList)
	{
		Item item = findItem(path);

		if (!(item is Folder))
			return false;

		Folder folder = (Folder)item;
		foreach (Item subItem in folder.items)
		{
			if (subItem is Folder)
			{
				dirList.Add(subItem.title);
			}
			else
			{
				fileList.Add(subItem.title);
			}
		}

		return true;
	}


	Track getTrack(JSONObject j)
	{
		Track track = new Track ();

		// A track missing any of these four fields is logged and skipped by the caller; artist is
		// optional and stays null.
		if (!j.HasField ("title") || !j.HasField ("id") || !j.HasField ("duration") || !j.HasField ("stream_url")) {
			print(j.ToString());
			return null;
		}

		track.title = chopQuotes (j["title"].ToString());

		if (j.HasField ("user") && j["user"].HasField("username"))
			track.artist = chopQuotes (j["user"]["username"].ToString());

		track.id = (long)j["id"].n;
		track.duration = (int)j["duration"].n;
		track.url = chopQuotes (j["stream_url"].ToString()) + "?oauth_token=" + token;
		return track;
	}

	List<Item> getTracks(string url)
	{
		// Expects a JSON array; elements that fail getTrack are dropped.
		JSONObject jtracks = new JSONObject (client.DownloadString (url));
		List<Item> trackItems = new List<Item>();
		for (int i = 0; i < jtracks.list.Count; i++)
		{
			Track track = getTrack(jtracks[i]);
			if (track != null)
				trackItems.Add (track);
		}
		return trackItems;
	}

	void getMyContent()
	{
		//create a root
		root = new Folder();
		// When logged out, root exists but its items stay null.
		if (!getLoggedIn())
			return;


		root.items = new List<Item>();

		//get profile
		JSONObject jme = new JSONObject (client.DownloadString (ServiceAddresses.Map("https://api.soundcloud.com/me.json?oauth_token=") + token));

		//for track in my tracks
		if ((int)jme["track_count"].n > 0)
		{
			List<Item> trackItems = getTracks (ServiceAddresses.Map("https://api.soundcloud.com/me/tracks.json?oauth_token=") + token);
			Folder tracksFolder = new Folder();
			tracksFolder.title = "Tracks";
			tracksFolder.items = trackItems;
			root.items.Add (tracksFolder);
		}

		//for folder in followed users
		if ((int)jme["followings_count"].n > 0)
		{
			JSONObject jfollowings = new JSONObject (client.DownloadString (ServiceAddresses.Map("https://api.soundcloud.com/me/followings.json?oauth_token=") + token));
			List<Item> followingsItems = new List<Item>();
			for (int i = 0; i < jfollowings.list.Count; i++)
			{
				Folder folder = new Folder();
				// Entries without full_name are skipped; an empty full_name falls back to
				// username, and if that is also empty the entry is skipped.
				if (!jfollowings[i].HasField("full_name"))
					continue;
			
				folder.title = chopQuotes (jfollowings[i]["full_name"].ToString());
				if (folder.title == string.Empty)
					folder.title = chopQuotes (jfollowings[i]["username"].ToString());
				if (folder.title == string.Empty)
					continue;

				// The for loop's i is one variable shared by all iterations, so each closure needs
				// its own copy; the token is read when the closure runs, not now.
				int iFolder = i;
				folder.populateItems = () => {
					folder.items = getTracks (ServiceAddresses.Map("https://api.soundcloud.com/users/") + (long)jfollowings[iFolder]["id"].n + "/tracks.json?oauth_token=" + token);
				};
				followingsItems.Add (folder);
			}

			if (followingsItems.Count > 0)
			{
				Folder followingsFolder = new Folder();
				followingsFolder.title = "Following";
				followingsFolder.items = followingsItems;
				root.items.Add (followingsFolder);
			}
		}

		// Groups are fetched whatever the profile counts say, using the profile's own id.
		JSONObject jgroups = new JSONObject (client.DownloadString (ServiceAddresses.Map("https://api.soundcloud.com/users/") + (long)jme["id"].n + "/groups.json?oauth_token=" + token));
		if (jgroups != null && jgroups.list.Count > 0)
		{
			List<Item> groupItems = new List<Item>();
			for (int i = 0; i < jgroups.list.Count; i++)
			{
				if (!jgroups[i].HasField("name"))
					continue;

				Folder folder = new Folder();
				folder.title = chopQuotes (jgroups[i]["name"].ToString());

				int iFolder = i;
				folder.populateItems = () => {
					folder.items = getTracks (ServiceAddresses.Map("https://api.soundcloud.com/groups/") + (long)jgroups[iFolder]["id"].n + "/tracks.json?oauth_token=" + token);
				};
				groupItems.Add (folder);
			}

			if (groupItems.Count > 0)
			{
				Folder groupFolder = new Folder();
				groupFolder.title = "Groups";
				groupFolder.items = groupItems;
				root.items.Add (groupFolder);
			}
		}

		//get activities feed for anything that wasn't covered from above
		JSONObject jstream = new JSONObject (client.DownloadString (ServiceAddresses.Map("https://api.soundcloud.com/me/activities.json?oauth_token=") + token));
		if (jstream != null && jstream.list.Count > 0)
		{
			// Descends into the first member of the response and walks its entries.
			jstream = jstream[0];
			for (int i = 0; i < jstream.list.Count; i++)
			{
				if (!jstream[i].HasField("type"))
					continue;

				string type = chopQuotes(jstream[i]["type"].ToString());

				JSONObject track = null;

				// Favorites hold the track under origin.track and uploads hold it directly in
				// origin; other activity types are ignored.
				if (type == "favoriting")
					track = jstream[i]["origin"]["track"];
				
				if (type == "track")
					track = jstream[i]["origin"];

				// Accepted activity tracks go straight into root beside the folders.
				if (track != null && track["kind"] != null && chopQuotes(track["kind"].ToString()) == "track")
				{
					Track t = getTrack(track);
					if (t != null)
						root.items.Add (t);
				}
			}
		}
	}
}
