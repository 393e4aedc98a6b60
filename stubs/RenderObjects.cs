// Stand-in for the Unity engine (not the real thing): renderers, materials, shaders, textures and sprites (stored state only).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		[SerializeField] string m_SortingLayerName = "Default";
		[System.NonSerialized] bool m_OwnsMaterial; // not copied: a copy makes its own instance on first use of material

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_OwnsMaterial = false; } }
		// Like Unity: reading gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!m_OwnsMaterial)
				{
					m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
					m_OwnsMaterial = true;
				}
				return m_Material;
			}
			set { m_Material = value; m_OwnsMaterial = true; }
		}
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] List<Vector3> m_Positions = new List<Vector3>();
		[SerializeField] float m_StartWidth = 1f, m_EndWidth = 1f;
		public float startWidth { get { return m_StartWidth; } }
		public float endWidth { get { return m_EndWidth; } }
		/// <summary>
		/// SetPosition pads the list with zero points up to the index, so any index is accepted.
		/// Unity's LineRenderer instead needs positionCount set first and does not grow the line
		/// for an index past it.
		/// </summary>
		public void SetPosition(int index, Vector3 position)
		{
			while (m_Positions.Count <= index) m_Positions.Add(Vector3.zero);
			m_Positions[index] = position;
		}
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
	}

	public sealed class TrailRenderer : Renderer
	{
		[SerializeField] float m_WidthMultiplier = 1f;
		public float widthMultiplier { get { return m_WidthMultiplier; } set { m_WidthMultiplier = value; } }
		public void Clear() { } // no trail points are kept
	}

	public sealed class TextMesh : Component
	{
		[SerializeField] string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value; } }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		Shader() { }
		/// <summary>
		/// Find creates and caches a shader for any name and never gives null. Unity returns null
		/// when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}
		public Material(Material source)
		{
			if (source == null) return;
			shader = source.shader;
			name = source.name;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { Color v; return m_Colors.TryGetValue(name, out v) ? v : default(Color); }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { Texture v; return m_Textures.TryGetValue(name, out v) ? v : null; }
		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
		public Vector4 GetVector(string name) { Vector4 v; return m_Vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
	}

	public class Texture : Object
	{
		[SerializeField] int m_Width, m_Height;
		internal Texture(int width, int height) { m_Width = width; m_Height = height; }
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : base(width, height) { }
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is dropped here. Unity's RenderTexture keeps it in its depth
		/// property.
		/// </summary>
		public RenderTexture(int width, int height, int depth) : base(width, height) { }
	}

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Bounds m_Bounds;
		Sprite() { }

		// pivot is relative to the rectangle (0..1); bounds are in world units (pixels / pixelsPerUnit).
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
			Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
			return new Sprite { m_Texture = texture, m_Rect = rect, m_Bounds = new Bounds(center, size), name = texture != null ? texture.name : "" };
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public Bounds bounds { get { return m_Bounds; } }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat = null) { } // nothing is drawn
	}
}
