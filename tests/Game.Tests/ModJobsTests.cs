using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The mod jobs from the start: a mode (mod folder) and skin written by hand, picked by keys, ridden to the
// summary; what the scripts asked for is read back from the ride, the log and the files the game wrote.
[Collection("Engine")]
public class ModJobsTests
{
	// Title, mode screen (the hand-written mod sits right of "wakeboard"), skin, song (waits while it is analysed), ride.
	static string Keys(string mode = "right,", int waits = 5) { return "wait,return,wait," + mode + "return,wait,return,wait,down,down,return," + string.Concat(Enumerable.Repeat("wait,", waits)) + "return,wait,right,return"; }
	static readonly string ToRide = Keys();

	// A start of the program on its folder (fresh: a new one): Data with a song, mods/<mod>/<mod>.lua and skins/neon beside it;
	// the song is mono 8-bit PCM at 4 kHz whose loudness (of sample i) swells and falls, so the track has hills.
	static Player.Runner Boot(string test, string mod, string modLua, string skinLua = null, bool fresh = true, double seconds = 8, Func<int, double> loudness = null)
	{
		Fresh.Reset();
		string root = Fresh.Folder("mod_" + test, fresh, true);
		foreach (var d in new[] { "Data/Music", "mods/" + mod }) Directory.CreateDirectory(Path.Combine(root, d));
		if (modLua != null) File.WriteAllText(Path.Combine(root, "mods", mod, mod + ".lua"), modLua);
		if (skinLua != null) File.WriteAllText(Path.Combine(root, "skins/neon/neon.lua"), skinLua);
		File.WriteAllBytes(Path.Combine(root, "Data/Music/song.wav"), Fresh.Wav(seconds, 4000, i => 120 * Math.Sin(i * 0.3) * (loudness ?? (n => 0.5 + 0.5 * Math.Sin(n / 2000.0)))(i), 8));
		return Fresh.Start(root + "/Data", root + "/Data");
	}

	[Fact]
	public void AHandWrittenModChangesTheRideAsItsScriptSays()
	{
		var r = Boot("mod", "testmod", @"
GameplaySettings{ usetraffic = true, usepuzzlegrid = true, jumpheightscaler = 0.5 }
function OnTrackCreated(track)
	print('first ring y ' .. track[1].pos.y)
	for i = 1, #track do track[i].pos.y = track[i].pos.y + 100 end
	return track
end
function OnTrafficCreated(blocks)
	for i = 1, #blocks do blocks[i].type = 2 end
	return blocks
end
local frames = 0
function Update(dt, loc)
	frames = frames + 1
	if frames == 30 then print('update at ' .. loc) SetLocalScore{ name = 'rival', score = 5000 } SetLocalScore{ name = 'me', score = 7000 } SetGlobalScore{ score = 777 } end
end
function OnRequestFinalScoring()
	return { rawscore = frames, finalscore = 456, bonuses = { 'mod bonus' } }
end");
		r.Queue(ToRide);
		Fresh.Run(r, 3000, () => Application.loadedLevelName == "GameplayTricky" && ScorecardFinal.runningScore == 777);
		Assert.Equal(0.5f, CharacterManager.Instance.postPhysicsJumpHeightScaler);
		float y0 = float.Parse(Engine.Log.Single(l => l.StartsWith("Lua:first ring y ")).Substring(17), System.Globalization.CultureInfo.InvariantCulture);
		Assert.Equal(y0 + 100, Highway.Instance.rings[0].pos.y, 3);
		var blocks = ((TrafficManager)UnityEngine.Object.FindObjectOfType(typeof(TrafficManager))).GetAllTraffic();
		Assert.True(blocks.Length > 0 && blocks.All(b => b.iType == 2));
		Assert.Contains(Engine.Log, l => l.StartsWith("Lua:update at "));
		Fresh.Run(r, 40);
		Assert.Equal(5000u, LiveScoreboard.instance.liveScoreboardPlayers.Single(p => p.name == "rival").score);
		var rows = LiveScoreboard.instance.transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)"));
		Assert.Equal(new[] { "me 7,000 0", "rival 5,000 -1" }, rows.Select(t => string.Join(" ", t.GetComponentsInChildren<TextMesh>().Select(m => m.text)) + " " + t.localPosition.y));
		Fresh.Run(r, 2000, () => Application.loadedLevelName == "RideSummary");
		Assert.Equal(456f, ScorecardFinal.finalScore);
		Assert.Equal(new[] { "mod bonus" }, ScorecardFinal.mod_BonusLines);
		Assert.True(ScorecardFinal.mod_RawScore > 300);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception") || l.Contains("LuaMod error"));
	}

