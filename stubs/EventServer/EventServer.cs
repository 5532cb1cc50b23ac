// Stand-in for the game's event server: register, log in, list events (DCCS signature check) and banner images, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public static class EventServerHost
{
	public class EventUser
	{
		public string user_name { get; set; }
		public string user_passwd { get; set; }
		public string auth_token { get; set; }
		public int access_id { get; set; }
	}

	static HttpListener listener;
	static Dictionary<string, EventUser> users;
	static string usersFile, eventsFile, baseURL;
	// A blank light-grey 1x1 picture as PNG.
	static readonly byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR42mO4e/cuAAUyApj98CkjAAAAAElFTkSuQmCC");

	public static void Start(int port, string eventsPath = null)
	{
		eventsFile = eventsPath ?? Path.Combine(AppContext.BaseDirectory, "events.json");
		usersFile = Path.Combine(Path.GetTempPath(), "eventserver-users-" + port + ".json");
		users = File.Exists(usersFile) ? JsonSerializer.Deserialize<Dictionary<string, EventUser>>(File.ReadAllText(usersFile)) : new Dictionary<string, EventUser>();
		baseURL = "http://127.0.0.1:" + port;
		listener = new HttpListener();
		listener.Prefixes.Add(baseURL + "/");
		listener.Start();
		new Thread(Loop) { IsBackground = true }.Start(listener);
	}

	public static void Stop()
	{
		if (listener == null) return;
		listener.Close();
		listener = null;
	}

	static void Loop(object o)
	{
		var l = (HttpListener)o;
		while (l.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = l.GetContext(); } catch { return; }
			try { Handle(ctx); } catch (Exception e) { Console.Error.WriteLine("EventServer: " + e); }
			try { ctx.Response.Close(); } catch { }
		}
	}

	static void Handle(HttpListenerContext ctx)
	{
		var req = ctx.Request;
		string raw = req.RawUrl;
		Console.WriteLine("EventServer: " + req.HttpMethod + " " + raw);
		if (raw.StartsWith("/banner/") && raw.EndsWith(".png"))
		{
			Send(ctx, 200, "image/png", png);
			return;
		}
		int q = raw.IndexOf('?');
		if (q < 0) { Reply(ctx, 404, new JsonObject { ["error"] = "not found" }); return; }
		string[] p = raw.Substring(q + 1).Split('/');
		for (int i = 0; i < p.Length; i++) p[i] = Uri.UnescapeDataString(p[i]);

		if (p[0] == "user" && p.Length == 1 && req.HttpMethod == "POST")
		{
			EventUser u;
			lock (users)
			{
				u = new EventUser { access_id = users.Count + 1, user_name = "user" + (users.Count + 1) + "_" + RandomHex(4), user_passwd = RandomHex(8), auth_token = RandomHex(16) };
				users[u.user_name] = u;
				File.WriteAllText(usersFile, JsonSerializer.Serialize(users));
			}
			Reply(ctx, 201, new JsonObject { ["http_status"] = 201, ["user_name"] = u.user_name, ["user_passwd"] = u.user_passwd, ["auth_token"] = u.auth_token, ["access_id"] = u.access_id });
		}
		else if (p[0] == "user" && p.Length == 3 && req.HttpMethod == "GET")
		{
			EventUser u;
			lock (users) users.TryGetValue(p[1], out u);
			if (u == null) Reply(ctx, 404, new JsonObject { ["http_status"] = 404, ["error"] = "unknown user" });
			else if (u.user_passwd != p[2]) Reply(ctx, 401, new JsonObject { ["http_status"] = 401, ["error"] = "wrong password" });
			else
			{
				lock (users) { u.auth_token = RandomHex(16); File.WriteAllText(usersFile, JsonSerializer.Serialize(users)); }
				Reply(ctx, 200, new JsonObject { ["http_status"] = 200, ["auth_token"] = u.auth_token, ["access_id"] = u.access_id });
			}
		}
		else if (p[0] == "events" && p.Length == 3 && req.HttpMethod == "GET")
		{
			if (!Authorized(req.HttpMethod + string.Join("", p), req.Headers["Authorization"]))
			{
				Reply(ctx, 401, new JsonObject { ["error"] = "invalid authorization" });
				return;
			}
			Reply(ctx, 200, ListEvents());
		}
		else Reply(ctx, 404, new JsonObject { ["http_status"] = 404, ["error"] = "not found" });
	}

	// "DCCS <access_id>:<hex of HMAC-SHA1(key = auth_token, method + api method + parameters)>"
	static bool Authorized(string signed, string header)
	{
		if (header == null || !header.StartsWith("DCCS ")) return false;
		string[] a = header.Substring(5).Split(':');
		int id;
		if (a.Length != 2 || !int.TryParse(a[0], out id)) return false;
		EventUser u = null;
		lock (users) foreach (var x in users.Values) if (x.access_id == id) u = x;
		if (u == null) return false;
		var h = new HMACSHA1(Encoding.ASCII.GetBytes(u.auth_token));
		string sig = Convert.ToHexString(h.ComputeHash(Encoding.ASCII.GetBytes(signed))).ToLower();
		return sig == a[1];
	}

	// events.json gives the date window in days from today; the answer carries dates and the server's "now".
	static JsonArray ListEvents()
	{
		var now = DateTime.Now;
		var list = JsonNode.Parse(File.ReadAllText(eventsFile).Replace("{base}", baseURL)).AsArray();
		foreach (JsonObject e in list)
		{
			e["start_date"] = now.Date.AddDays((double)e["start_days"]).ToString("yyyy-MM-dd HH:mm:ss");
			e["end_date"] = now.Date.AddDays((double)e["end_days"] + 1).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
			e["now"] = now.ToString("yyyy-MM-dd HH:mm:ss");
			e.Remove("start_days");
			e.Remove("end_days");
		}
		return list;
	}

	static void Reply(HttpListenerContext ctx, int status, JsonNode json)
	{
		Send(ctx, status, "application/json", Encoding.UTF8.GetBytes(json.ToJsonString()));
	}

	static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
	{
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = type;
		ctx.Response.ContentLength64 = body.Length;
		ctx.Response.OutputStream.Write(body, 0, body.Length);
	}

	static string RandomHex(int bytes)
	{
		return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLower();
	}
}

public static class EventServerProgram
{
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8787;
		EventServerHost.Start(port, args.Length > 1 ? args[1] : null);
		Console.WriteLine("EventServer: listening on http://127.0.0.1:" + port + "/ (apiURLPrefix http://127.0.0.1:" + port + "/api.php)");
		var done = new ManualResetEvent(false);
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
		new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
		done.WaitOne();
		EventServerHost.Stop();
	}
}
