// Part of the Unity engine stand-in: cameras, textures (real RGBA32 pixel buffers, row 0 = bottom row),
// Graphics.Blit, materials, renderers, line renderers, sprites and displays.
using System;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { RGBA32 = 4 }
	public enum RenderTextureFormat { ARGB32 = 0 }

	/// <summary>A camera looks along transform.forward; its viewport is the target texture, else the screen.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic;
		/// <summary>Half the view's height in world units.</summary>
		public float orthographicSize = 5f;
		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView = 60f;
		public RenderTexture targetTexture;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public int targetDisplay;

		/// <summary>The enabled camera on the first active object named "Main Camera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in World.ActiveObjects())
				{
					if (go.name != "Main Camera") continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		float ViewWidth => targetTexture != null ? targetTexture.width : Screen.width;
		float ViewHeight => targetTexture != null ? targetTexture.height : Screen.height;
		float TanHalfFov => (float)Math.Tan(fieldOfView * Math.PI / 360.0);

		/// <summary>Camera-space point (x right, y up, z forward) to world space; the camera's scale plays no part.</summary>
		Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;
		Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);

		/// <summary>Screen point to -1..1 across the viewport.</summary>
		Vector2 ToNdc(Vector3 screen) => new Vector2(screen.x / ViewWidth * 2f - 1f, screen.y / ViewHeight * 2f - 1f);

		/// <summary>Half the view's size at the given depth.</summary>
		Vector2 HalfExtent(float depth)
		{
			float halfH = orthographic ? orthographicSize : TanHalfFov * depth;
			return new Vector2(halfH * ViewWidth / ViewHeight, halfH);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector2 ndc = ToNdc(position);
			if (orthographic)
			{
				Vector2 half = HalfExtent(0f);
				return new Ray(ToWorld(new Vector3(ndc.x * half.x, ndc.y * half.y, 0f)), transform.forward);
			}
			Vector2 slope = HalfExtent(1f);
			return new Ray(transform.position, transform.rotation * new Vector3(ndc.x * slope.x, ndc.y * slope.y, 1f));
		}

		/// <summary>position.z is the depth in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 ndc = ToNdc(position);
			Vector2 half = HalfExtent(position.z);
			return ToWorld(new Vector3(ndc.x * half.x, ndc.y * half.y, position.z));
		}

		/// <summary>The screen point in pixels, with z the depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = ToLocal(position);
			Vector2 half = HalfExtent(local.z);
			float nx = half.x == 0 ? 0 : local.x / half.x;
			float ny = half.y == 0 ? 0 : local.y / half.y;
			return new Vector3((nx + 1f) / 2f * ViewWidth, (ny + 1f) / 2f * ViewHeight, local.z);
		}
	}

	/// <summary>Every texture of the stand-in holds its pixels as RGBA32 bytes, row 0 the bottom row.</summary>
	public class Texture : Object
	{
		internal byte[] m_data;

		public int width { get; private set; }
		public int height { get; private set; }
		public FilterMode filterMode = FilterMode.Bilinear;

		internal Texture(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_data = new byte[width * height * 4];
		}

		/// <summary>A copy of the pixel bytes.</summary>
		public byte[] GetRawTextureData() => (byte[])m_data.Clone();

		public void LoadRawTextureData(byte[] data)
		{
			if (data == null || data.Length < m_data.Length)
				throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			Buffer.BlockCopy(data, 0, m_data, 0, m_data.Length);
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : base(width, height) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { }

		/// <summary>The engine uploads to the graphics card here; the stand-in's pixels are already in place.</summary>
		public void Apply() { }
	}

	/// <summary>RenderTexture with the same pixel buffer and raw-data methods as Texture2D (a stand-in extra).</summary>
	public class RenderTexture : Texture
	{
		public bool enableRandomWrite;

		public RenderTexture(int width, int height, int depth) : base(width, height) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height) { }

		public bool Create() => true;
	}

	public static class Graphics
	{
		/// <summary>Copies source into dest, scaled to dest's size by nearest neighbour.</summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (source == null || dest == null) return;
			int sw = source.width, sh = source.height, dw = dest.width, dh = dest.height;
			for (int y = 0; y < dh; y++)
			{
				int sy = Math.Min(sh - 1, (int)((y + 0.5) * sh / dh));
				for (int x = 0; x < dw; x++)
				{
					int sx = Math.Min(sw - 1, (int)((x + 0.5) * sw / dw));
					Buffer.BlockCopy(source.m_data, (sy * sw + sx) * 4, dest.m_data, (y * dw + x) * 4, 4);
				}
			}
		}
	}

	public class Shader : Object
	{
		/// <summary>Never null: any name gives a shader of that name.</summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
		}
	}

	public class Renderer : Component
	{
		Material m_material;

		/// <summary>The renderer's material; a default one is made the first time if none was set.</summary>
		public Material material
		{
			get { return m_material ?? (m_material = new Material(Shader.Find("Standard"))); }
			set { m_material = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];

		public int positionCount
		{
			get { return m_positions.Length; }
			set { Array.Resize(ref m_positions, Math.Max(0, value)); }
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_positions[index] = position;
		}

		public Vector3 GetPosition(int index) => index >= 0 && index < m_positions.Length ? m_positions[index] : Vector3.zero;

		protected internal override void OnCloned() { m_positions = (Vector3[])m_positions.Clone(); }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
	}

	/// <summary>The connected displays: Host.DisplayCount of them; the first is always active.</summary>
	public class Display
	{
		static Display[] s_displays = new Display[0];

		public bool active { get; private set; }

		public static Display[] displays
		{
			get
			{
				int count = Math.Max(1, Host.DisplayCount);
				if (s_displays.Length != count)
				{
					var list = new Display[count];
					for (int i = 0; i < count; i++) list[i] = i < s_displays.Length ? s_displays[i] : new Display { active = i == 0 };
					s_displays = list;
				}
				return s_displays;
			}
		}

		public void Activate() { active = true; }

		/// <summary>Back to only the first display active (for Host.Reset).</summary>
		internal static void Reset() { s_displays = new Display[0]; }
	}
}
