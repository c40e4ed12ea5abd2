// Stand-in for the GameOps server: answers GameOps (config, events, game state, scores, user email) on 127.0.0.1, holding everything in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

class Program
{
	class GameData { public string State, Version, UserId; public int UsesLeft; public DateTime Expires; }

	static string configText, configMd5;
	static int version;
	static readonly Random random = new Random();
	static readonly Dictionary<string, string> installDates = new Dictionary<string, string>();
	static readonly Dictionary<string, string> emails = new Dictionary<string, string>();
	static readonly Dictionary<string, GameData> gameData = new Dictionary<string, GameData>();
	static readonly Dictionary<string, Dictionary<string, int>> boards = new Dictionary<string, Dictionary<string, int>>();
	static readonly List<JsonObject> events = new List<JsonObject>();

	static void Main(string[] args)
	{
		string port = Environment.GetEnvironmentVariable("GAMEOPS_PORT") ?? "8765";
		string configFile = Path.Combine(AppContext.BaseDirectory, "config.json");
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--config") configFile = args[++i];
			else port = args[i];
		}
		JsonNode config = JsonNode.Parse(File.ReadAllText(configFile), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
		configText = config.ToJsonString();
		configMd5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(configText))).ToLowerInvariant();

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("GameOps server on http://127.0.0.1:" + port + "/ serving " + configFile + " (md5 " + configMd5 + ")");
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			int status = 200;
			string answer;
			try
			{
				answer = Handle(context.Request, ref status);
			}
			catch (Exception e)
			{
				status = 500;
				answer = new JsonObject { ["error_msg"] = e.Message }.ToJsonString();
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	static string Handle(HttpListenerRequest request, ref int status)
	{
		string path = request.Url.AbsolutePath.Trim('/');
		NameValueCollection form = request.QueryString;
		if (request.HttpMethod == "POST")
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				form = HttpUtility.ParseQueryString(reader.ReadToEnd());
			}
		}
		string domain = form["domain"] ?? "";
		Console.WriteLine(request.HttpMethod + " /" + path);

		if (path == "v1/config")
		{
			string userId = form["user_id"] ?? NewId(12);
			string userKey = domain + "/" + userId;
			if (!installDates.ContainsKey(userKey))
			{
				JsonNode state = Parse(form["game_state"]);
				installDates[userKey] = (string)state?["game_ops_data"]?["install_date"] ?? DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			}
			if (form["user_email"] != null) emails[userKey] = form["user_email"];
			JsonObject res = new JsonObject { ["user_id"] = userId, ["install_date"] = installDates[userKey], ["config_md5"] = configMd5 };
			if (form["config_md5"] != configMd5) res["config"] = JsonNode.Parse(configText);
			Console.WriteLine("config for user " + userId + " version " + form["game_version"] + (res.ContainsKey("config") ? " (sent)" : " (unchanged)"));
			if (form["compress"] == "lzf")
			{
				byte[] packed = CLZF.Compress(Encoding.UTF8.GetBytes(res.ToJsonString()));
				res = new JsonObject { ["compressed"] = true, ["data"] = Convert.ToBase64String(packed) };
			}
			return res.ToJsonString();
		}
		if (path == "v2/events")
		{
			JsonObject data = Parse(form["data"]) as JsonObject;
			if (data == null || !(data["events"] is JsonArray list))
			{
				status = 400;
				return Error("data with events required");
			}
			data.Remove("events");
			foreach (JsonNode node in list.ToList())
			{
				JsonObject ev = (JsonObject)node.DeepClone();
				foreach (KeyValuePair<string, JsonNode> p in data) ev[p.Key] = p.Value?.DeepClone();
				events.Add(ev);
				Console.WriteLine("event " + ev.ToJsonString());
			}
			return "{}";
		}
		if (path == "v1/game_data" && request.HttpMethod == "POST")
		{
			if (form["game_state"] == null) return Error("game_state required");
			string key = form["key"];
			string token = key ?? NewId(10);
			int days = int.TryParse(form["expiry_days"], out int d) ? d : 7;
			int uses = key == null && int.TryParse(form["uses_num"], out int u) ? u : int.MaxValue;
			GameData saved = new GameData { State = form["game_state"], Version = (++version).ToString(), UserId = form["user_id"], UsesLeft = uses, Expires = DateTime.UtcNow.AddDays(days) };
			gameData[domain + "/" + token] = saved;
			Console.WriteLine("game state saved under " + token + " version " + saved.Version);
			return new JsonObject { ["token"] = token, ["version"] = saved.Version }.ToJsonString();
		}
		if (path.StartsWith("v1/game_data/") && request.HttpMethod == "GET")
		{
			string key = domain + "/" + Uri.UnescapeDataString(path.Substring("v1/game_data/".Length));
			if (!gameData.TryGetValue(key, out GameData saved) || saved.Expires < DateTime.UtcNow)
			{
				gameData.Remove(key);
				status = 404;
				return Error("unknown key");
			}
			if (--saved.UsesLeft <= 0) gameData.Remove(key);
			return new JsonObject { ["game_state"] = saved.State, ["version"] = saved.Version, ["user_id"] = saved.UserId }.ToJsonString();
		}
		if (path == "v1/scores/set")
		{
			string boardKey = domain + "/" + form["board_id"];
			if (!boards.TryGetValue(boardKey, out Dictionary<string, int> board)) boards[boardKey] = board = new Dictionary<string, int>();
			int value = int.Parse(form["value"]);
			string user = form["user_id"] ?? "";
			bool had = board.TryGetValue(user, out int old);
			switch (form["board_type"] ?? "max")
			{
				case "sum": board[user] = old + value; break;
				case "last": board[user] = value; break;
				default: board[user] = had ? Math.Max(old, value) : value; break;
			}
			return "{}";
		}
		if (path == "v1/scores/get")
		{
			boards.TryGetValue(domain + "/" + form["board_id"], out Dictionary<string, int> board);
			HashSet<string> only = form["user_ids"] == null ? null : new HashSet<string>(form["user_ids"].Split(','));
			JsonArray res = new JsonArray();
			foreach (KeyValuePair<string, int> p in (board ?? new Dictionary<string, int>()).Where(p => only == null || only.Contains(p.Key)).OrderByDescending(p => p.Value))
			{
				res.Add(new JsonArray(p.Key, p.Value));
			}
			return res.ToJsonString();
		}
		if (path == "v1/user_email_set")
		{
			if (form["email"] == null) return Error("email required");
			emails[domain + "/" + form["user_id"]] = form["email"];
			Console.WriteLine("email of " + form["user_id"] + ": " + form["email"]);
			return "{}";
		}
		status = 404;
		return Error("unknown endpoint /" + path);
	}

	static JsonNode Parse(string text)
	{
		try { return text == null ? null : JsonNode.Parse(text); }
		catch (JsonException) { return null; }
	}

	static string Error(string message)
	{
		return new JsonObject { ["error_msg"] = message }.ToJsonString();
	}

	static string NewId(int length)
	{
		const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		return new string(Enumerable.Range(0, length).Select(i => chars[random.Next(chars.Length)]).ToArray());
	}
}
