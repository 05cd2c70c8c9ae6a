using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Servers;
using UnityEngine;
using Xunit;

public class ServersTests
{
	// Runs frames with a data folder whose addresses.txt sends the fixed address to the stand-in; returns the log.
	static List<string> WithAddresses(string line, Func<bool> done)
	{
		Fresh.Reset();
		string folder = Fresh.Folder("servers");
		File.WriteAllText(Path.Combine(folder, "addresses.txt"), line + "\n");
		Fresh.Paths(folder, folder);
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
	public void SocketUserPostsComeBackThroughTheChannel()
	{
		ChannelServer server = ChannelServer.Start(0);
		SocketUser user = null;
		List<string> log = WithAddresses("tcp://203.0.113.8:8124 tcp://127.0.0.1:" + server.Port, () =>
		{
			if (user == null) user = new GameObject("socket").AddComponent<SocketUser>();
			return Engine.Log.Contains("SOCKET--Receive: We jumped out of a building!");
		});
		server.Stop();
		Assert.Contains("Socket connection attempt result: Connection Succeeded", log);
		Assert.Contains("SOCKET--Receive: We jumped out of a building!", log);
	}
}
