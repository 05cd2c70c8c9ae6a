/*
 * Runs the program against a local ChannelServer. WithAddresses writes addresses.txt into a fresh
 * folder that serves as both data paths, then starts the named scene. It runs frames until done
 * holds and returns a copy of the log taken before Engine.Reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Servers;
using UnityEngine;
using Xunit;

public class ServersTests
{
	// Starts the program at that scene with a data folder whose addresses.txt sends the fixed address to the stand-in, runs
	// frames until done; returns the log.
	static List<string> WithAddresses(string scene, string line, Func<bool> done)
	{
		Fresh.Reset();
		string folder = Fresh.Folder("servers");
		File.WriteAllText(Path.Combine(folder, "addresses.txt"), line + "\n");
		Fresh.Paths(folder, folder);
		Player.Program.Start(scene);
		// At most 3000 frames, each followed by a 1 ms sleep to give socket work time; if done
		// never holds, the loop simply ends and the assertions fail.
		for (int i = 0; i < 3000 && !done(); i++)
		{
			Engine.RunFrame();
			Thread.Sleep(1);
		}
		var log = new List<string>(Engine.Log);
		Engine.Reset();
		return log;
	}

	[Fact]
	public void SocketTestScenePostsComeBackThroughTheChannel()
	{
		ChannelServer server = ChannelServer.Start(0);
		// Both address lines map to the same local server port, and the wait ends once the receive
		// line has appeared three times.
		List<string> log = WithAddresses("SocketTest", "tcp://203.0.113.8:8124 tcp://127.0.0.1:" + server.Port + "\ntcp://localhost:8124 tcp://127.0.0.1:" + server.Port,
			() => Engine.Log.Count(l => l == "SOCKET--Receive: We jumped out of a building!") >= 3);
		server.Stop();
		Assert.Equal(3, log.Count(l => l == "Socket connection attempt result: Connection Succeeded"));
		Assert.Contains("tcpClient connection attempt result: Connection Succeeded", log);
		Assert.Equal(3, log.Count(l => l == "SOCKET--send: We jumped out of a building!"));
		Assert.True(log.Count(l => l == "SOCKET--Receive: We jumped out of a building!") >= 3);
	}
}
