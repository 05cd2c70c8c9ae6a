using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using LansaNix;
using Servers;
using UnityEngine;
using Xunit;

// The online jobs: Steam sign-in, the workshop, web views and the music service, from the start.
[Collection("Engine")]
public class OnlineTests
{
	string root;

	// After the last program ended, a private copy of the program's folders (Data, mods, skins), the given addresses put
	// before the shipped ones, as the data folders; returns its root.
	string Folders(string addresses)
	{
		Fresh.Reset();
		root = Fresh.Folder("online", true, true);
		File.WriteAllText(Path.Combine(root, "Data", "addresses.txt"), addresses + "\n" + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "addresses.txt")));
		Fresh.Paths(root + "/Data", root + "/Data");
		return root;
	}

	// Starts the program at its title and presses the keys.
	Player.Runner Boot(string keys = "", int frames = 100)
	{
		return Fresh.Start(root + "/Data", root + "/Data", keys, frames);
	}

	// Runs the jobs behind the UI engine's licence check (the test-only entry).
	static void BehindCheck(Action job)
	{
		LansaNix_NativePINVOKE.TestAllowSystem = true;
		try { job(); }
		finally { LansaNix_NativePINVOKE.TestAllowSystem = false; }
	}

	// The page the named object's web view shows.
	static string Shown(string name)
	{
		var view = (View)typeof(LansaNixView).GetField("view", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameObject.Find(name).GetComponent<LansaNixView>());
		return view.GetCurentViewPath();
	}

	static void Tap(Component c)
	{
		var p = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		((AutoSpriteControlBase)c).OnInput(p);
	}

	[Fact]
	public void UploadFromTheModeScreenPublishesThenUpdatesAndASubscriptionIsListed()
	{
		string mod = Path.Combine(Folders(""), "mods", "My Wake");
		Directory.CreateDirectory(mod);
		File.WriteAllText(Path.Combine(mod, "My Wake.lua"), File.ReadAllText(Path.Combine(root, "mods", "wakeboard", "wakeboard.lua")) + "\n-- mine");
		// By keys: tab moves the hover over the tiles to My Wake's upload button.
		var r = Boot("wait,return,wait,tab,tab,tab,return", 200);
		Assert.Equal(new[] { "focus: wakeboard grid", "focus: My Wake", "focus: UPLOAD Button" }, r.report.Skip(r.report.Count - 3));
		Func<string, UIButton> upload = name => UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.name == "UPLOAD Button" && b.transform.parent.FindChild("name").GetComponent<GUIText>().text.Trim() == name);
		Fresh.Run(r, 300, () => Engine.Log.Contains("no new workshop subscriptions found."));
		string id = Engine.Log.Single(l => l.StartsWith("CallbackPublishFileResult")).Split(':').Last(), item = Path.Combine(root, "Data", "steam_stub", "workshop", id);
		Assert.Contains("CallbackPublishFileResult. ioFailure:False result:OK publishedFileID:" + id, Engine.Log);
		Assert.True(File.Exists(Path.Combine(item, "my wake.zip")));
		// The player subscribes on the item's page, changes the mod and uploads it again: the item is updated, and when the
		// overlay closes the new subscription is downloaded into mods/<creator>/<name>, where the reloaded mode screen lists it.
		Steamworks.SteamInterface.Cloud.SubscribePublishedFile(new ManagedSteam.SteamTypes.PublishedFileId(ulong.Parse(id)));
		File.WriteAllText(Path.Combine(mod, "tooltip_EN.txt"), "Mine.");
		Engine.Log.Clear();
		Tap(upload("My Wake"));
		Fresh.Run(r, 600, () => Engine.Log.Contains("ugc download complete. Reloading scene to reflect changes") && r.report.Count(l => l == "scene: CharacterSelector_Jump") == 2);
		Fresh.Run(r, 10);
		Assert.Contains("Existing UGC of mine found with file name:my wake.zip", Engine.Log);
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("CallbackPublishFileResult"));
		Assert.Single(Directory.GetDirectories(Path.Combine(root, "Data", "steam_stub", "workshop")));
		string owner = Steamworks.SteamInterface.User.GetSteamID().AsUInt64.ToString();
		Assert.Equal("Mine.", File.ReadAllText(Path.Combine(root, "mods", owner, "my wake", "tooltip_EN.txt")));
		var tile = UnityEngine.Object.FindObjectsOfType<GUITextCoach>().Single(t => t.name == "name" && t.GetComponent<GUIText>().text.Trim() == "my wake");
		// Picked, the downloaded mode's script is read although the upload named it "My Wake.lua".
		UIGamepadManager.instance.ClickOn(tile.transform.parent.gameObject);
		Fresh.Run(r, 60, () => Application.loadedLevelName == "Unlocks");
		Assert.Equal("Unlocks", Application.loadedLevelName);
		Assert.Equal(File.ReadAllText(Path.Combine(mod, "My Wake.lua")), ModeSelect.liveCode);
	}

	// A subscribed item whose zip is broken: its download at the start fails, and the download still comes to its end.
	[Fact]
	public void ABrokenSubscribedItemStillEndsTheDownload()
	{
		string workshop = Path.Combine(Folders(""), "Data", "steam_stub", "workshop");
		Directory.CreateDirectory(Path.Combine(workshop, "7"));
		File.WriteAllText(Path.Combine(workshop, "7", "broken.zip"), "not a zip");
		File.WriteAllText(Path.Combine(workshop, "7", "details.json"), "{\"Id\":7,\"Owner\":76561197960265729,\"Tags\":\"mod\",\"File\":\"broken.zip\",\"Updated\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}");
		File.WriteAllText(Path.Combine(workshop, "subscribed.txt"), "7\n");
		Boot("", 300);
		Assert.Contains("starting download for UGC:broken.zip", Engine.Log);
		Assert.Contains("ugc download complete. not reloading scene.", Engine.Log);
	}

	static void Pick(string row)
	{
		var list = UnityEngine.Object.FindObjectOfType<SongSelector>().scrollList;
		Tap((Component)Enumerable.Range(0, 99).Select(i => list.GetItem(i)).First(i => i.Text == row));
		Engine.RunFrame();
	}

	static List<string> Rows()
	{
		var list = UnityEngine.Object.FindObjectOfType<SongSelector>().scrollList;
		var rows = new List<string>();
		for (int i = 0; list.GetItem(i) != null; i++) rows.Add(list.GetItem(i).Text);
		return rows;
	}

	[Fact]
	public void MusicServiceLoginListsItsFoldersAndAPickedTrackIsDownloadedAndAnalysed()
	{
		// The sample, its track "My Tone" named with the path separator in it.
		string sample = Path.Combine(AppContext.BaseDirectory, "MusicService", "sample"), data = Fresh.Folder("music");
		File.Copy(Path.Combine(sample, "tone.wav"), Path.Combine(data, "tone.wav"));
		File.WriteAllText(Path.Combine(data, "data.json"), File.ReadAllText(Path.Combine(sample, "data.json")).Replace("My Tone", "My Tone 1/2"));
		var service = MusicService.Start(0, data);
		Folders("https://api.soundcloud.com/ " + service.BaseUrl + "\nhttps://soundcloud.com/ " + service.BaseUrl);
		try
		{
			BehindCheck(() =>
			{
				var r = Boot("wait,down,down,down,return,wait,down,return", 200);
				// A second click opens a new login window in place of the first.
				Pick("SoundCloud/");
				// The service's sign-in page would redirect the window to qq://...#access_token=...: the view is sent there.
				Assert.Single(GameObject.Find("WebViewCamera").GetComponents<SoundCloudLoginCatcher>());
				var view = GameObject.Find("WebViewCamera").GetComponent<LansaNixView>();
				using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
					view.Page = http.GetAsync(view.Page).Result.Headers.Location.OriginalString;
				Fresh.Run(r, 5);
				Assert.Equal(new[] { "Following/", "Groups/", "Tracks/", "Beat Tone", "Loved Tone" }, Rows());
				Pick("Following/");
				Pick("beatmaker/");
				Assert.Equal(new[] { "Beat Tone" }, Rows());
				Tap(GameObject.Find("Up a folder").GetComponent<UIButton>());
				Tap(GameObject.Find("Up a folder").GetComponent<UIButton>());
				Pick("Tracks/");
				Pick("My Tone 1/2");
				Fresh.Run(r, 3000, () => { System.Threading.Thread.Sleep(1); return GameObject.Find("Ride") != null; });
				string got = Path.Combine(root, "Data");
				Assert.Equal(File.ReadAllBytes(Path.Combine(sample, "tone.wav")), File.ReadAllBytes(Directory.GetFiles(Path.Combine(got, "songs")).Single()));
				Assert.Single(Directory.GetFiles(Path.Combine(got, "ash")));
				Assert.NotEmpty(AshBank.Instance.ashSums);
				Assert.Equal("My Tone 1/2", Music.Instance.GetCurrentSong().Name);
			});
		}
		finally
		{
			service.Stop();
		}
	}

	[Fact]
	public void HomeAndHowToPagesShowTheFilesBesideTheDataAndInTheMode()
	{
		string mod = Path.Combine(Folders(""), "mods", "My Wake");
		Directory.CreateDirectory(mod);
		File.WriteAllText(Path.Combine(mod, "My Wake.lua"), File.ReadAllText(Path.Combine(root, "mods", "wakeboard", "wakeboard.lua")) + "\n-- mine");
		File.WriteAllText(Path.Combine(mod, "howtoplay_EN.html"), "<html><body>Cut the wake.</body></html>");
		File.WriteAllText(Path.Combine(root, "index.html"), "<html><body>News.</body></html>");
		BehindCheck(() =>
		{
			var r = Boot("", 20);
			Assert.Equal("file://" + root + "/index.html", Shown("HomePage"));
			// The player picks My Wake on the mode screen, goes back to it from the skins, and its how-to page is shown.
			r.Queue("return,wait,right,return,wait,escape,wait");
			Fresh.Run(r, 300, () => r.Idle);
			Assert.Equal("CharacterSelector_Jump", Fresh.Scenes(r).Last());
			Assert.Equal("file://" + mod + "/howtoplay_EN.html", Shown("HowToPlay"));
		});
	}

	[Fact]
	public void InTheProgramThePagesAndTheLoginWindowAreRefused()
	{
		Folders("");
		var r = Boot("wait,down,down,down,return,wait,down,return,wait", 300);
		Assert.Equal(2, Engine.Log.Count(l => l == "Error: LansaNix: UI system not started: SE_InvalidKey invalid licence key"));
		Assert.Contains("Error: SongSelector: SoundCloud login failed", Engine.Log);
		Assert.Equal(new[] { "Random song from your library", "SoundCloud/" }, Rows());
		// The refused login window gave the focus back: the browser answers keys.
		r.Queue("up,return");
		Fresh.Run(r, 60);
		Assert.Contains("Error: SongSelector: the song library is empty", Engine.Log);
	}

	[Fact]
	public void SignsInWithFriendsLogsInToTheBackendAndOpensOverlayLinks()
	{
		var backend = BackendServer.Start(0);
		Folders("https://game-backend.example/ " + backend.BaseUrl);
		Directory.CreateDirectory(Path.Combine(root, "Data", "steam_stub"));
		File.WriteAllText(Path.Combine(root, "Data", "steam_stub", "friends.txt"), "76561197960265729 Pal\n");
		try
		{
			var r = Boot("wait,return", 100);
			var user = SteamUserFriends.instance;
			Fresh.Run(r, 3000, () => { System.Threading.Thread.Sleep(1); return user.sessionToken != ""; });
			Assert.Equal(Environment.UserName, user.username);
			Assert.Equal("76561197960265729", user.GetFriendsCSV());
			Assert.Equal(48, user.hexTicket.Length);
			Assert.Equal(user.steamid.ToString(), backend.SteamIdOf(user.sessionToken));
			// The mode screen's workshop link opens in the overlay; when it closes, new subscriptions are looked for.
			Tap(GameObject.Find("Browse the Workshop").GetComponent<UIButton>());
			Fresh.Run(r, 5);
			Assert.Equal(new[] { "Steam overlay (stand-in) not opening: http://steamcommunity.com/workshop/browse/?appid=YOUR_APP_ID", "Steam Overlay activated", "Steam Overlay de-activated", "checking for new workshop subscriptions" },
				Engine.Log.SkipWhile(l => !l.StartsWith("Steam overlay")).Take(4));
		}
		finally { backend.Stop(); }
	}
}
