// Stand-in for Unity's art, rendering, audio and animation components (no GPU or sound here): blank assets with sizes, renderers that hold their settings, audio that "plays" for the clip's length, animators that keep their parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum SpriteMeshType { FullRect, Tight }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
		public TextureWrapMode wrapMode { get; set; }
	}
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public TextureFormat format { get; }
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = Math.Max(1, width); this.height = Math.Max(1, height); this.format = format; m_pixels = new Color[this.width * this.height]; }
		public void Apply() { }
		public byte[] GetRawTextureData() { var b = new byte[m_pixels.Length * 4]; for (int i = 0; i < m_pixels.Length; i++) { Color32 c = m_pixels[i]; b[i * 4] = c.r; b[i * 4 + 1] = c.g; b[i * 4 + 2] = c.b; b[i * 4 + 3] = c.a; } return b; }
		public void LoadRawTextureData(byte[] data) { if (data == null) return; for (int i = 0; i < m_pixels.Length && i * 4 + 3 < data.Length; i++) m_pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]); }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		public Vector2[] vertices => new Vector2[0];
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
	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material() { shader = new Shader(); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		T Get<T>(string n, T d) => m_props.TryGetValue(n, out var v) && v is T t ? t : d;
		public void SetColor(string n, Color c) => m_props[n] = c;
		public Color GetColor(string n) => Get(n, Color.white);
	}
	public class Font : Object
	{
		public Font() { }
		public Material material { get; set; } = new Material();
		public int fontSize => 16;
		public bool dynamic => true;
	}
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Bounds bounds { get { if (vertices.Length == 0) return new Bounds(); var b = new Bounds(vertices[0], Vector3.zero); foreach (var v in vertices) b.Encapsulate(v); return b; } set { } }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		Material[] m_materials = { new Material() };
		public Material material { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; } }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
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
		public float maxDistance { get; set; } = 500f;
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
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}
	public class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public float speed { get; set; } = 1f;
		public float length => clip != null ? clip.length : 1f;
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
	}
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		[NonSerialized] string m_playing; [NonSerialized] double m_startedAt;
		public AnimationState this[string name] { get { if (!m_states.TryGetValue(name, out var s)) m_states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } }; return s; } }
		public bool isPlaying => m_playing != null && IsPlaying(m_playing);
		public bool IsPlaying(string name) { if (m_playing != name) return false; var s = this[name]; return s.wrapMode == WrapMode.Loop || wrapMode == WrapMode.Loop || Time.s_time - m_startedAt < s.length / Math.Max(0.0001f, Math.Abs(s.speed)); }
	}
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public static int StringToHash(string name) { unchecked { int h = (int)2166136261; foreach (var c in name ?? "") h = (h ^ c) * 16777619; return h; } }
		public void SetTrigger(int id) => m_params[id] = true;
	}

	public class ParticleSystem : Component
	{
		[NonSerialized] bool m_playing, m_paused; [NonSerialized] double m_startedAt;
		public bool isPaused => m_paused;
		public float time { get { return m_playing ? (float)(Time.s_time - m_startedAt) : 0f; } set { m_startedAt = Time.s_time - value; } }
		public MainModule main { get; } = new MainModule();
		public EmissionModule emission { get; } = new EmissionModule();
		public bool loop { get { return main.loop; } set { main.loop = value; } }
		public float duration => main.duration;
		public float startLifetime { get { return main.startLifetime.constant; } set { main.startLifetime = value; } }
		public bool enableEmission { get { return emission.enabled; } set { emission.enabled = value; } }
		public bool playOnAwake { get { return main.playOnAwake; } set { main.playOnAwake = value; } }
		public void Clear() { }
		public void Emit(int count) { }
		public void Simulate(float t, bool withChildren, bool restart = true) { }

		public struct MinMaxCurve
		{
			public float constant { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public float curveMultiplier { get; set; }
			public MinMaxCurve(float c) { constant = c; constantMin = c; constantMax = c; curveMultiplier = 1f; }
			public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
		}
		public class MainModule
		{
			public float duration { get; set; } = 5f;
			public bool loop { get; set; } = true;
			public bool playOnAwake { get; set; } = true;
			public MinMaxCurve startLifetime { get; set; } = 5f;
		}
		public class EmissionModule
		{
			public bool enabled { get; set; } = true;
		}
	}
}
