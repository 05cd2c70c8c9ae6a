// Stand-in for the game's backend login server: answers the Steam authenticate post (username, session, steamid, steamticket, steamfriends) with an XML session reply.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Web;

namespace Servers
{
	public sealed class BackendServer : HttpServer
	{
		readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

		public static BackendServer Start(int port)
		{
			BackendServer s = new BackendServer();
			s.Listen(port);
			return s;
		}

		// The steam id a session token was given to, or null.
		public string SteamIdOf(string session)
		{
			lock (sessions) return sessions.TryGetValue(session, out string id) ? id : null;
		}

		protected override void Handle(HttpListenerContext c)
		{
			if (c.Request.HttpMethod != "POST" || !c.Request.Url.AbsolutePath.EndsWith("/airgame_steamAuthenticate.php"))
			{
				Reply(c, 404, "text/plain", "not found");
				return;
			}
			NameValueCollection form;
			using (StreamReader r = new StreamReader(c.Request.InputStream))
				form = HttpUtility.ParseQueryString(r.ReadToEnd());
			string steamid = form["steamid"], ticket = form["steamticket"];
			if (!ulong.TryParse(steamid, out _) || string.IsNullOrEmpty(ticket) || ticket.Length % 2 != 0 || !IsHex(ticket))
			{
				Reply(c, 403, "text/xml", "<response><error>invalid steam ticket</error></response>");
				return;
			}
			string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			lock (sessions) sessions[token] = steamid;
			Console.WriteLine("backend: login of " + form["username"] + " (" + steamid + ", friends " + form["steamfriends"] + ") session " + token);
			Reply(c, 200, "text/xml", "<?xml version=\"1.0\"?><response><session token=\"" + token + "\" steamid=\"" + steamid + "\"/></response>");
		}

		static bool IsHex(string s)
		{
			foreach (char ch in s)
				if (!Uri.IsHexDigit(ch)) return false;
			return true;
		}
	}
}
