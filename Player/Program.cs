// The start: the engine's part. Sets the data folders, registers the scenes and prefabs, loads the title (or the scene
// --scene NAME names) and runs frames until the game quits; keys come from the terminal (or --keys), --frames N runs N
// frames at full speed.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int frames = 0;
			string scene = null;
			var runner = new Runner();
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--frames") frames = int.Parse(args[++i]);
				else if (args[i] == "--keys") runner.Queue(args[++i]);
				else if (args[i] == "--scene") scene = args[++i];
			}
			Start(scene);
			bool interactive = frames <= 0 && !Console.IsInputRedirected;
			if (interactive) runner.interval = 2;
			var clock = Stopwatch.StartNew();
			for (int n = 0; !Engine.QuitRequested && (frames <= 0 || n < frames); n++)
			{
				while (interactive && Console.KeyAvailable) { var k = Console.ReadKey(true); runner.Queue(k.KeyChar == '`' ? "backquote" : Runner.KeyName(k.Key)); }
				runner.Frame();
				if (frames <= 0)
				{
					var ahead = TimeSpan.FromSeconds((n + 1) / 60.0) - clock.Elapsed;
					if (ahead > TimeSpan.Zero) Thread.Sleep(ahead);
				}
			}
			if (!Engine.QuitRequested) { Application.Quit(); Engine.RunFrame(); }
			return 0;
		}

		// The game's files (settings.bin, scores) are written beside the program's data, as the engine's player does.
		// The intro movie plays first when the data folder holds it; a named scene starts in their place.
		public static void Start(string scene = null)
		{
			Directory.SetCurrentDirectory(Application.persistentDataPath);
			Scenes.RegisterAll();
			Application.LoadLevel(scene ?? (File.Exists(Application.dataPath + "/Intro.ogv") ? "Intro" : "TitleScreen"));
		}
	}
}
