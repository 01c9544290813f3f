// Plain stand-in of the game's server: answers the scripts that Backend posts to (any path prefix,
// matched on the file name, e.g. /link237/LoginIos2.aspx) and the social network's picture address
// (/<uid>/picture) with a blank picture. Everything is kept in memory and every answer derives
// from what was sent. JSON shapes are the ones Backend, UPGraph and LoadFacebookAvatar read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public class GameServer {
	class User {
		public int Id;
		public string Nickname, FbUid, Achievements = "";
		public List<string> Friends = new List<string>();
		public Dictionary<string, float> Times = new Dictionary<string, float>();
		public float? Global;
	}

	// 1x1 transparent RGBA PNG.
	static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");

	readonly int port;
	HttpListener listener;
	readonly object gate = new object();
	readonly List<User> users = new List<User>();
	readonly HashSet<string> udids = new HashSet<string>();

	public GameServer(int port) { this.port = port; }

	public void Start() {
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		HttpListener l = listener;
		Task.Run(() => Loop(l));
	}

	public void Stop() {
		if (listener == null) return;
		try { listener.Stop(); listener.Close(); } catch (Exception) { }
		listener = null;
	}

	async Task Loop(HttpListener l) {
		while (l.IsListening) {
			HttpListenerContext ctx;
			try { ctx = await l.GetContextAsync(); } catch (Exception) { return; }
			_ = Task.Run(() => Serve(ctx));
		}
	}

	void Serve(HttpListenerContext ctx) {
		HttpListenerRequest req = ctx.Request;
		HttpListenerResponse res = ctx.Response;
		string path = req.Url.AbsolutePath;
		byte[] body = null;
		try {
			string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 2 && parts[1] == "picture") {
				res.ContentType = "image/png";
				body = Png;
			} else {
				string script = parts.Length > 0 ? parts[^1] : "";
				if (script.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase)) script = script[..^5];
				Dictionary<string, string> f = ReadForm(req);
				object answer;
				lock (gate) answer = Answer(script, f);
				res.StatusCode = answer == null ? 404 : 200;
				if (answer != null) {
					res.ContentType = "application/json";
					body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
				}
			}
		} catch (Exception e) {
			res.StatusCode = 500;
			Console.WriteLine("[server] error: " + e.Message);
		}
		Console.WriteLine("[server] " + req.HttpMethod + " " + path + " " + res.StatusCode);
		try {
			if (body != null) { res.ContentLength64 = body.Length; res.OutputStream.Write(body, 0, body.Length); }
			res.Close();
		} catch (Exception) { }
	}

	// The answer to one script, or null for an unknown one.
	object Answer(string script, Dictionary<string, string> f) {
		switch (script.ToLowerInvariant()) {
		case "checkconnection":
			return O("status", 1);
		case "loginios2": {
			string nick = Get(f, "nickname").Trim();
			if (nick == "") return O("status", 0, "userId", 0);
			User u = users.FirstOrDefault(x => x.FbUid == null && x.Nickname == nick) ?? Add(nick, null);
			return O("status", 1, "userId", u.Id);
		}
		case "loginfb": {
			string uid = Get(f, "fb_uid").Trim();
			if (uid == "") return O("status", 0, "userId", 0);
			string name = Get(f, "name").Trim();
			User u = users.FirstOrDefault(x => x.FbUid == uid) ?? Add(name, uid);
			if (name != "") u.Nickname = name;
			return O("status", 1, "userId", u.Id);
		}
		case "setfriends": {
			User u = Find(f, "uid");
			if (u == null) return O("status", 0, "friends", 0);
			u.Friends = Get(f, "fb_friends").Split(',')
				.Select(s => s.Trim().Trim('[', ']', '"', '\'', ' ')).Where(s => s != "").Distinct().ToList();
			return O("status", 1, "friends", u.Friends.Count);
		}
		case "fbtrackfriends": {
			User u = Find(f, "id");
			string track = Get(f, "track");
			if (u == null) return new List<object>();
			List<User> ranked = Ranked(track);
			return ranked.Where(x => x != u && x.FbUid != null && u.Friends.Contains(x.FbUid))
				.Select(x => TrackRow(x, track, ranked, "uid", x.FbUid, "name", x.Nickname)).ToList();
		}
		case "emailsender": {
			string email = Get(f, "email").Trim();
			if (!email.Contains('@')) return O("status", 0);
			Console.WriteLine("[mail] to " + email + ": pdf " + Get(f, "pdf_id") + ", language " + Get(f, "language_id"));
			return O("status", 1);
		}
		case "settime": {
			User u = Find(f, "id");
			string track = Get(f, "track");
			float? t = DecodeTime(Get(f, "time"));
			if (u == null || t == null || track == "") return O("status", 0, "code", 0);
			if (!u.Times.TryGetValue(track, out float best) || t < best) u.Times[track] = t.Value;
			return O("status", 1, "code", 1, "track", track, "time", u.Times[track]);
		}
		case "settimeglobal": {
			User u = Find(f, "id");
			float? t = DecodeTime(Get(f, "time"));
			if (u == null || t == null) return O("status", 0, "code", 0);
			if (u.Global == null || t < u.Global) u.Global = t;
			return O("status", 1, "code", 1, "time", u.Global.Value);
		}
		case "trackranking": {
			string track = Get(f, "track");
			List<User> ranked = Ranked(track);
			return Top(ranked, Find(f, "id")).Select(x => TrackRow(x, track, ranked)).ToList();
		}
		case "trackrankingglobal": {
			List<User> ranked = users.Where(x => x.Global != null).OrderBy(x => x.Global.Value).ThenBy(x => x.Id).ToList();
			return Top(ranked, Find(f, "id")).Select(x => O("id", x.Id, "nickname", x.Nickname,
				"position", ranked.IndexOf(x) + 1, "time", x.Global.Value, "totalPlayers", ranked.Count,
				"totalTrackPlayers", ranked.Count, "track", "global")).ToList();
		}
		case "alltrackstimes": {
			User u = Find(f, "user_id");
			if (u == null) return new List<object>();
			return u.Times.Keys.OrderBy(k => k, StringComparer.Ordinal).Select(k => TrackRow(u, k, Ranked(k))).ToList();
		}
		case "setachievements": {
			User u = Find(f, "user_id");
			if (u == null) return O("status", 0);
			u.Achievements = Get(f, "achievements");
			return O("status", 1, "achievements", u.Achievements);
		}
		case "setdeviceudid": {
			string udid = Get(f, "udid").Trim();
			if (udid == "") return O("status", 0);
			udids.Add(udid);
			return O("status", 1);
		}
		}
		return null;
	}

	User Add(string nickname, string fbUid) {
		User u = new User { Id = users.Count + 1, Nickname = nickname, FbUid = fbUid };
		users.Add(u);
		return u;
	}

	User Find(Dictionary<string, string> f, string key) {
		return int.TryParse(Get(f, key).Trim(), out int id) ? users.FirstOrDefault(x => x.Id == id) : null;
	}

	// Users with a time on the track, best first.
	List<User> Ranked(string track) {
		return users.Where(x => x.Times.ContainsKey(track)).OrderBy(x => x.Times[track]).ThenBy(x => x.Id).ToList();
	}

	// The first 100, plus the asking user if ranked below them.
	static List<User> Top(List<User> ranked, User me) {
		List<User> top = ranked.Take(100).ToList();
		if (me != null && ranked.Contains(me) && !top.Contains(me)) top.Add(me);
		return top;
	}

	static Dictionary<string, object> TrackRow(User u, string track, List<User> ranked, params object[] extra) {
		Dictionary<string, object> row = O(extra);
		foreach (KeyValuePair<string, object> kv in O("id", u.Id, "nickname", u.Nickname, "position", ranked.IndexOf(u) + 1,
			"time", u.Times[track], "totalTrackPlayers", ranked.Count, "track", track)) row[kv.Key] = kv.Value;
		return row;
	}

	// Backend.ConvertToBase64: base64 of the float's text, with "=0k", "=0h" or "=0j" put before the
	// 6th character. Drops those three characters and decodes; the text may use ',' for the point.
	static float? DecodeTime(string s) {
		s = s.Trim().Replace(' ', '+');
		if (s.Length >= 8 && (s.Substring(5, 3) == "=0k" || s.Substring(5, 3) == "=0h" || s.Substring(5, 3) == "=0j")) s = s.Remove(5, 3);
		try {
			string text = Encoding.ASCII.GetString(Convert.FromBase64String(s)).Replace(',', '.');
			if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float t) && t >= 0 && !float.IsInfinity(t)) return t;
		} catch (FormatException) { }
		return null;
	}

	static string Get(Dictionary<string, string> f, string key) {
		return f.TryGetValue(key, out string v) ? v : "";
	}

	static Dictionary<string, object> O(params object[] kv) {
		Dictionary<string, object> d = new Dictionary<string, object>();
		for (int i = 0; i + 1 < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
		return d;
	}

	// Fields from the query, then from a urlencoded or multipart body.
	static Dictionary<string, string> ReadForm(HttpListenerRequest req) {
		Dictionary<string, string> f = new Dictionary<string, string>();
		Decode(req.Url.Query.TrimStart('?'), f);
		if (!req.HasEntityBody) return f;
		string body;
		using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
		string type = req.ContentType ?? "";
		int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
		if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0) {
			string boundary = "--" + type.Substring(b + 9).Split(';')[0].Trim('"');
			foreach (string part in body.Split(boundary)) {
				int n = part.IndexOf("name=\""), sep = part.IndexOf("\r\n\r\n");
				if (n < 0 || sep < 0) continue;
				string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
				string value = part.Substring(sep + 4);
				f[name] = value.EndsWith("\r\n") ? value[..^2] : value;
			}
		} else Decode(body, f);
		return f;
	}

	static void Decode(string text, Dictionary<string, string> f) {
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			int eq = pair.IndexOf('=');
			string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
			f[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
		}
	}
}

public static class Program {
	public static void Main(string[] args) {
		int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5100;
		GameServer server = new GameServer(port);
		server.Start();
		Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
		new ManualResetEvent(false).WaitOne();
	}
}
