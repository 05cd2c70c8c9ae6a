using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The song jobs from the start: a song file is picked by keys in the song browser (in a folder of the music folder),
// analysed with its progress shown, cached in an ash file, and its name shown on the ride; a file that is not audio is refused.
[Collection("Engine")]
public class SongTests
{
	const string ToSongs = "wait,return,wait,return,wait,return,wait";

	// A new start of the program whose music folder holds the given files.
	static Player.Runner Boot(string test, params (string name, byte[] data)[] files)
	{
		Fresh.Reset();
		string dir = Fresh.Folder("song_" + test);
		Directory.CreateDirectory(dir + "/Music");
		foreach (var f in files) { Directory.CreateDirectory(Path.GetDirectoryName(dir + "/Music/" + f.name)); File.WriteAllBytes(dir + "/Music/" + f.name, f.data); }
		return Fresh.Start(null, dir);
	}

	static List<float> Run(Player.Runner r, string keys, int frames, Func<float> watch = null)
	{
		var seen = new List<float>();
		r.Queue(keys);
		for (int i = 0; i < frames; i++) { r.Frame(); if (watch != null) seen.Add(watch()); }
		return seen;
	}

	static byte[] A(string s) { return Encoding.ASCII.GetBytes(s); }

	// Mono 8-bit PCM at 4 kHz, a tone growing louder; the title and artist go in the RIFF INFO tag.
	static byte[] Wav(double seconds, string title = null, string artist = null)
	{
		int n = (int)(seconds * 4000);
		return Fresh.Wav(seconds, 4000, i => 100 * Math.Sin(i * 0.3) * i / n, 8, title, artist);
	}

	[Fact]
	public void KeysPickATaggedSongFromTheMusicFolderIntoTheLibraryAndPlaylist()
	{
		var r = Boot("pick", ("album/one.wav", Wav(1, "Tagged Title", "Tagged Artist")), ("album/two.wav", Wav(1)));
		Run(r, ToSongs + ",down,down,return,wait,return,wait", 400);
		Assert.Contains("scene: SongAndScoresBrowser_overlay", r.report);
		Assert.Equal(new[] { "focus: album/", "focus: one.wav" }, r.report.Skip(r.report.Count - 2));
		string music = Application.persistentDataPath + "/Music/album/";
		Song song = Music.Instance.GetCurrentSong();
		Assert.Equal("Tagged Title", song.Name);
		Assert.Equal("Tagged Artist", song.artist.Name);
		Assert.Equal(music + "one.wav", song.Path);
		Assert.Equal(music + "one.wav", ASDatabase.instance.GetRandomSong().Path);
		Assert.Equal(music + "two.wav", Playlist.AdvanceToNextSong().Path);
		// Ridden, the song shows its name and artist.
		r.Queue("right,return");
		Fresh.Run(r, 300, () => Game.Instance.gameplayStarted);
		Assert.Equal("Tagged Title\nTagged Artist", GameObject.Find("SongName").GetComponent<SpriteText>().text);
	}

	[Fact]
	public void APickIsDecodedWithProgressThenReadFromItsAshAndANonAudioFileIsRefused()
	{
		var r = Boot("ash", ("bad.ogg", A("not audio")), ("long.wav", Wav(40)));
		Run(r, ToSongs + ",down,down,return,wait", 400);
		Assert.Contains(Engine.Log, l => l.EndsWith("bad.ogg is missing or not a playable song file"));
		Assert.Null(Music.Instance.GetCurrentSong());

		var loader = SongLoader.instance;
		var seen = Run(r, "down,return,wait", 60, () => loader.decodeProgressSlider.Value);
		Assert.True(seen.Where(v => v > 0f && v < 0.99f).Distinct().Count() >= 2);
		Assert.Equal(1f, loader.decodeProgressSlider.Value);
		Assert.True(loader.launchButton.activeSelf);
		string ash = Directory.GetFiles(Application.persistentDataPath + "/ash").Single();
		var written = File.GetLastWriteTimeUtc(ash);

		Run(r, "return,wait,right", 60);
		Assert.Equal(1, Engine.Log.Count(l => l == "ash NOT found"));
		Assert.Equal(1, Engine.Log.Count(l => l == "ash found"));
		Assert.Equal(written, File.GetLastWriteTimeUtc(ash));
		Assert.Equal("focus: Ride", r.report.Last());
	}
}
