// The example program: starts the game on the engine stand-in, then reads one command a line from
// standard input (wait N, press KEY, hold KEY N, click [NAME], touch X Y N, mouse X Y, rclick,
// wheel D [KEY], screen) and prints the screen after each. Ends with the input or when the game quits.
// Start it from src/, so that the game's Resources are found. --dev starts the non-release build.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		if (Environment.GetEnvironmentVariable("KART_WWW_HOSTS") == null)
			Environment.SetEnvironmentVariable("KART_WWW_HOSTS", "api.facebook.com=127.0.0.1:" + KartScene.Setting("KART_LEADERBOARD_PORT", "8087"));
		GameHost.Start(!args.Contains("--dev"));
		Console.Write(GameHost.Run("screen"));
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.Write(GameHost.Run(line));
		}
	}
}
