// The example's commands: each drives frames and input of the engine stand-in, then gives what the
// screen shows. Used by the example program and by the tests.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class GameHost
{
	public static void Start(bool releaseBuild)
	{
		MainMenu.releaseBuild = releaseBuild;
		KartScene.Register();
		Engine.LoadScene("Loading");
	}

	/// <summary>
	/// An empty or blank line only prints the screen. Bad numbers, missing words, unknown key names
	/// and unknown objects come back as a "cannot do" line rather than an exception.
	/// </summary>
	public static string Run(string line)
	{
		string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (word.Length == 0 ? "screen" : word[0])
			{
				case "wait": Step(int.Parse(word[1])); break;
				case "press": Hold(word[1], 1); break;
				case "hold": Hold(word[1], int.Parse(word[2])); break;
				case "click":
					// A named object replaces the mouse position as the click target; a click with
					// no name clears it.
					Engine.pointed = word.Length > 1 ? GameObject.Find(word[1]) ?? throw new ArgumentException("no object " + word[1]) : null;
					Click(0);
					break;
				case "rclick": Click(1); break;
				case "mouse":
					Engine.pointed = null;
					Engine.mousePosition = new Vector3(float.Parse(word[1]), float.Parse(word[2]), 0);
					break;
				case "wheel":
					Engine.scrollWheel = float.Parse(word[1]);
					// Modifier keys are held only for the scroll frame. The second frame runs with
					// both released, so the next command starts with nothing held.
					Engine.keys.UnionWith(Keys(word.Length > 2 ? word[2] : ""));
					Step(1);
					Engine.scrollWheel = 0;
					Engine.keys.Clear();
					Step(1);
					break;
				case "touch": Touch(float.Parse(word[1]), float.Parse(word[2]), int.Parse(word[3])); break;
				case "screen": break;
				default: return "unknown command: " + line + "\n";
			}
		}
		catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			return "cannot do \"" + line + "\": " + e.Message + "\n";
		}
		return Screen();
	}

	static void Step(int frames)
	{
		// Stops early once the program has quit, so a long wait after quitting runs no further
		// frames.
		for (int i = 0; i < frames && !Engine.quit; i++)
			Engine.Frame();
	}

	// Keys as Unity's KeyCode names, several held together with '+': LeftShift+C.
	static KeyCode[] Keys(string keys) => keys.Split('+', StringSplitOptions.RemoveEmptyEntries).Select(k => Enum.Parse<KeyCode>(k, true)).ToArray();

	static void Hold(string keys, int frames)
	{
		Engine.keys.UnionWith(Keys(keys));
		Step(frames);
		Engine.keys.Clear();
		// One extra frame with nothing held, so the release is seen before the next command.
		Step(1);
	}

	static void Click(int button)
	{
		Engine.mouseButtons[button] = true;
		Step(1);
		Engine.mouseButtons[button] = false;
		Step(1);
	}

	// One finger on (x, y) for the given frames, lifted after the last.
	static void Touch(float x, float y, int frames)
	{
		// Runs frames + 1 frames: Began on the first, Stationary in between, Ended on the last.
		// "touch 10 20 3" sends Began, Stationary, Stationary, Ended. With 0 frames only Began is
		// sent.
		for (int i = 0; i <= frames; i++)
		{
			Engine.touches.Clear();
			Engine.touches.Add(new UnityEngine.Touch { position = new Vector2(x, y), phase = i == 0 ? TouchPhase.Began : i < frames ? TouchPhase.Stationary : TouchPhase.Ended });
			Step(1);
		}
		Engine.touches.Clear();
	}

	// The scene, frame and what the camera looks at, the player's kart while a race is on, then every
	// enabled TextMesh and GUIText with text and every shown touch button, then the GUI.Label texts of the last frame.
	public static string Screen()
	{
		// The camera state is shown only when the main camera carries a MainCamera.
		string view = Camera.main?.GetComponent<MainCamera>() != null ? ", camera " + MainCamera.camState : "";
		var screen = new StringBuilder("[" + Engine.sceneName + ", frame " + Engine.frameCount + view + "]\n");
		// The kart line appears only while Race.inMenu is false.
		Car kart = Race.inMenu ? null : GameObject.Find("Kart")?.GetComponent<Car>();
		if (kart != null)
			screen.Append("Kart: x " + kart.carX + ", z " + kart.carZ + ", angle " + kart.getAngle() + ", speed " + kart.getSpeed() + "\n");
		foreach (GameObject go in Engine.sceneObjects)
		{
			GUITexture button = go.GetComponent<GUITexture>();
			if (button != null && button.enabled && go.GetComponent<HS_PressedButton>() != null)
			{
				Rect inset = button.pixelInset;
				screen.Append(go.name + ": button x " + inset.x + ", y " + inset.y + ", width " + inset.width + ", height " + inset.height + "\n");
			}
			TextMesh mesh = go.GetComponent<TextMesh>();
			GUIText gui = go.GetComponent<GUIText>();
			// A TextMesh is used when its renderer is absent or enabled; otherwise an enabled
			// GUIText on the same object is used. Empty rows are dropped.
			string text = mesh != null && (go.renderer == null || go.renderer.enabled) ? mesh.text : gui != null && gui.enabled ? gui.text : "";
			foreach (string row in text.Split('\n', StringSplitOptions.RemoveEmptyEntries))
				screen.Append(go.name).Append(": ").Append(row).Append('\n');
		}
		foreach (string label in Engine.labels)
			screen.Append(label).Append('\n');
		return screen.ToString();
	}
}
