// Stand-in for the game's channel (socket) server: TCP on the loopback; "SUB::<channel>" subscribes a client, "MSG::<text>" posts the text to every subscriber of the sender's channels; messages end with "|*|".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Servers
{
	public sealed class ChannelServer
	{
		const string Delim = "|*|";
		readonly TcpListener listener;
		readonly Dictionary<string, List<NetworkStream>> channels = new Dictionary<string, List<NetworkStream>>();
		public int Port { get; private set; }

		ChannelServer(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		// Port 0 takes a free port of the loopback.
		public static ChannelServer Start(int port)
		{
			ChannelServer s = new ChannelServer(port);
			Task.Run(s.Accept);
			return s;
		}

		async Task Accept()
		{
			while (true)
			{
				TcpClient client;
				try { client = await listener.AcceptTcpClientAsync(); }
				catch (Exception) { return; }
				// A thread of its own for each client's blocking reads, so many clients do not starve the thread pool.
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		void Serve(TcpClient client)
		{
			NetworkStream stream = client.GetStream();
			List<string> mine = new List<string>();
			StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
			StringBuilder pending = new StringBuilder();
			char[] buf = new char[1024];
			try
			{
				int n;
				while ((n = reader.Read(buf, 0, buf.Length)) > 0)
				{
					pending.Append(buf, 0, n);
					string text = pending.ToString();
					int start = 0, end;
					while ((end = text.IndexOf(Delim, start, StringComparison.Ordinal)) != -1)
					{
						Receive(stream, mine, text.Substring(start, end - start));
						start = end + Delim.Length;
					}
					pending.Remove(0, start);
				}
			}
			catch (IOException) { }
			lock (channels)
				foreach (string ch in mine) channels[ch].Remove(stream);
			client.Close();
		}

		void Receive(NetworkStream from, List<string> mine, string message)
		{
			if (message.StartsWith("SUB::"))
			{
				string ch = message.Substring(5);
				lock (channels)
				{
					if (!channels.TryGetValue(ch, out List<NetworkStream> subs)) channels[ch] = subs = new List<NetworkStream>();
					if (!subs.Contains(from)) { subs.Add(from); mine.Add(ch); }
				}
				Console.WriteLine("channels: subscribed to " + ch);
			}
			else if (message.StartsWith("MSG::"))
			{
				byte[] data = Encoding.UTF8.GetBytes(message.Substring(5) + Delim);
				List<NetworkStream> to = new List<NetworkStream>();
				lock (channels)
					foreach (string ch in mine)
						foreach (NetworkStream s in channels[ch])
							if (!to.Contains(s)) to.Add(s);
				foreach (NetworkStream s in to)
				{
					try { lock (s) s.Write(data, 0, data.Length); }
					catch (Exception) { }
				}
			}
		}

		public void Stop() { listener.Stop(); }
	}
}
