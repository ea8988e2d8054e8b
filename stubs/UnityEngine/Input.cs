// Stand-in for Unity's engine: input. The host sets the keys, mouse and touches of each frame
// (Engine.keys, Engine.mouseButtons, ...); the scripts read them here as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
		A = 97, C = 99, D = 100, E = 101, I = 105, S = 115, W = 119,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>();

		// Unity's key names: "s", "space", "left shift".
		static KeyCode Named(string name)
		{
			if (!names.TryGetValue(name, out KeyCode key))
				names[name] = key = Enum.Parse<KeyCode>(name.Replace(" ", ""), true);
			return key;
		}

		public static bool GetKey(KeyCode key) => Engine.keys.Contains(key);
		public static bool GetKey(string name) => GetKey(Named(name));
		public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key) && !Engine.lastKeys.Contains(key);
		public static bool GetKeyDown(string name) => GetKeyDown(Named(name));
		public static bool GetKeyUp(KeyCode key) => !Engine.keys.Contains(key) && Engine.lastKeys.Contains(key);

		public static bool GetMouseButton(int button) => Engine.mouseButtons[button];
		public static bool GetMouseButtonDown(int button) => Engine.mouseButtons[button] && !Engine.lastMouseButtons[button];
		public static Vector3 mousePosition => Engine.mousePosition;

		/// <summary>
		/// Every axis but the scroll wheel reads 0 in this stub, whereas Unity reads the axes set
		/// up in the project's input settings.
		/// </summary>
		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? Engine.scrollWheel : 0f;

		public static Touch[] touches => Engine.touches.ToArray();
		public static Touch GetTouch(int index) => Engine.touches[index];
	}
}