	// The mode's and the skin's errors are shown by the code editor (first error of each), and the ride goes on to its end.
	[Fact]
	public void LuaErrorsAreShownInTheGameNotCrashedOn()
	{
		foreach (var (mod, skin, modSays, skinSays) in new[] {
			("GameplaySettings{ usetraffic = true\nfunction OnTrackCreated(", "print('skin ran') local x = nil + 1", "unexpected symbol", "attempt to perform arithmetic on a nil value"),
			("function OnTrafficCreated(blocks) return blocks.nope.x end", "function (", "attempt to index a nil value", "unexpected symbol near '('") })
		{
			var r = Boot("errors", "badmod", mod, skin);
			r.Queue(ToRide);
			Fresh.Run(r, 3000, () => Engine.Log.Any(l => l.StartsWith("Lua:")) || Application.loadedLevelName == "GameplayTricky" && Game.Instance.gameIsRunning);
			Fresh.Run(r, 5);
			var editor = (CodeEditor)UnityEngine.Object.FindObjectOfType(typeof(CodeEditor));
			Assert.Contains(modSays, editor.outputTextMod.guiText.text);
			Assert.Contains(skinSays, editor.outputText.guiText.text);
			Assert.True(editor.outputTextMod.activeSelf && editor.outputText.activeSelf);
			Fresh.Run(r, 2000, () => Application.loadedLevelName == "RideSummary");
			Assert.Equal("RideSummary", Application.loadedLevelName);
			Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
		}
	}

