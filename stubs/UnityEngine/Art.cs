// Stand-in for Unity's art, rendering, audio and animation components (no GPU or sound here): blank assets with sizes, renderers that hold their settings, audio that "plays" for the clip's length, animators that keep their parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum SpriteMeshType { FullRect, Tight }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
	}
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public TextureFormat format { get; }
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = Math.Max(1, width); this.height = Math.Max(1, height); this.format = format; m_pixels = new Color[this.width * this.height]; }
		/// <summary>
		/// Apply does nothing in this stub; in Unity it uploads the texture's pixel changes to the
		/// GPU.
		/// </summary>
		public void Apply() { }
		/// <summary>
		/// This always gives four bytes per pixel in R, G, B, A order, whatever the format; Unity
		/// returns the bytes in the texture's own format, so an RGB24 texture gives three per pixel
		/// there.
		/// </summary>
		public byte[] GetRawTextureData() { var b = new byte[m_pixels.Length * 4]; for (int i = 0; i < m_pixels.Length; i++) { Color32 c = m_pixels[i]; b[i * 4] = c.r; b[i * 4 + 1] = c.g; b[i * 4 + 2] = c.b; b[i * 4 + 3] = c.a; } return b; }
		/// <summary>
		/// Data too short for every pixel loads only as far as it reaches; Unity raises an error
		/// when the data is smaller than the texture needs.
		/// </summary>
		public void LoadRawTextureData(byte[] data) { if (data == null) return; for (int i = 0; i < m_pixels.Length && i * 4 + 3 < data.Length; i++) m_pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]); }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Sprite() { texture = new Texture2D(2, 2); rect = new Rect(0, 0, 2, 2); pivot = new Vector2(1, 1); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null) return null;
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture.name };
		}
	}

	public class Shader : Object
	{
	}

	public class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}
	public class MeshRenderer : Renderer { }

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		[NonSerialized] double m_startedAt = -1, m_pausedAt = -1;
		[NonSerialized] float m_oneShotUntil;
		public float time
		{
			get { if (m_startedAt < 0 || clip == null) return 0f; double t = (m_pausedAt >= 0 ? m_pausedAt : Time.s_unscaled) - m_startedAt; return loop && clip.length > 0 ? (float)(t % clip.length) : (float)Math.Min(t, clip.length); }
			set { m_startedAt = (m_pausedAt >= 0 ? m_pausedAt : Time.s_unscaled) - value; }
		}
		public bool isPlaying
		{
			get
			{
				if (m_pausedAt >= 0) return false;
				if (m_startedAt >= 0 && clip != null && (loop || Time.s_unscaled - m_startedAt < clip.length)) return true;
				return Time.s_unscaled < m_oneShotUntil;
			}
		}
		public void Play() { m_startedAt = Time.s_unscaled; m_pausedAt = -1; }
		public void Stop() { m_startedAt = -1; m_pausedAt = -1; m_oneShotUntil = 0; }
		public void Pause() { if (m_startedAt >= 0 && m_pausedAt < 0) m_pausedAt = Time.s_unscaled; }
		public void UnPause() { if (m_pausedAt >= 0) { m_startedAt += Time.s_unscaled - m_pausedAt; m_pausedAt = -1; } }
		void Awake() { if (playOnAwake && clip != null) Play(); }
	}

	public class RuntimeAnimatorController : Object { }
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public static int StringToHash(string name) { unchecked { int h = (int)2166136261; foreach (var c in name ?? "") h = (h ^ c) * 16777619; return h; } }
		public void SetTrigger(int id) => m_params[id] = true;
	}

	public class ParticleSystem : Component
	{
		public EmissionModule emission { get; } = new EmissionModule();
		public bool enableEmission { get { return emission.enabled; } set { emission.enabled = value; } }
		/// <summary>
		/// Clear, Emit and Simulate do nothing in this stub; in Unity they remove, spawn and
		/// advance particles.
		/// </summary>
		public void Clear() { }
		public void Emit(int count) { }
		public void Simulate(float t, bool withChildren, bool restart = true) { }

		public class EmissionModule
		{
			public bool enabled { get; set; } = true;
		}
	}
}
