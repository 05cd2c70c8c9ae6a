using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// A new start of the program as a new process would have it, for tests that start it many times in one test host: the
// previous run ended (its song library closed, its objects destroyed), the engine reset, the game's and plug-ins' statics
// back to their first values, the current directory and data folders set, each test's folders unique to this test run.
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

	// Starts the program (after Reset) on those folders and runs frames with the keys pressed, until it quits.
	public static Player.Runner Start(string data, string persistent, string keys = "", int frames = 0)
	{
		Paths(data, persistent);
		Player.Program.Start();
		var r = new Player.Runner();
		r.Queue(keys);
		for (int i = 0; i < frames && !Engine.QuitRequested; i++) r.Frame();
		return r;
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
