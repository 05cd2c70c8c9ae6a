/*
 * Drives the game from a reset engine through song choice to a ride and its summary, using WAV
 * songs generated into a folder shared by the class. Boot resets the engine and registers
 * Messenger listeners that count hits, misses, landings and collected matches into instance
 * fields. Ride feeds steering and jump input frame by frame from a plan function until the
 * gameplay scene is left, then releases the input. Stored reads scores.bin back to check the saved
 * best score. The last test calls TrackServer directly on loudness curves built in the test,
 * without starting the program.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The ride jobs (track building, the ride, blocks and the grid, scoring) from the start.
[Collection("Engine")]
public class RideTests
{
	/// <summary>
	/// Static, so it is resolved once for the class; songs are written and scores.bin is read here,
	/// while Boot starts the program on Fresh.Folder with the same "ride" name.
	/// </summary>
	static readonly string saves = Fresh.Folder("ride", false);
	/// <summary>
	/// xUnit builds a new class instance for each test, so these counts start at zero in every
	/// test.
	/// </summary>
	int hits, misses, landings, matches;

	// A start of the program (fresh: with no saves), the ride's messages counted.
	Player.Runner Boot(bool fresh)
	{
		Fresh.Reset();
		// The listeners are added only after the reset, and each counts one kind of message into
		// the fields above.
		Messenger<int, int, Vector3>.AddListener("TrafficCollected", Hit);
		Messenger<int, int, Vector3>.AddListener("TrafficMissed", Miss);
		Messenger.AddListener("PlayerLanded", Landed);
		Messenger.AddListener("PlayerCrashLanded", Landed);
		Messenger<float>.AddListener("PuzzleMatchesCollected", Matched);
		// Runs 30 frames before handing the runner back to the test.
		var r = Fresh.Start(null, Fresh.Folder("ride", fresh));
		Fresh.Run(r, 30);
		return r;
	}

	void Hit(int type, int lane, Vector3 pos) { hits++; }
	void Miss(int type, int lane, Vector3 pos) { misses++; }
	void Landed() { landings++; }
	void Matched(float share) { matches++; }

	// A song made for the test in the music folder: a hum (loud from `loudFrom` s on) with a loud beat (0.06 s) every `beat` s.
	static void Song(string name, double seconds, double beat, double hum, double loudFrom = 99)
	{
		Directory.CreateDirectory(Path.Combine(saves, "Music"));
		File.WriteAllBytes(Path.Combine(saves, "Music", name), Fresh.Wav(seconds, 44100, i =>
		{
			double t = (double)i / 44100;
			// The beat sets the amplitude to 0.9 for 0.06 s of each period. With beat 0.25 and hum
			// 0.15, t = 1.03 gives 32000 × 0.9 = 28800 and t = 1.10 gives 4800. The default
			// loudFrom of 99 lies beyond every song made here, and swell.wav's beat of 9 s only
			// sounds at its start.
			return 32000 * (t % beat < 0.06 || t > loudFrom ? 0.9 : hum) * Math.Sin(2 * Math.PI * 220 * t);
		}));
	}

	// Rides to the summary; plan(frame) gives the steering axis and whether the jump button is held.
	static void Ride(Player.Runner r, Func<int, (float steer, bool jump)> plan)
	{
		// The 1200-frame cap bounds a ride that never reaches the summary; the loop stops as soon
		// as the scene changes.
		for (int n = 0; n < 1200 && Application.loadedLevelName == "GameplayTricky"; n++)
		{
			var (steer, jump) = plan(n);
			Input.SetAxis("Horizontal", steer);
			Input.SetButton("Button 1", jump);
			r.Frame();
		}
		// Input is released so that keys queued later are not mixed with a held steer or jump.
		Input.SetAxis("Horizontal", 0);
		Input.SetButton("Button 1", false);
		Fresh.Run(r, 5);
	}

	static (float, bool) Straight(int n) { return (0f, false); }
	// Side jumps: the button held while steering out past the wake, every 1.5 s, to alternate sides.
	static (float, bool) Jumps(int n) { bool j = n % 90 >= 30 && n % 90 < 55; return (j ? (n / 90 % 2 == 0 ? 1f : -1f) : 0f, j); }

	// The best score scores.bin holds (one song, one mode).
	static int Stored()
	{
		var d = new Data();
		d.unserialize(File.ReadAllBytes(Path.Combine(saves, "scores.bin")));
		// Single throws unless exactly one song-and-mode entry was saved.
		return d.data.Values.Single().score;
	}

	static void NoExceptions() { Assert.Null(Engine.Log.FirstOrDefault(l => l.StartsWith("Exception:"))); }

	[Fact]
	public void TheTrackIsBuiltFromTheChosenSongsCurve()
	{
		var r = Boot(true);
		// The highway-built listeners run once a track, after the skin's.
		var built = new System.Collections.Generic.List<string>();
		// The foreach variable is fresh in each iteration, so each listener records its own
		// message name.
		foreach (var m in new[] { "HighwayBuilt_ExtraEarlyLuaSkin", "HighwayBuilt" }) Messenger<TrackServer.Node[]>.AddListener(m, n => built.Add(m));
		Song("beats.wav", 6, 0.25, 0.15);
		Song("swell.wav", 8, 9, 0.1, 3);
		Fresh.ToRide(r, "beats.wav");
		Assert.Equal(new[] { "HighwayBuilt_ExtraEarlyLuaSkin", "HighwayBuilt" }, built);
		var beats = Highway.Instance.rings.ToArray();
		Assert.Equal(0f, beats[0].seconds);
		Assert.Equal(6f, beats[^1].seconds, 1);
		// Zipping the array with itself shifted by one pairs each ring with the one before it, so
		// seconds must strictly increase.
		Assert.All(beats.Skip(1).Zip(beats), p => Assert.True(p.First.seconds > p.Second.seconds));
		var blocks = beats.Where(n => n.hasBlock).ToArray();
		Assert.InRange(blocks.Length, 12, 24);
		// A block passes from 0.1 s before a beat to 0.1 s after it. At 1.0 s the value is 0.1; at
		// 1.12 s it is 0.22 and fails.
		Assert.All(blocks, b => Assert.InRange((b.seconds + 0.1f) % 0.25f, 0f, 0.2f));
		r.Queue("escape,wait,down,down,return");
		Fresh.Run(r, 200, () => Application.loadedLevelName == "TitleScreen");
		Assert.Equal("TitleScreen", Application.loadedLevelName);
		Assert.False(Game.Instance.gameIsRunning);
		Fresh.Run(r, 30);
		Fresh.ToRide(r, "swell.wav");
		Assert.DoesNotContain(Engine.Log, l => l.Contains("waveChunk updating for first time"));
		var swell = Highway.Instance.rings;
		Assert.Equal(8f, swell[^1].seconds, 1);
		Assert.Contains(swell, n => n.isOptimalJump);
		Assert.NotEqual(beats.Length, swell.Length);
		Assert.True(swell.Count(n => n.hasBlock) < blocks.Length);
		NoExceptions();
	}

	[Fact]
	public void AShortSongIsRiddenFromTheStartToTheSummary()
	{
		var r = Boot(true);
		Song("beats.wav", 6, 0.25, 0.15);
		Fresh.ToRide(r, "beats.wav");
		var music = Music.Instance.GetComponent<AudioSource>();
		Fresh.Run(r, 30);
		var head = SongSync.Playhead;
		Assert.True(music.isPlaying && music.time > 0.4f);
		Assert.Equal(music.time, head.songPos);
		Assert.InRange(head.songPos, Highway.Instance.rings[head.iCurrentRing].seconds, Highway.Instance.rings[head.iNextRing].seconds);
		// The thruster's tube: each ring of its mesh sits one ringSeparation behind the one before, none at the origin.
		var thruster = (Thruster)UnityEngine.Object.FindObjectOfType(typeof(Thruster));
		var tube = thruster.mesh.vertices;
		// Integer division gives the ring index. With 8 extrusion points, vertex 17 belongs to
		// ring 2 and must sit at z = 2 × ringSeparation.
		Assert.All(Enumerable.Range(0, tube.Length), k => Assert.Equal(thruster.ringSeparation * (k / thruster.extrusionPoints.Length), tube[k].z, 4));
		r.Queue("escape");
		Fresh.Run(r, 25);
		float paused = music.time;
		Fresh.Run(r, 30);
		Assert.True(Time.timeScale < 0.9f && paused == music.time && !music.isPlaying, paused + " " + music.time);
		// Help & Options, Settings; then Escape goes back one menu at a time, the last one resumes the ride.
		foreach (var (keys, back) in new[] { ("up,return,down,return,escape", "Settings"), ("escape", "Help & Options"), ("escape", null) })
		{
			r.Queue(keys);
			// Allows 25 frames for each queued key.
			Fresh.Run(r, 25 * keys.Split(',').Length);
			// An open menu holds timeScale at 1e-9; only the last escape brings it back to 1.
			Assert.Equal(back == null ? 1f : 1e-9f, Time.timeScale);
			if (back != null) Assert.Equal(back, Player.Runner.Label(UIGamepadManager.instance.activeControl));
		}
		// Steers right with the jump held for frames 100 to 124.
		Ride(r, n => (n >= 100 && n < 125 ? 1f : 0f, n >= 100 && n < 125));
		Assert.Equal("RideSummary", Application.loadedLevelName);
		Assert.True(hits > 0 && misses > 0, hits + " hits, " + misses + " misses");
		Assert.True(landings > 0 && matches > 0, landings + " landings, " + matches + " matches");
		Assert.True(ScorecardFinal.numJumps > 0);
		NoExceptions();
	}

	[Fact]
	public void TheBestScorePerSongIsSavedAndShownAfterARestart()
	{
		var r = Boot(true);
		Song("rise.wav", 7, 0.25, 0.1, 3);
		Fresh.ToRide(r, "rise.wav");
		Ride(r, Straight);
		float plain = ScorecardFinal.finalScore;
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GUIText>(), g => g.text.Contains("Final Score: " + plain));
		Assert.Equal((int)plain, Stored());
		r.Queue("return");
		Fresh.Run(r, 60);
		Fresh.Pick(r, "rise.wav");
		r.Queue("escape,down,return");
		// A restart passes through the RestartGameplay scene before the ride's scene loads again.
		Fresh.Run(r, 100, () => Application.loadedLevelName == "RestartGameplay");
		Fresh.Run(r, 100, () => Application.loadedLevelName == "GameplayTricky");
		Ride(r, Jumps);
		float jumped = ScorecardFinal.finalScore;
		Assert.True(jumped > plain && ScorecardFinal.numJumps > 1, jumped + " after jumps, " + plain + " straight");
		Assert.Equal((int)jumped, Stored());
		r.Queue("return");
		Fresh.Run(r, 60);
		Fresh.Pick(r, "rise.wav");
		Ride(r, Straight);
		// The straight ride scores the same as the first time, yet the store keeps the higher
		// jumped score, so only a better score replaces it.
		Assert.Equal(plain, ScorecardFinal.finalScore);
		Assert.Equal((int)jumped, Stored());
		// Boot(false) starts again without wiping the folder, so the leaderboard must load the
		// saved score.
		Fresh.Run(Boot(false), 120);
		Assert.Equal((int)jumped, LeaderboardData.instance.data.data.Values.Single().score);
		NoExceptions();
	}

	// The native builder's rules on loudness curves made here (43 sums a second), through the game's TrackServer.
	[Fact]
	public void TheBuilderFollowsTheCurvesLoudness()
	{
		Fresh.Reset();
		var cm = CharacterManager.Instance;
		cm.useAveragedFlatSlopes = false;
		// At 43 sums a second, 430 sums span 10 s. The first 215 (5 s) are quiet at 0.2; after
		// that every 20th sum is 3 and the rest are 1, so i = 220 gives 3 and i = 221 gives 1.
		float[] curve = Enumerable.Range(0, 430).Select(i => i < 215 ? 0.2f : i % 20 == 0 ? 3f : 1f).ToArray();
		foreach (bool downhill in new[] { false, true })
		{
			cm.bDownhillOnly = downhill;
			var rings = TrackServer.Instance.BuildAll(curve, 10.0);
			Assert.Equal(0f, rings[0].seconds);
			Assert.Equal(10f, rings[^1].seconds, 3);
			var quiet = rings.Where(n => n.seconds > 1 && n.seconds < 4.5f).ToArray();
			var loud = rings.Where(n => n.seconds > 6).ToArray();
			// The loud half must turn the track more than 5 further around y on average.
			Assert.True(loud.Average(n => n.rotVector.y) > quiet.Average(n => n.rotVector.y) + 5);
			if (downhill) Assert.All(rings.Skip(1).Zip(rings), p => Assert.True(p.First.rotVector.y >= 0 && p.First.pos.y <= p.Second.pos.y + 1e-3f));
			else Assert.Contains(quiet, n => n.rotVector.y < 0);
			var blocks = Enumerable.Range(0, rings.Length).Where(i => rings[i].hasBlock).ToArray();
			Assert.NotEmpty(blocks);
			Assert.All(blocks, i => Assert.True(rings[i].seconds > 5 && rings[i].trafficChainStart == i && rings[i].trafficChainEnd >= i && rings[i].trafficChainEnd < rings.Length));
			// The chains stay in order without overlapping: each block's chain ends before the
			// next block's index.
			Assert.All(blocks.Skip(1).Zip(blocks), p => Assert.True(rings[p.Second].trafficChainEnd < p.First));
		}
	}
}
