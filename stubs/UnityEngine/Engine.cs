// Stand-in for Unity's engine: the host's side, which Unity itself does and the scripts never call.
// Scenes built by the host's code, prefabs and resources, the frame loop (Start, mouse messages,
// Update, coroutines, OnGUI, deferred destroys, level loads), the input of the frame, and what
// the frame drew with GUI.Label.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Camera> cameras = new List<Camera>();
		internal static List<BoxCollider> boxColliders = new List<BoxCollider>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
		static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static GameObject lastPointed;
		static string pendingScene;
		internal static string guiCaller;

		public static string sceneName;
		public static bool quit;
		public static float time;
		public static int frameCount;

		// What a script threw during the last frames (Unity logs it and goes on).
		public static List<Exception> errors = new List<Exception>();
		// "object name: text" of each GUI.Label of the last frame.
		public static List<string> labels = new List<string>();

		// The input of the next frame, set by the host.
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
		public static bool[] mouseButtons = new bool[3];
		internal static bool[] lastMouseButtons = new bool[3];
		public static Vector3 mousePosition;
		public static float scrollWheel;
		public static List<Touch> touches = new List<Touch>();
		// The object under the pointer (Unity finds it by a ray from the camera).
		public static GameObject pointed;

		// The scene's objects, in the order they were made.
		public static IReadOnlyList<GameObject> sceneObjects => objects;

		public static void AddScene(string name, Action build) => scenes[name] = build;

		public static void AddResource(string name, Object asset) => resources[name] = asset;

		// Takes an object and its children out of the scene: a prefab, used through Instantiate.
		public static GameObject Asset(GameObject go)
		{
			go.isAsset = true;
			objects.Remove(go);
			foreach (Component c in go.components)
				Detach(c);
			foreach (Transform child in go.transform)
				Asset(child.gameObject);
			return go;
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToList())
				Remove(go);
			coroutines.Clear();
			sceneName = name;
			scenes[name]();
		}

		internal static void LoadLevel(string name) => pendingScene = name;

		public static void Frame()
		{
			foreach (MonoBehaviour b in behaviours.ToList())
				if (!b.started && b.enabled)
				{
					b.started = true;
					Send(b, "Start");
				}

			GameObject over = pointed != null && objects.Contains(pointed) && pointed.collider != null && pointed.collider.enabled ? pointed : null;
			if (lastPointed != null && lastPointed != over && objects.Contains(lastPointed))
				SendToObject(lastPointed, "OnMouseExit");
			if (over != null)
				SendToObject(over, "OnMouseOver");
			lastPointed = over;

			foreach (MonoBehaviour b in behaviours.ToList())
				if (b.started && b.enabled)
					Send(b, "Update");

			foreach (var co in coroutines.ToList())
			{
				if (co.routine.Current is WWW www && !www.isDone)
					continue;
				if (!behaviours.Contains(co.owner) || !Step(co.routine))
					coroutines.Remove(co);
			}

			labels.Clear();
			foreach (MonoBehaviour b in behaviours.ToList())
				if (b.started && b.enabled)
				{
					guiCaller = b.name;
					Send(b, "OnGUI");
				}

			foreach (Object obj in destroyQueue.ToList())
				if (obj is GameObject go)
					Remove(go);
				else if (obj is Component c && c.owner != null)
				{
					c.owner.components.Remove(c);
					Detach(c);
				}
			destroyQueue.Clear();

			foreach (Camera cam in cameras)
			{
				cam.velocity = (cam.transform.position - cam.lastPosition) / Time.deltaTime;
				cam.lastPosition = cam.transform.position;
			}
			WWW.WaitFrame();
			time += Time.deltaTime;
			frameCount++;
			lastKeys.Clear();
			lastKeys.UnionWith(keys);
			Array.Copy(mouseButtons, lastMouseButtons, 3);

			if (pendingScene != null)
			{
				string next = pendingScene;
				pendingScene = null;
				LoadScene(next);
			}
		}

		static bool Step(IEnumerator routine)
		{
			try { return routine.MoveNext(); }
			catch (Exception e) { Report(e); return false; }
		}

		static void SendToObject(GameObject go, string message)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
				Send(b, message);
		}

		static void Send(MonoBehaviour b, string message)
		{
			Type type = b.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method))
			{
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[(type, message)] = method;
			}
			try { method?.Invoke(b, null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		static void Report(Exception e)
		{
			errors.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.owner = go;
			go.components.Add(c);
			if (go.isAsset)
				return;
			if (c is MonoBehaviour b) behaviours.Add(b);
			if (c is Camera cam) { cameras.Add(cam); cam.lastPosition = go.transform.position; }
			if (c is BoxCollider box) { boxColliders.Add(box); box.FitToMesh(); Physics.CollidersChanged(); }
		}

		static void Detach(Component c)
		{
			if (c is MonoBehaviour b) behaviours.Remove(b);
			if (c is Camera cam) cameras.Remove(cam);
			if (c is BoxCollider box) { boxColliders.Remove(box); Physics.CollidersChanged(); }
		}

		static void Remove(GameObject go)
		{
			if (!objects.Remove(go))
				return;
			foreach (Component c in go.components)
				Detach(c);
			foreach (Transform child in go.transform)
				Remove(child.gameObject);
			go.transform.parent = null;
		}

		// Instantiate: a copy of the object and its children. Each new component gets its field
		// initialisers, then the serialized fields are copied (the public ones of the game's scripts,
		// all but [NonSerialized] ones of the engine's): plain values, structs, object references and
		// one-dimensional arrays of those; references into the copied hierarchy point at the copy.
		internal static Object Clone(Object original)
		{
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component from)
					CopyFields(from, (Component)pair.Value, map);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.parent = parent;
			foreach (Component c in source.components.Skip(1))
			{
				Component fresh = (Component)Activator.CreateInstance(c.GetType());
				map[c] = fresh;
				Attach(go, fresh);
			}
			foreach (Transform child in source.transform)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Type type = from.GetType();
			if (!serialized.TryGetValue(type, out FieldInfo[] fields))
			{
				var list = new List<FieldInfo>();
				for (Type t = type; t != typeof(Component); t = t.BaseType)
				{
					bool engine = t.Assembly == typeof(Engine).Assembly;
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (engine || f.IsPublic) && Copyable(f.FieldType)));
				}
				serialized[type] = fields = list.ToArray();
			}
			foreach (FieldInfo f in fields)
			{
				object value = f.GetValue(from);
				if (value is Array array)
				{
					Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
						copy.SetValue(Mapped(array.GetValue(i), map), i);
					value = copy;
				}
				f.SetValue(to, Mapped(value, map));
			}
		}

		static bool Copyable(Type t) =>
			t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsArray && t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Copyable(t.GetElementType()));

		static object Mapped(object value, Dictionary<Object, Object> map) =>
			value is Object o && map.TryGetValue(o, out Object copy) ? copy : value;
	}
}