	// Viewports the mod defines become screens of the gameplay scene's visualizer.
	[Fact]
	public void ViewportsDefinedByAModBecomeVisualizerScreens()
	{
		var r = Boot("viewports", "screens", "SetRenderViewports{ { pos = { 1, 2, 3 }, rot = { 0, 90, 0 }, scale = { 2, 2, 2 } }, { pos = { x = -4, y = 0, z = 5 } } }");
		r.Queue(ToRide);
		Fresh.Run(r, 3000, () => Application.loadedLevelName == "GameplayTricky" && Game.Instance.gameIsRunning);
		Fresh.Run(r, 5);
		var screens = ((VisualizerScreens)UnityEngine.Object.FindObjectOfType(typeof(VisualizerScreens))).transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).ToList();
		Assert.Equal(2, screens.Count);
		Assert.Equal(new Vector3(1, 2, 3), screens[0].localPosition);
		Assert.Equal(new Vector3(2, 2, 2), screens[0].localScale);
		Assert.Equal(90f, screens[0].localRotation.eulerAngles.y, 3);
		Assert.Equal(new Vector3(-4, 0, 5), screens[1].localPosition);
		Assert.True(Game.Instance.renderGameCamerasToTexture);
		var rendered = ((CameraTricky)UnityEngine.Object.FindObjectOfType(typeof(CameraTricky))).cameras.Select(c => c.targetTexture).Distinct().Single();
		Assert.True(rendered is RenderTexture && screens.All(s => s.renderer.sharedMaterial.mainTexture == rendered));
	}

	// A mode with ramps: the track's longest jump (a slow 40 s swell holds some of over 4 s) gets a ramp at its ring.
	[Fact]
	public void ARampsModePutsARampAtTheLongestJump()
	{
		var r = Boot("ramps", "ramps", "GameplaySettings{ jumpmode = 'ramps' }", null, true, 40, n => 0.5 + 0.5 * Math.Sin(n / 11000.0));
		r.Queue(ToRide);
		Fresh.Run(r, 3000, () => Application.loadedLevelName == "GameplayTricky" && Game.Instance.gameIsRunning);
		Fresh.Run(r, 5);
		var rings = Highway.Instance.rings;
		var best = rings.OrderByDescending(n => n.jumpSeconds).First();
		Assert.True(CharacterManager.Instance.useRamps && best.jumpSeconds >= 4);
		var ramps = UnityEngine.Object.FindObjectOfType<JumpRamps>();
		Assert.Contains(Array.IndexOf(rings, best), (int[])typeof(JumpRamps).GetField("rampRings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ramps));
	}

	// The ride's final score goes to the board under its own song; only a better one replaces it,
	// and the next start reads the board back.
	[Fact]
	public void TheLeaderboardKeepsTheBestRideOfEachSong()
	{
		foreach (var score in new[] { 500, 300 })
		{
			var r = Boot("board", "scored", "function OnRequestFinalScoring() return { rawscore = 1, finalscore = " + score + ", bonuses = {} } end", null, score == 500);
			r.Queue(ToRide);
			Fresh.Run(r, 3000, () => Application.loadedLevelName == "RideSummary");
			Fresh.Run(r, 60);
			Assert.Equal(score, (int)ScorecardFinal.finalScore);
		}
		string artist = ScorecardFinal.artistName;
		Boot("board", "scored", null, null, false);
		Fresh.Run(new Player.Runner(), 300);
		var board = LeaderboardData.instance;
		board.setSong(artist, "song", 8000);
		Assert.Equal(1, board.data.data.Count);
		Assert.Equal(500, board.data.data.Values.Single().score);
		Assert.Equal(1, board.getNmEntries(0));
		Assert.Equal(0, LeaderboardContents.instance.GetSongID());
	}

	// A first ride of "wakeboard" runs the training: its popups come, the level-0 challenges are passed by
	// wake-jumping and flipping (the jump button held, steering hard side to side, re-pressed in the air), the double
	// flip of level 1 too, and the song rewinds with the level saved for the next start.
	[Fact]
	public void TheTrainingTutorialIsPassedByJumpingAndItsLevelSaved()
	{
		var r = Boot("training", "wakeboard", null, null, true, 90);
		r.Queue(Keys("", 15));
		Fresh.Run(r, 4000, () => Application.loadedLevelName == "GameplayTricky" && Game.Instance.gameIsRunning);
		var popup = ((TutorialPopups)UnityEngine.Object.FindObjectOfType(typeof(TutorialPopups))).popup.GetComponent<TextMesh>();
		var seen = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 6000 && Application.loadedLevelName == "GameplayTricky"; i++)
		{
			Input.SetButton("Button 1", i % 20 > 2);
			Input.SetAxis("Horizontal", i / 30 % 2 == 0 ? 1 : -1);
			r.Frame();
			if (popup && !seen.Contains(popup.text)) seen.Add(popup.text);
		}
		Input.SetButton("Button 1", false);
		Assert.Equal(new[] { "Wake-Jump: HOLD A and turn sharp.", "Good.", "Jump Challenge: wakejump, and catch 2.0 seconds of air off a white wavetop.", "Good!",
			"Trick challenge: wakejump, then press A while in the air to flip.", "Great!" }, seen.SkipWhile(t => !t.StartsWith("Wake-Jump")).Take(6));
		Assert.Contains("You did it! Each flip scores 300 points!", seen);
		Assert.Equal("RestartGameplay", Application.loadedLevelName);
		Fresh.Run(r, 150);
		Boot("training", "wakeboard", null, null, false);
		Fresh.Run(new Player.Runner(), 150);
		Assert.Equal(2, Game.Instance.settings.trainingLevel);
	}

	// The training's paused steps: from level 4 (a song quiet 10 s, loud 5 s, for long air), the backflip and the twist
	// (X and B held in the air) lead to the popup's buttons, which Return takes on (OK, I will, Yes) until the ride resumes.
	[Fact]
	public void TheTutorialsPopupButtonsTakeItOnAfterTheTricks()
	{
		var r = Boot("buttons", "wakeboard", null, null, true, 50, i => i / 4000 % 15 < 10 ? 0.05 : 0.9);
		Fresh.Run(r, 30);
		Game.Instance.settings.trainingLevel = 4;
		r.Queue(Keys("", 15));
		Fresh.Run(r, 4000, () => Application.loadedLevelName == "GameplayTricky" && Game.Instance.gameIsRunning);
		var tutorial = (TutorialPopups)UnityEngine.Object.FindObjectOfType(typeof(TutorialPopups));
		var surfer = (Surfer)UnityEngine.Object.FindObjectOfType(typeof(Surfer));
		var clicked = new System.Collections.Generic.List<string>();
		for (int i = 0, air = 0; i < 3000 && (clicked.Count < 3 || Time.timeScale < 1); i++)
		{
			air = surfer.isJumping ? air + 1 : 0;
			Input.SetButton("Button 1", air == 0 && i % 20 > 2);
			// The trick keys the tutorial names: '3' twist, then '2' backflip.
			if (air == 9) r.Queue("3");
			if (air == 201) r.Queue("2");
			Input.SetAxis("Horizontal", i / 30 % 2 == 0 ? 1 : -1);
			if (tutorial.popup_YesButton.activeSelf && r.Idle) { clicked.Add(Player.Runner.Label(tutorial.popup_YesButton.GetComponent<UIButton>())); r.Queue("return"); }
			r.Frame();
		}
		Input.SetButton("Button 1", false);
		Assert.Equal(new[] { "OK", "I will", "Yes" }, clicked);
		Assert.True(Time.timeScale == 1 && Music.Instance.GetComponent<AudioSource>().isPlaying && Game.Instance.settings.unlockedAllTricks);
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
	}
}
