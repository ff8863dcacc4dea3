// Part of the stand-in for the Unity engine: renderers, sprites, textures, materials, shaders, fonts (state only; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Shared;
		bool m_OwnMaterial;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		public Bounds bounds
		{
			get
			{
				Vector3 size = LocalSize();
				Vector3 scale = Vector3.one;
				for (Transform t = transform; t != null; t = t.parent)
					scale = Vector3.Scale(scale, t.localScale);
				size = Vector3.Scale(size, scale);
				size = new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z));
				return new Bounds(transform.position, size);
			}
		}

		internal virtual Vector3 LocalSize() => Vector3.zero;

		public Material sharedMaterial
		{
			get
			{
				if (m_Shared == null) m_Shared = new Material(Shader.Find("Sprites/Default"));
				return m_Shared;
			}
			set { m_Shared = value; m_OwnMaterial = false; }
		}

		// as Unity: the first read makes this renderer its own copy of the shared material
		public Material material
		{
			get
			{
				if (!m_OwnMaterial)
				{
					m_Shared = new Material(sharedMaterial);
					m_OwnMaterial = true;
				}
				return m_Shared;
			}
			set { m_Shared = value; m_OwnMaterial = true; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override Vector3 LocalSize() => sprite == null ? Vector3.zero : sprite.bounds.size;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Sprite : Object
	{
		// a placeholder sprite is 100 x 100 pixels at 100 pixels per unit
		internal float pixels_per_unit = 100f;
		internal float width_pixels = 100f;
		internal float height_pixels = 100f;

		public Bounds bounds =>
			new Bounds(Vector3.zero, new Vector3(width_pixels / pixels_per_unit, height_pixels / pixels_per_unit, 0f));
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }

		public Texture mainTexture
		{
			get => GetTexture("_MainTex");
			set => SetTexture("_MainTex", value);
		}

		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

		public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
