// Stand-in for Unity's engine: objects, components and the scene hierarchy
// (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, Resources, TextAsset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		// Unity destroys at the end of the frame; null is ignored.
		public static void Destroy(Object obj)
		{
			if (obj != null)
				Engine.destroyQueue.Add(obj);
		}

		public static Object Instantiate(Object original) => Engine.Clone(original);

		public static Object[] FindObjectsOfType(Type type)
		{
			IEnumerable<Object> found = type == typeof(GameObject)
				? Engine.objects
				: Engine.objects.SelectMany(o => o.components).Where(type.IsInstanceOfType);
			List<Object> list = found.ToList();
			Array result = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++)
				result.SetValue(list[i], i);
			return (Object[])result;
		}

		/// <summary>
		/// Gives the bare name, where Unity adds the object's type in brackets after it.
		/// </summary>
		public override string ToString() => name;
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			AddComponent<Transform>();
		}

		public Transform transform => (Transform)components[0];
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Camera camera => GetComponent<Camera>();

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T found)
					return found;
			return null;
		}

		public T GetComponentInChildren<T>() where T : class
		{
			T found = GetComponent<T>();
			// Searches inactive children as well, while Unity by default looks only at active
			// objects.
			for (int i = 0; found == null && i < transform.childCount; i++)
				found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
			return found;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Engine.Attach(this, component);
			return component;
		}

		/// <summary>
		/// Matches every object by exact name, inactive ones too, while Unity skips inactive
		/// objects and reads a slash in the name as a path.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

		/// <summary>
		/// A tag that was never defined gives an empty array here, where Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag).ToArray();
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }

		public T GetComponent<T>() where T : class => owner.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : class => owner.GetComponentInChildren<T>();

		public Renderer renderer => owner.renderer;
		public Collider collider => owner.collider;
		public Camera camera => owner.camera;
		public GUITexture guiTexture => owner.GetComponent<GUITexture>();
		public Animation animation => owner.GetComponent<Animation>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;

		public static void print(object message) => Debug.Log(message);

		// Runs the routine up to its first yield now, then a step each frame;
		// a yielded WWW holds it until the download is done.
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
				Engine.coroutines.Add((this, routine));
		}
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		[NonSerialized] Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		// Moves along the transform's own axes.
		public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

		// Rotates around the transform's own axes.
		public void Rotate(Vector3 eulers) => rotation = rotation * Quaternion.Euler(eulers);
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		// Assets the host registered by name (prefabs), else a text file Assets/Resources/NAME.txt under the working folder.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (Engine.resources.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset))
				return asset;
			string file = Path.Combine("Assets", "Resources", path + ".txt");
			if (systemTypeInstance == typeof(TextAsset) && File.Exists(file))
				return new TextAsset { name = path, text = File.ReadAllText(file) };
			return null;
		}

		/// <summary>
		/// Does nothing, while Unity unloads assets that are no longer referenced.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
