// Stand-in for the game's leaderboard server, a plain one: an HTTP server on 127.0.0.1 that keeps the posted
// best laps in memory and answers the queries in the format MainMenu reads. It also answers the Facebook
// friends query that the game sends to api.facebook.com (KART_WWW_HOSTS points that host here).
//   /post?fname&lname&userid&time&track&carclass&hash   keeps the player's time for the track and class: OK, or ERROR.7 for a bad hash
//   /get?track&carclass&friendlist&hash                 the times, best first, a "first%#last%#time" line each, of the
//                                                       ids in friendlist (all when it is "none"); ERROR.7 for a bad hash
//   /method/friends.getAppUsers?access_token            [id,...]: the other players it knows (the stand-in token is the player's id)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public class LeaderboardServer
{
	readonly HttpListener listener = new HttpListener();
	readonly string hashKey;
	readonly Dictionary<(string track, string carClass), Dictionary<string, (string first, string last, string time)>> times =
		new Dictionary<(string, string), Dictionary<string, (string, string, string)>>();

	public LeaderboardServer(int port, string hashKey)
	{
		this.hashKey = hashKey;
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
	}

	public void Start()
	{
		listener.Start();
		Task.Run(Serve);
	}

	public void Stop() => listener.Close();

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			NameValueCollection query = HttpUtility.ParseQueryString(context.Request.Url.Query);
			string answer;
			lock (times)
				answer = context.Request.Url.AbsolutePath switch
				{
					"/post" => Post(query),
					"/get" => Get(query),
					"/method/friends.getAppUsers" => Friends(query["access_token"]),
					_ => null,
				};
			context.Response.StatusCode = answer == null ? 404 : 200;
			byte[] body = Encoding.UTF8.GetBytes(answer ?? "not found");
			context.Response.OutputStream.Write(body);
			context.Response.Close();
		}
	}

	// The hash MainMenu sends: MD5 of the values and the shared key, in lower-case hex.
	bool Signed(NameValueCollection query, params string[] names) =>
		query["hash"] == Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(string.Concat(names.Select(n => query[n])) + hashKey)));

	string Post(NameValueCollection query)
	{
		if (!Signed(query, "userid", "time", "track", "carclass"))
			return "ERROR.7";
		var key = (query["track"], query["carclass"]);
		if (!times.TryGetValue(key, out var track))
			times[key] = track = new Dictionary<string, (string, string, string)>();
		string time = query["time"];
		if (!track.TryGetValue(query["userid"], out var kept) || string.CompareOrdinal(time, kept.time) < 0)
			track[query["userid"]] = (query["fname"], query["lname"], time);
		return "OK";
	}

	string Get(NameValueCollection query)
	{
		if (!Signed(query, "track", "carclass"))
			return "ERROR.7";
		string[] friends = (query["friendlist"] ?? "none").Split(',');
		if (!times.TryGetValue((query["track"], query["carclass"]), out var track))
			return "";
		return string.Concat(track.Where(p => friends[0] == "none" || friends.Contains(p.Key))
			.OrderBy(p => p.Value.time, StringComparer.Ordinal)
			.Select(p => p.Value.first + "%#" + p.Value.last + "%#" + p.Value.time + "\n"));
	}

	string Friends(string me) =>
		"[" + string.Join(",", times.Values.SelectMany(t => t.Keys).Distinct().Where(id => id != me)) + "]";
}
