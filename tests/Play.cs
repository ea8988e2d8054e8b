// Starts the game afresh in this process, as a new run of the example does, and plays it with the
// example's commands. Tests run one at a time: the game keeps its state in statics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static readonly string Src = FindSrc();

	static string FindSrc()
	{
		// This walks up from the test output folder to the first one holding src/Assets/Resources,
		// and throws when no parent has it.
		for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
			if (Directory.Exists(Path.Combine(dir, "src", "Assets", "Resources")))
				return Path.Combine(dir, "src");
		throw new DirectoryNotFoundException("src/Assets/Resources");
	}

	static readonly List<(FieldInfo field, object value)> firstValues = new List<(FieldInfo, object)>();

	// Takes the first value of every static of the engine stand-in, the SDK stand-in, the game and the example,
	// before any test runs.
	[ModuleInitializer]
	internal static void TakeFirstValues()
	{
		// This runs once, as a module initializer, before any test. Generic definitions and
		// compiler-named types ("<...>") are skipped.
		foreach (Assembly assembly in new[] { typeof(Engine).Assembly, typeof(FB).Assembly, typeof(MainMenu).Assembly, typeof(GameHost).Assembly })
			foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.StartsWith("<")))
			{
				// The class constructor runs first, so the values taken are those set by static
				// initializers.
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				// Const and readonly fields are not taken, so they are never reset.
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						firstValues.Add((f, Copy(f.GetValue(null))));
			}
	}

	// Arrays and (empty) collections are copied, so that the first values stay as they were.
	static object Copy(object value)
	{
		// Nested arrays are copied too, so a jagged int[][] comes back whole. Other elements stay
		// shared.
		if (value is Array array)
		{
			Array copy = (Array)array.Clone();
			for (int i = 0; i < copy.Length; i++)
				copy.SetValue(Copy(copy.GetValue(i)), i);
			return copy;
		}
		// An empty collection is replaced by a new one of its type, which needs a parameterless
		// constructor. A non-empty one stays the same object across runs.
		return value is ICollection collection && collection.Count == 0 ? Activator.CreateInstance(value.GetType()) : value;
	}

	static void ResetStatics()
	{
		// Each reset hands out a fresh copy, so a run never changes the stored first value.
		foreach ((FieldInfo field, object value) in firstValues)
			field.SetValue(null, Copy(value));
	}

	// A new run of the game, with the saved preferences of the given file (a new one when null), in the given folder.
	public static void Start(string prefs = null, bool releaseBuild = true, string folder = null)
	{
		// Statics are reset before the game starts, so no run sees what an earlier test left.
		ResetStatics();
		// A new file when null, so no saved preferences carry over.
		Environment.SetEnvironmentVariable("KART_PLAYERPREFS", prefs ?? Path.GetTempFileName());
		// The game runs in this folder. EditorRace points it at a scratch copy, so saving leaves
		// src alone.
		Directory.SetCurrentDirectory(folder ?? Src);
		GameHost.Start(releaseBuild);
	}

	// Runs the commands; gives the screen after the last.
	public static string Run(params string[] commands)
	{
		// Run gives "" when there are no commands.
		string screen = "";
		foreach (string command in commands)
			screen = GameHost.Run(command);
		// Errors are checked once after all the commands, so an error from any of them fails the
		// test.
		Assert.Empty(Engine.errors);
		return screen;
	}

	// Start, then past the loading screen and both logos to the main menu.
	public static string ToMenu(string prefs = null, bool releaseBuild = true, string folder = null)
	{
		Start(prefs, releaseBuild, folder);
		// 70 frames end the loading screen, there is one click for each logo, then 5 frames more.
		return Run("wait 70", "click", "click", "wait 5");
	}
}
