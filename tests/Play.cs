// Starts the game afresh in this process, as a new run of the example does, and plays it with the
// example's commands. Tests run one at a time: the game keeps its state in statics.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static readonly string Src = FindSrc();

	static string FindSrc()
	{
		for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
			if (Directory.Exists(Path.Combine(dir, "src", "Assets", "Resources")))
				return Path.Combine(dir, "src");
		throw new DirectoryNotFoundException("src/Assets/Resources");
	}

	// Every static of the engine stand-in, the SDK stand-in, the game and the example back to its first value.
	static void ResetStatics()
	{
		foreach (Assembly assembly in new[] { typeof(Engine).Assembly, typeof(FB).Assembly, typeof(MainMenu).Assembly, typeof(GameHost).Assembly })
			foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.StartsWith("<")))
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				type.TypeInitializer?.Invoke(null, null);
			}
	}

	// A new run of the game, with the saved preferences of the given file (a new one when null), in the given folder.
	public static void Start(string prefs = null, bool releaseBuild = true, string folder = null)
	{
		ResetStatics();
		Environment.SetEnvironmentVariable("KART_PLAYERPREFS", prefs ?? Path.GetTempFileName());
		Directory.SetCurrentDirectory(folder ?? Src);
		GameHost.Start(releaseBuild);
	}

	// Runs the commands; gives the screen after the last.
	public static string Run(params string[] commands)
	{
		string screen = "";
		foreach (string command in commands)
			screen = GameHost.Run(command);
		Assert.Empty(Engine.errors);
		return screen;
	}

	// Start, then past the loading screen and both logos to the main menu.
	public static string ToMenu(string prefs = null, bool releaseBuild = true, string folder = null)
	{
		Start(prefs, releaseBuild, folder);
		return Run("wait 70", "click", "click", "wait 5");
	}
}
