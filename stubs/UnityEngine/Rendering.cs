// Stand-in for the Unity engine (UnityEngine): rendering data and cameras. Nothing is drawn; renderers, materials,
// sprites, text and lines keep what is set on them, Texture2D keeps real pixels (8 bits a channel, rows from the
// bottom-left, as Unity), and Camera projects with Unity's perspective/orthographic math on a 1920x1080 screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4, DXT5 = 12 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TransparencySortMode { Default = 0, Orthographic = 2 }

	public class Texture : Object
	{
		internal int texWidth, texHeight;
		public TextureWrapMode wrapMode;

		public int width { get { return texWidth; } }
		public int height { get { return texHeight; } }
	}

	// Pixels are kept as Color32 (index = x + y * width, y = 0 the bottom row); colors read back as byte / 255.
	public class Texture2D : Texture
	{
		Color32[] pixels;
		TextureFormat textureFormat;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			if (width < 0 || height < 0) throw new ArgumentException("Texture has out of range width / height");
			texWidth = width; texHeight = height; textureFormat = format;
			pixels = new Color32[width * height];
			Color32 blank = new Color32(205, 205, 205, 205); // what a new Unity texture holds before SetPixels
			for (int i = 0; i < pixels.Length; i++) pixels[i] = blank;
		}

		public TextureFormat format { get { return textureFormat; } }

		int Wrap(int v, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp) return v < 0 ? 0 : v >= size ? size - 1 : v;
			v %= size;
			return v < 0 ? v + size : v;
		}
		bool InBounds(int x, int y, int w, int h)
		{
			if (x >= 0 && y >= 0 && w >= 0 && h >= 0 && x + w <= texWidth && y + h <= texHeight) return true;
			Debug.LogError("Texture rectangle is out of bounds (" + x + ", " + y + ", " + w + ", " + h + " in a " + texWidth + "x" + texHeight + " texture)");
			return false;
		}

		public Color GetPixel(int x, int y)
		{
			if (pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
			return pixels[Wrap(x, texWidth) + Wrap(y, texHeight) * texWidth];
		}
		public Color[] GetPixels() { return GetPixels(0, 0, texWidth, texHeight); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[Math.Max(0, blockWidth) * Math.Max(0, blockHeight)];
			if (!InBounds(x, y, blockWidth, blockHeight)) return result;
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) result[i + j * blockWidth] = pixels[x + i + (y + j) * texWidth];
			return result;
		}
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= texWidth || y >= texHeight) return; // Unity ignores pixels outside the texture
			pixels[x + y * texWidth] = color;
		}
		public void SetPixels(Color[] colors) { SetPixels(0, 0, texWidth, texHeight, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors == null) throw new ArgumentNullException("colors");
			if (!InBounds(x, y, blockWidth, blockHeight)) return;
			if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) pixels[x + i + (y + j) * texWidth] = colors[i + j * blockWidth];
		}
		public void SetPixels32(Color32[] colors)
		{
			if (colors == null) throw new ArgumentNullException("colors");
			if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}
		public void Apply() { Apply(true, false); }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
	}

	public class Sprite : Object
	{
		Texture2D spriteTexture;
		Rect spriteRect;
		Vector2 pivotPixels; // from the rect's bottom-left
		float ppu;

		// pivot is normalized (0..1 of the rect), as in Unity's Sprite.Create.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (rect.x < 0 || rect.y < 0 || rect.width <= 0 || rect.height <= 0 || rect.xMax > texture.width || rect.yMax > texture.height || pixelsPerUnit <= 0)
			{
				Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
				return null;
			}
			return new Sprite { spriteTexture = texture, spriteRect = rect, pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height), ppu = pixelsPerUnit };
		}

		public Texture2D texture { get { return spriteTexture; } }
		public Rect rect { get { return spriteRect; } }
		public Rect textureRect { get { return spriteRect; } }
		// Local bounds in units around the pivot; Unity gives sprites a depth of 0.2.
		public Bounds bounds
		{
			get
			{
				Vector3 center = new Vector3((spriteRect.width * 0.5f - pivotPixels.x) / ppu, (spriteRect.height * 0.5f - pivotPixels.y) / ppu, 0f);
				return new Bounds(center, new Vector3(spriteRect.width / ppu, spriteRect.height / ppu, 0.2f));
			}
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Shader materialShader;

		public Material(Shader shader) { materialShader = shader; }
		public Material(Material source)
		{
			materialShader = source.materialShader; name = source.name;
			color = source.color; mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
		}

		public Color color { get; set; } = Color.white;
		public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
	}

	// A renderer starts with the one shared default material. Reading .material/.materials first swaps in copies
	// of the shared materials that belong to this renderer (as Unity instances them); assigning a material makes
	// it the shared one again.
	public class Renderer : Component
	{
		static Material defaultMaterial;
		[SerializeField] bool rendererEnabled = true;
		[SerializeField] Material[] sharedMats;
		[NonSerialized] bool ownMaterials;
		public string sortingLayerName = "Default";
		public int sortingOrder;

		public bool enabled { get { return rendererEnabled; } set { rendererEnabled = value; } }

		Material[] Shared
		{
			get
			{
				if (sharedMats == null)
				{
					if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
					sharedMats = new[] { defaultMaterial };
				}
				return sharedMats;
			}
		}
		public Material sharedMaterial
		{
			get { return Shared.Length > 0 ? Shared[0] : null; }
			set { sharedMats = new[] { value }; ownMaterials = false; }
		}
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMats = new[] { value }; ownMaterials = false; }
		}
		public Material[] materials
		{
			get
			{
				if (!ownMaterials)
				{
					sharedMats = Shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
					ownMaterials = true;
				}
				return (Material[])sharedMats.Clone();
			}
		}

		// World bounds: a unit mesh around the transform, scaled by it; SpriteRenderer uses its sprite.
		public virtual Bounds bounds { get { return WorldBounds(new Bounds(Vector3.zero, Vector3.one)); } }

		internal Bounds WorldBounds(Bounds local)
		{
			Vector3 lo = local.min, hi = local.max;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			return b;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds { get { return sprite == null ? new Bounds(transform.position, Vector3.zero) : WorldBounds(sprite.bounds); } }
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] positions = { Vector3.zero, Vector3.forward };
		public Color startColor = Color.white, endColor = Color.white;

		public int positionCount { get { return positions.Length; } }
		public void SetVertexCount(int count) { Vector3[] p = new Vector3[Math.Max(0, count)]; Array.Copy(positions, p, Math.Min(positions.Length, p.Length)); positions = p; }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			positions[index] = position;
		}
		public Vector3 GetPosition(int index) { return index >= 0 && index < positions.Length ? positions[index] : Vector3.zero; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth = 1f;
	}

	// A Component in Unity too (drawn by the object's MeshRenderer).
	public class TextMesh : Component
	{
		public string text = "Hello World";
		public Color color = Color.white;
	}

	// Viewport coordinates run 0..1 over the camera's rect; screen coordinates are pixels of the 1920x1080 screen.
	// z of a projected point is its distance from the camera along its forward axis (camera scale is ignored).
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public bool orthographic;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public TransparencySortMode transparencySortMode;

		// The first enabled camera tagged MainCamera on an active object.
		public static Camera main { get { return Engine.SceneObjects().OfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

		public Rect pixelRect
		{
			get { return Rect.MinMaxRect(Mathf.Clamp01(rect.xMin) * Screen.width, Mathf.Clamp01(rect.yMin) * Screen.height, Mathf.Clamp01(rect.xMax) * Screen.width, Mathf.Clamp01(rect.yMax) * Screen.height); }
		}
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		// OpenGL-style, as Unity's projectionMatrix.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float d = farClipPlane - nearClipPlane;
				return new Matrix4x4 { m00 = 1f / (orthographicSize * aspect), m11 = 1f / orthographicSize, m22 = -2f / d, m23 = -(farClipPlane + nearClipPlane) / d, m33 = 1f };
			}
		}

		// Half extents of the view at distance 1 (perspective) or at any distance (orthographic).
		Vector2 HalfView()
		{
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
			return new Vector2(h * aspect, h);
		}
		// World point -> (-1..1, -1..1, depth); false (as Unity, which then gives zero) when a perspective camera
		// can't project it (the point lies in the camera's plane).
		bool Project(Vector3 p, out Vector3 ndc)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 half = HalfView();
			float w = orthographic ? 1f : local.z;
			ndc = Vector3.zero;
			if (Math.Abs(w) < 1e-7f) return false;
			ndc = new Vector3(local.x / (half.x * w), local.y / (half.y * w), local.z);
			return true;
		}
		Vector3 Unproject(float nx, float ny, float depth)
		{
			Vector2 half = HalfView();
			float k = orthographic ? 1f : depth;
			return transform.position + transform.rotation * new Vector3(nx * half.x * k, ny * half.y * k, depth);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			return Project(position, out Vector3 n) ? new Vector3((n.x + 1f) * 0.5f, (n.y + 1f) * 0.5f, n.z) : Vector3.zero;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return Project(position, out Vector3 n) ? new Vector3(r.x + (n.x + 1f) * 0.5f * r.width, r.y + (n.y + 1f) * 0.5f * r.height, n.z) : Vector3.zero;
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) { return Unproject(position.x * 2f - 1f, position.y * 2f - 1f, position.z); }

		// The ray starts on the near plane; a perspective ray points away from the camera's position.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = Unproject(position.x * 2f - 1f, position.y * 2f - 1f, nearClipPlane);
			return new Ray(origin, orthographic ? transform.forward : (origin - transform.position).normalized);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect r = pixelRect;
			return ViewportPointToRay(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, 0f));
		}
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		public static void Box(Rect position, string text, GUIStyle style) { }
	}

	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	// What Resources.UnloadUnusedAssets gives back (already done).
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}

	public static class Resources
	{
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
