// Stand-in for Unity's engine: what the scripts draw with and pick with. Nothing is rendered;
// renderers, materials, cameras, colliders and GUI elements keep the state the scripts set and read
// (Renderer, MeshRenderer, LineRenderer, Material, Texture, Camera, Collider, BoxCollider, Physics,
// GUIText, GUITexture, TextMesh, GUI, Screen).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public int renderQueue;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material() { }
		public Material(Material source)
		{
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : default;
		public void SetColor(string propertyName, Color c) => colors[propertyName] = c;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		// The extent of the object's mesh, axis-aligned (Unity reads it from the mesh); set by the host.
		public Vector3 meshSize = Vector3.one;
		[NonSerialized] Material instance;

		// The first read gives the renderer its own copy, named "NAME (Instance)", as Unity does.
		public Material material
		{
			get
			{
				if (instance == null || sharedMaterial != instance)
				{
					Material source = sharedMaterial ?? new Material();
					instance = new Material(source) { name = source.name + " (Instance)" };
					sharedMaterial = instance;
				}
				return instance;
			}
			set { sharedMaterial = value; instance = null; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public enum TransparencySortMode { Default, Orthographic }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public TransparencySortMode transparencySortMode;
		[NonSerialized] internal Vector3 lastPosition;

		// The enabled camera tagged MainCamera.
		public static Camera main => Engine.cameras.Find(c => c.enabled && c.gameObject.tag == "MainCamera");

		// The world speed of the camera over the last frame.
		public Vector3 velocity { get; internal set; }

		// Orthographic projection: the screen's centre is the camera's position, its height 2 * orthographicSize.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float aspect = (float)Screen.width / Screen.height;
			var local = new Vector3((position.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
				(position.y / Screen.height - 0.5f) * 2 * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		// A box collider added to an object takes the size of its mesh.
		internal void FitToMesh()
		{
			if (renderer != null)
				size = renderer.meshSize;
		}

		// Distance along the ray to the box (axis-aligned, scaled by the object), or -1.
		internal float Intersect(Vector3 origin, Vector3 direction)
		{
			Vector3 centre = transform.position, scale = transform.localScale;
			float near = 0, far = float.MaxValue;
			return Slab(origin.x, direction.x, centre.x, size.x * scale.x / 2, ref near, ref far)
				&& Slab(origin.y, direction.y, centre.y, size.y * scale.y / 2, ref near, ref far)
				&& Slab(origin.z, direction.z, centre.z, size.z * scale.z / 2, ref near, ref far) ? near : -1;
		}

		static bool Slab(float origin, float direction, float centre, float half, ref float near, ref float far)
		{
			half = Math.Abs(half);
			if (Math.Abs(direction) < 1e-9f)
				return Math.Abs(origin - centre) <= half;
			float t1 = (centre - half - origin) / direction, t2 = (centre + half - origin) / direction;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
		public Transform transform => collider.transform;
	}

	public static class Physics
	{
		const float Cell = 64;
		// The box colliders by the cells of the ground plane they cover, made again each frame and when colliders come or go.
		static Dictionary<(int, int), List<BoxCollider>> cells;
		static int cellsFrame;

		internal static void CollidersChanged() => cells = null;

		static (int, int) CellOf(float x, float z) => ((int)Math.Floor(x / Cell), (int)Math.Floor(z / Cell));

		static IEnumerable<(int, int)> CellsBetween(float x1, float z1, float x2, float z2)
		{
			var (a, b) = CellOf(Math.Min(x1, x2), Math.Min(z1, z2));
			var (c, d) = CellOf(Math.Max(x1, x2), Math.Max(z1, z2));
			for (int i = a; i <= c; i++)
				for (int k = b; k <= d; k++)
					yield return (i, k);
		}

		static void FillCells()
		{
			cells = new Dictionary<(int, int), List<BoxCollider>>();
			cellsFrame = Engine.frameCount;
			foreach (BoxCollider box in Engine.boxColliders)
			{
				Vector3 p = box.transform.position, s = box.transform.localScale;
				float hx = Math.Abs(box.size.x * s.x / 2), hz = Math.Abs(box.size.z * s.z / 2);
				foreach (var cell in CellsBetween(p.x - hx, p.z - hz, p.x + hx, p.z + hz))
				{
					if (!cells.TryGetValue(cell, out var list))
						cells[cell] = list = new List<BoxCollider>();
					list.Add(box);
				}
			}
		}

		// The nearest enabled box collider on the mask's layers that the ray meets within maxDistance.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			if (cells == null || cellsFrame != Engine.frameCount)
				FillCells();
			hitInfo = default;
			direction = direction / direction.magnitude;
			Vector3 end = origin + direction * maxDistance;
			foreach (var cell in CellsBetween(origin.x, origin.z, end.x, end.z))
				if (cells.TryGetValue(cell, out var boxes))
					foreach (BoxCollider box in boxes)
					{
						if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
							continue;
						float t = box.Intersect(origin, direction);
						if (t >= 0 && t <= maxDistance && (hitInfo.collider == null || t < hitInfo.distance))
							hitInfo = new RaycastHit { collider = box, distance = t };
					}
			return hitInfo.collider != null;
		}
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Vector2 pixelOffset;
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;
		public Texture texture;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public static class GUI
	{
		public static void Label(Rect position, string text)
		{
			if (!string.IsNullOrEmpty(text))
				Engine.labels.Add(Engine.guiCaller + ": " + text);
		}
	}

	public static class Screen
	{
		public static int width => 1024;
		public static int height => 768;
	}
}
