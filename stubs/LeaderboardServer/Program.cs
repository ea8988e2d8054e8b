// Starts the leaderboard server stand-in: KART_LEADERBOARD_PORT (8087) on 127.0.0.1, KART_HASH_KEY (local-hash-key).
using System;
using System.Threading;

public static class Program
{
	public static void Main()
	{
		string port = Environment.GetEnvironmentVariable("KART_LEADERBOARD_PORT") ?? "8087";
		new LeaderboardServer(int.Parse(port), Environment.GetEnvironmentVariable("KART_HASH_KEY") ?? "local-hash-key").Start();
		Console.WriteLine("leaderboard server on http://127.0.0.1:" + port + "/ (ctrl-C ends it)");
		Thread.Sleep(Timeout.Infinite);
	}
}
