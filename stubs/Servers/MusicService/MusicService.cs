// Stand-in for the music service's web API (SoundCloud style): me, me/tracks, me/followings, me/activities, users/{id}/tracks|groups, groups/{id}/tracks as .json with ?oauth_token=, track streams, and the connect (login) page, from data.json and the audio files beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace Servers
{
	public sealed class MusicService : HttpServer
	{
		string folder;
		JsonArray users, groups, tracks;

		// data.json: {"users":[{id,username,full_name,token?,followings:[ids],groups:[ids],favorites:[ids]}],
		// "groups":[{id,name,tracks:[ids]}], "tracks":[{id,title,user_id,duration(ms),file}]}, files relative to the folder.
		public static MusicService Start(int port, string dataFolder)
		{
			MusicService s = new MusicService();
			s.folder = dataFolder;
			JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "data.json")));
			s.users = data["users"].AsArray();
			s.groups = data["groups"]?.AsArray() ?? new JsonArray();
			s.tracks = data["tracks"].AsArray();
			s.Listen(port);
			return s;
		}

		static long Id(JsonNode n) { return n["id"].GetValue<long>(); }
		static IEnumerable<long> Ids(JsonNode n, string list) { return n[list] == null ? Enumerable.Empty<long>() : n[list].AsArray().Select(i => i.GetValue<long>()); }
		static JsonNode ById(JsonArray a, long id) { return a.FirstOrDefault(n => Id(n) == id); }

		protected override void Handle(HttpListenerContext c)
		{
			string path = c.Request.Url.AbsolutePath.TrimEnd('/');
			if (path == "/connect")
			{
				JsonNode account = users.FirstOrDefault(u => u["token"] != null);
				c.Response.Redirect(c.Request.QueryString["redirect_uri"] + "#access_token=" + (string)account["token"] + "&scope=" + c.Request.QueryString["scope"]);
				c.Response.Close();
				return;
			}
			string token = c.Request.QueryString["oauth_token"];
			JsonNode me = token == null ? null : users.FirstOrDefault(u => (string)u["token"] == token);
			if (me == null)
			{
				Reply(c, 401, "application/json", "{\"errors\":[{\"error_message\":\"401 - Unauthorized\"}]}");
				return;
			}
			string[] seg = path.Trim('/').Split('/');
			if (seg.Length == 3 && seg[0] == "tracks" && (seg[2] == "stream" || seg[2] == "download") && long.TryParse(seg[1], out long tid) && ById(tracks, tid) != null)
			{
				string file = Path.Combine(folder, (string)ById(tracks, tid)["file"]);
				string ext = Path.GetExtension(file).ToLowerInvariant();
				Reply(c, 200, ext == ".mp3" ? "audio/mpeg" : ext == ".ogg" ? "audio/ogg" : "audio/wav", File.ReadAllBytes(file));
				return;
			}
			JsonNode body = null;
			if (path.EndsWith(".json"))
			{
				string[] route = path.Substring(1, path.Length - 6).Split('/');
				JsonNode owner = null;
				if (route[0] == "me" && route.Length <= 2) owner = me;
				else if (route.Length == 3 && long.TryParse(route[1], out long oid)) owner = ById(route[0] == "users" ? users : route[0] == "groups" ? groups : new JsonArray(), oid);
				if (owner != null) body = Answer(c, route[0], owner, route.Length == 1 ? "" : route[route.Length - 1]);
			}
			if (body == null) Reply(c, 404, "application/json", "{\"errors\":[{\"error_message\":\"404 - Not Found\"}]}");
			else Reply(c, 200, "application/json", body.ToJsonString());
		}

		JsonNode Answer(HttpListenerContext c, string kind, JsonNode owner, string what)
		{
			string baseUrl = "http://" + c.Request.Url.Authority + "/";
			if (kind == "groups") return what == "tracks" ? List(tracks, Ids(owner, "tracks"), t => Track(t, baseUrl)) : null;
			long uid = Id(owner);
			switch (what)
			{
				case "": return kind == "me" ? User(owner) : null;
				case "tracks": return List(tracks, tracks.Where(t => (long)t["user_id"] == uid).Select(Id), t => Track(t, baseUrl));
				case "followings": return List(users, Ids(owner, "followings"), User);
				case "groups": return List(groups, Ids(owner, "groups"), g => new JsonObject { ["kind"] = "group", ["id"] = Id(g), ["name"] = (string)g["name"] });
				case "activities":
					if (kind != "me") return null;
					JsonArray feed = new JsonArray();
					foreach (JsonNode t in tracks.Where(t => Ids(owner, "followings").Contains((long)t["user_id"])))
						feed.Add(new JsonObject { ["type"] = "track", ["origin"] = Track(t, baseUrl) });
					foreach (long fid in Ids(owner, "favorites"))
						if (ById(tracks, fid) != null) feed.Add(new JsonObject { ["type"] = "favoriting", ["origin"] = new JsonObject { ["track"] = Track(ById(tracks, fid), baseUrl) } });
					return new JsonObject { ["collection"] = feed, ["next_href"] = null };
			}
			return null;
		}

		static JsonArray List(JsonArray from, IEnumerable<long> ids, Func<JsonNode, JsonNode> make)
		{
			JsonArray a = new JsonArray();
			foreach (long id in ids)
			{
				JsonNode n = ById(from, id);
				if (n != null) a.Add(make(n));
			}
			return a;
		}

		JsonNode User(JsonNode u)
		{
			long id = Id(u);
			return new JsonObject
			{
				["kind"] = "user", ["id"] = id, ["username"] = (string)u["username"], ["full_name"] = (string)u["full_name"] ?? "",
				["track_count"] = tracks.Count(t => (long)t["user_id"] == id), ["followings_count"] = Ids(u, "followings").Count()
			};
		}

		JsonNode Track(JsonNode t, string baseUrl)
		{
			long id = Id(t);
			JsonNode u = ById(users, (long)t["user_id"]);
			return new JsonObject
			{
				["kind"] = "track", ["id"] = id, ["title"] = (string)t["title"], ["duration"] = (long)t["duration"],
				["user"] = new JsonObject { ["kind"] = "user", ["id"] = (long)t["user_id"], ["username"] = u == null ? "" : (string)u["username"] },
				["streamable"] = true, ["stream_url"] = baseUrl + "tracks/" + id + "/stream", ["download_url"] = baseUrl + "tracks/" + id + "/download"
			};
		}
	}
}
