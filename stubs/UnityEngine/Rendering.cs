// Stand-in for the engine's rendering objects: Renderer, Material, Texture, Texture2D, Sprite, SpriteRenderer,
// Mesh, MeshFilter, MeshRenderer and Light. Nothing is drawn; they hold the state the game sets and reads.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_material;

		public bool enabled = true;

		/// <summary>The renderer's own material: one it does not own yet (shared, or a clone's) is copied on first use.</summary>
		public Material material
		{
			get
			{
				if (m_material != null && m_material.m_owner != this)
				{
					m_material = new Material(m_material);
					m_material.m_owner = this;
				}
				return m_material;
			}
			set
			{
				m_material = value;
				if (value != null)
					value.m_owner = this;
			}
		}

		public Material sharedMaterial
		{
			get { return m_material; }
			set { m_material = value; }
		}

		/// <summary>World box of a unit cube under the transform (the mesh's bounds when there is a MeshFilter).</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				return Bounds.ToWorld(transform, mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
		// The renderer whose own instance this is (ownership lives here so a cloned renderer does not share it).
		internal Renderer m_owner;

		public Material() { name = "Material"; }

		/// <summary>A copy of another material's properties.</summary>
		public Material(Material source)
		{
			name = source.name;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color value) { m_colors[propertyName] = value; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetTexture(string propertyName, Texture value) { m_textures[propertyName] = value; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureScale(string propertyName, Vector2 value) { m_scales[propertyName] = value; }
		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		static Texture2D s_white;
		/// <summary>A small all-white texture.</summary>
		public static Texture2D whiteTexture { get { return s_white ?? (s_white = new Texture2D(4, 4) { name = "whiteTexture" }); } }
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite();
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		internal MeshFilter m_owner;

		public Mesh() { name = ""; }

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name + " Instance";
			m.vertices = (Vector3[])vertices.Clone();
			m.triangles = (int[])triangles.Clone();
			m.bounds = bounds;
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;

		/// <summary>The filter's own mesh: one it does not own yet is copied on first use, a new one made if there is none.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null || m_mesh.m_owner != this)
				{
					m_mesh = m_mesh != null ? m_mesh.Copy() : new Mesh();
					m_mesh.m_owner = this;
				}
				return m_mesh;
			}
			set
			{
				m_mesh = value;
				if (value != null)
					value.m_owner = this;
			}
		}

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set { m_mesh = value; }
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
	}
}
