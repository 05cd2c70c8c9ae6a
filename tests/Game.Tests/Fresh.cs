using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

// A new start of the program as a new process would have it, for tests that start it many times in one test host: the
// previous run ended (its song library closed, its objects destroyed), the engine reset, the game's and plug-ins' statics
// back to their first values, the current directory and data folders set, each test's folders unique to this test run;
// and the small helpers the tests share.
static class Fresh
{
	static readonly string root = Path.Combine(Path.GetTempPath(), "game_tests_" + Guid.NewGuid().ToString("N")), cwd = Directory.GetCurrentDirectory();
	static readonly List<(FieldInfo field, object value)> statics = new List<(FieldInfo, object)>();

	// Before any test runs: every static of the game's and the plug-ins' classes as the process starts with it.
	[ModuleInitializer]
	internal static void Snapshot()
	{
		foreach (var t in new[] { typeof(Game), typeof(Steamworks) }.SelectMany(a => a.Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute))))
		{
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral))
				statics.Add((f, f.GetValue(null)));
		}
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(root, true); } catch (IOException) { } };
	}

	// Ends the program before (its song library closed, its objects destroyed), then gives the statics their first values
	// (an object an initializer made is made anew, a read-only table such as the message listeners emptied).
	public static void Reset()
	{
		(typeof(ASDatabase).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) as ASDatabase)?.Shutdown();
		Engine.Reset();
		foreach (var (f, v) in statics)
		{
			if (!f.IsInitOnly) f.SetValue(null, v is Array a ? a.Clone() : v == null || v is string || v is Delegate || v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType()));
			else v?.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(v, null);
		}
		Directory.SetCurrentDirectory(cwd);
		Paths(null, null);
	}

	// The data folders the engine gives the program (null: the folder beside it).
	public static void Paths(string data, string persistent)
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", persistent);
	}

	// Starts the program (after Reset) on those folders, at its first scene or the named one, and runs frames with the
	// keys pressed, until it quits.
	public static Player.Runner Start(string data, string persistent, string keys = "", int frames = 0, string scene = null)
	{
		Paths(data, persistent);
		Player.Program.Start(scene);
		var r = new Player.Runner();
		r.Queue(keys);
		Run(r, frames);
		return r;
	}

	// Runs frames until that many ran, the condition holds or the program quit.
	public static void Run(Player.Runner r, int frames, Func<bool> until = null)
	{
		for (int i = 0; i < frames && !Engine.QuitRequested && (until == null || !until()); i++) r.Frame();
	}

	// The scenes the start reported, in order.
	public static string[] Scenes(Player.Runner r) { return r.report.Where(l => l.StartsWith("scene: ")).Select(l => l.Substring(7)).ToArray(); }

	// The control (button, song row or list tile) showing that label, or null.
	public static GameObject Control(string label)
	{
		var tile = UnityEngine.Object.FindObjectsOfType<GUIText>().FirstOrDefault(g => g.name == "name" && g.text == label);
		var c = UnityEngine.Object.FindObjectsOfType<AutoSpriteControlBase>().FirstOrDefault(b => Player.Runner.Label(b) == label);
		return tile != null ? tile.transform.parent.gameObject : c != null ? c.gameObject : null;
	}

	// Clicks the control showing that label as a pointer would, then runs frames.
	public static void Click(Player.Runner r, string label, int frames, Func<bool> until = null)
	{
		UIGamepadManager.instance.ClickOn(Control(label));
		Run(r, frames, until);
	}

	// From the title as a player goes: Play, the "wakeboard grid" mode (its training and first play done), the skin, the song, Ride.
	public static void ToRide(Player.Runner r, string song)
	{
		Game.Instance.settings.trainingLevel = 101;
		Game.Instance.settings.finishedFirstPlay = true;
		r.Queue("return");
		Run(r, 100);
		Click(r, "wakeboard grid", 60);
		r.Queue("return");
		Run(r, 100);
		Pick(r, song);
	}

	// In the song browser: the song, then Ride once it is analysed.
	public static void Pick(Player.Runner r, string song)
	{
		Click(r, song, 300, () => Control("Ride") != null);
		Click(r, "Ride", 60, () => Application.loadedLevelName == "GameplayTricky" && Game.Instance.gameplayStarted);
	}

	// A mono PCM WAV file of that length and rate, 16 or 8 bits, sample(i) the i-th sample's value; a title and an artist go
	// in a RIFF INFO tag.
	public static byte[] Wav(double seconds, int rate, Func<int, double> sample, int bits = 16, string title = null, string artist = null)
	{
		var info = new MemoryStream();
		foreach (var (id, text) in new[] { ("INAM", title), ("IART", artist) }.Where(t => t.Item2 != null))
		{
			var b = Encoding.ASCII.GetBytes(text + "\0");
			info.Write(Encoding.ASCII.GetBytes(id)); info.Write(BitConverter.GetBytes(b.Length)); info.Write(b); info.Write(new byte[b.Length % 2]);
		}
		int n = (int)(seconds * rate), size = n * bits / 8, tag = info.Length == 0 ? 0 : 12 + (int)info.Length;
		var s = new MemoryStream();
		var w = new BinaryWriter(s);
		w.Write("RIFF"u8); w.Write(36 + size + tag); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
		w.Write(rate); w.Write(rate * bits / 8); w.Write((short)(bits / 8)); w.Write((short)bits); w.Write("data"u8); w.Write(size);
		for (int i = 0; i < n; i++) if (bits == 8) w.Write((byte)(128 + sample(i))); else w.Write((short)sample(i));
		if (tag > 0) { w.Write("LIST"u8); w.Write(tag - 8); w.Write("INFO"u8); w.Write(info.ToArray()); }
		return s.ToArray();
	}

	// This test run's folder of that name (emptied when clear), with a copy of the program's shipped folders when asked.
	public static string Folder(string name, bool clear = true, bool program = false)
	{
		string dir = Path.Combine(root, name);
		if (clear && Directory.Exists(dir)) Directory.Delete(dir, true);
		Directory.CreateDirectory(dir);
		if (clear && program)
			foreach (var f in new[] { "Data", "mods", "skins" }.SelectMany(d => Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, d), "*", SearchOption.AllDirectories)))
			{
				string to = Path.Combine(dir, Path.GetRelativePath(AppContext.BaseDirectory, f));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
		return dir;
	}
}
