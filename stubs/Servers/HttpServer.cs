// Shared part of the HTTP server stand-ins: an HttpListener on http://127.0.0.1:<port>/ answering each request on the thread pool.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
	public abstract class HttpServer
	{
		readonly HttpListener listener = new HttpListener();
		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		// Port 0 takes a free port of the loopback.
		protected void Listen(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener.Prefixes.Add(BaseUrl);
			listener.Start();
			Task.Run(Loop);
		}

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() =>
				{
					try { Handle(c); }
					catch (Exception e) { Console.WriteLine(e); Reply(c, 500, "text/plain", e.Message); }
				});
			}
		}

		protected abstract void Handle(HttpListenerContext c);

		protected static void Reply(HttpListenerContext c, int status, string type, string body)
		{
			Reply(c, status, type, Encoding.UTF8.GetBytes(body));
		}

		protected static void Reply(HttpListenerContext c, int status, string type, byte[] body)
		{
			c.Response.StatusCode = status;
			c.Response.ContentType = type;
			c.Response.ContentLength64 = body.Length;
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}

		public void Stop() { listener.Close(); }
	}
}
