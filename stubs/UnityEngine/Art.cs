// Stand-in for Unity's art, rendering, audio and animation components (no GPU or sound here): blank assets with sizes, renderers that hold their settings, audio that "plays" for the clip's length, animators that keep their parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum SpriteMeshType { FullRect, Tight }
	public enum SpriteDrawMode { Simple, Sliced, Tiled }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public Vector2 texelSize => new Vector2(1f / width, 1f / height);
	}
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public TextureFormat format { get; }
		public int mipmapCount => 1;
		public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };
		public static Texture2D blackTexture => new Texture2D(4, 4) { name = "black" };
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = Math.Max(1, width); this.height = Math.Max(1, height); this.format = format; m_pixels = new Color[this.width * this.height]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
		public Color GetPixel(int x, int y) => m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
		public Color[] GetPixels() => (Color[])m_pixels.Clone();
		public Color[] GetPixels(int x, int y, int w, int h) { var r = new Color[w * h]; for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j); return r; }
		public Color32[] GetPixels32() => m_pixels.Select(c => (Color32)c).ToArray();
		public void SetPixels(Color[] colors) { if (colors.Length == m_pixels.Length) m_pixels = (Color[])colors.Clone(); }
		public void SetPixels(int x, int y, int w, int h, Color[] colors) { for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]); }
		public void SetPixels32(Color32[] colors) { if (colors.Length == m_pixels.Length) m_pixels = colors.Select(c => (Color)c).ToArray(); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int w, int h) { width = Math.Max(1, w); height = Math.Max(1, h); m_pixels = new Color[width * height]; return true; }
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
		public bool LoadImage(byte[] data, bool markNonReadable) => LoadImage(data);
		public byte[] GetRawTextureData() { var b = new byte[m_pixels.Length * 4]; for (int i = 0; i < m_pixels.Length; i++) { Color32 c = m_pixels[i]; b[i * 4] = c.r; b[i * 4 + 1] = c.g; b[i * 4 + 2] = c.b; b[i * 4 + 3] = c.a; } return b; }
		public void LoadRawTextureData(byte[] data) { if (data == null) return; for (int i = 0; i < m_pixels.Length && i * 4 + 3 < data.Length; i++) m_pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]); }
		public byte[] EncodeToPNG() => new byte[0];
		public byte[] EncodeToJPG() => new byte[0];
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Compress(bool highQuality) { }
	}
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture active { get; set; }
		public bool Create() => true;
		public void Release() { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		public Vector2[] vertices => new Vector2[0];
		public ushort[] triangles => new ushort[0];
		public Vector2[] uv => new Vector2[0];
		public Sprite() { texture = new Texture2D(2, 2); rect = new Rect(0, 0, 2, 2); pivot = new Vector2(1, 1); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null) return null;
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture.name };
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name) => name.GetHashCode();
		public bool isSupported => true;
		public int renderQueue { get; set; } = 2000;
	}
	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material() { shader = new Shader(); }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source?.shader; if (source != null) { foreach (var kv in source.m_props) m_props[kv.Key] = kv.Value; name = source.name; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return m_props.TryGetValue("_MainTex_ST", out var v) ? (Vector2)v : Vector2.one; } set { m_props["_MainTex_ST"] = value; } }
		public int renderQueue { get; set; } = 2000;
		public string[] shaderKeywords { get; set; } = new string[0];
		T Get<T>(string n, T d) => m_props.TryGetValue(n, out var v) && v is T t ? t : d;
		public bool HasProperty(string n) => true;
		public bool HasProperty(int id) => true;
		public void SetColor(string n, Color c) => m_props[n] = c;
		public void SetColor(int id, Color c) => m_props[id.ToString()] = c;
		public Color GetColor(string n) => Get(n, Color.white);
		public Color GetColor(int id) => Get(id.ToString(), Color.white);
		public void SetFloat(string n, float f) => m_props[n] = f;
		public void SetFloat(int id, float f) => m_props[id.ToString()] = f;
		public float GetFloat(string n) => Get(n, 0f);
		public float GetFloat(int id) => Get(id.ToString(), 0f);
		public void SetInt(string n, int v) => m_props[n] = (float)v;
		public int GetInt(string n) => (int)Get(n, 0f);
		public void SetVector(string n, Vector4 v) => m_props[n] = v;
		public Vector4 GetVector(string n) => Get(n, Vector4.zero);
		public void SetTexture(string n, Texture t) => m_props[n] = t;
		public void SetTexture(int id, Texture t) => m_props[id.ToString()] = t;
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetTextureOffset(string n, Vector2 o) => m_props[n + "_offset"] = o;
		public Vector2 GetTextureOffset(string n) => Get(n + "_offset", Vector2.zero);
		public void SetTextureScale(string n, Vector2 s) => m_props[n + "_scale"] = s;
		public Vector2 GetTextureScale(string n) => Get(n + "_scale", Vector2.one);
		public void EnableKeyword(string k) { }
		public void DisableKeyword(string k) { }
		public bool IsKeywordEnabled(string k) => false;
		public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.m_props) m_props[kv.Key] = kv.Value; }
	}
	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; } = new Material();
		public int fontSize => 16;
		public bool dynamic => true;
		public static event Action<Font> textureRebuilt;
		public bool HasCharacter(char c) => true;
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal) { info = new CharacterInfo { index = ch, advance = Math.Max(1, size) / 2 }; return true; }
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname);
	}
	public struct CharacterInfo { public int index; public int advance; public int glyphWidth; public int glyphHeight; public int size; public FontStyle style; }
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public int vertexCount => vertices.Length;
		public Bounds bounds { get { if (vertices.Length == 0) return new Bounds(); var b = new Bounds(vertices[0], Vector3.zero); foreach (var v in vertices) b.Encapsulate(v); return b; } set { } }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
		public void MarkDynamic() { }
		public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
		public void SetTriangles(int[] t, int submesh) { triangles = t; }
		public void SetColors(List<Color> c) { colors = c.ToArray(); }
		public void SetUVs(int ch, List<Vector2> uvs) { if (ch == 0) uv = uvs.ToArray(); }
	}
	public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		Material[] m_materials = { new Material() };
		public Material material { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return m_materials; } set { m_materials = value ?? new Material[0]; } }
		public Material[] sharedMaterials { get { return m_materials; } set { m_materials = value ?? new Material[0]; } }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public bool receiveShadows { get; set; }
		public int lightmapIndex { get; set; } = -1;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
		public override Bounds bounds { get { if (sprite == null) return new Bounds(transform.position, Vector3.zero); var b = sprite.bounds; var s = transform.lossyScale; return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 1))); } }
	}
	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public int positionCount { get { return m_positions.Length; } set { Array.Resize(ref m_positions, Math.Max(0, value)); } }
		[Obsolete] public int numPositions { get { return positionCount; } set { positionCount = value; } }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < m_positions.Length) m_positions[index] = position; }
		public Vector3 GetPosition(int index) => m_positions[index];
		public void SetPositions(Vector3[] positions) { m_positions = (Vector3[])positions.Clone(); }
		public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_positions.Length); Array.Copy(m_positions, positions, n); return n; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}
	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool emitting { get; set; } = true;
		public bool autodestruct { get; set; }
		public void Clear() { }
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int samples => (int)(length * frequency);
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
		public bool loadInBackground => false;
		public bool LoadAudioData() => true;
		public bool UnloadAudioData() => true;
		public bool GetData(float[] data, int offsetSamples) => true;
		public bool SetData(float[] data, int offsetSamples) => true;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, channels = channels, frequency = frequency, length = lengthSamples / (float)Math.Max(1, frequency) };
	}
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool bypassEffects { get; set; }
		public float spatialBlend { get; set; }
		public float panStereo { get; set; }
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float dopplerLevel { get; set; } = 1f;
		public AudioRolloffMode rolloffMode { get; set; }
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
		public void Play(ulong delay) => Play();
		public void PlayDelayed(float delay) { m_startedAt = Time.s_unscaled + delay; m_pausedAt = -1; }
		public void PlayScheduled(double time) => Play();
		public void Stop() { m_startedAt = -1; m_pausedAt = -1; m_oneShotUntil = 0; }
		public void Pause() { if (m_startedAt >= 0 && m_pausedAt < 0) m_pausedAt = Time.s_unscaled; }
		public void UnPause() { if (m_pausedAt >= 0) { m_startedAt += Time.s_unscaled - m_pausedAt; m_pausedAt = -1; } }
		public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) m_oneShotUntil = Math.Max(m_oneShotUntil, (float)Time.s_unscaled + c.length); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
		void Awake() { if (playOnAwake && clip != null) Play(); }
	}
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips => new AnimationClip[0]; }
	public class AnimatorOverrideController : RuntimeAnimatorController { }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }
		public bool isLooping => wrapMode == WrapMode.Loop;
		public void SampleAnimation(GameObject go, float time) { }
		public void AddEvent(AnimationEvent evt) { }
	}
	public class AnimationEvent { public string functionName; public float time; public int intParameter; public float floatParameter; public string stringParameter; public Object objectReferenceParameter; }
	public class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public float time { get; set; }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
		public float speed { get; set; } = 1f;
		public float length => clip != null ? clip.length : 1f;
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
	}
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimatorCullingMode cullingType { get; set; }
		[NonSerialized] string m_playing; [NonSerialized] double m_startedAt;
		public AnimationState this[string name] { get { if (!m_states.TryGetValue(name, out var s)) m_states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } }; return s; } }
		public bool isPlaying => m_playing != null && IsPlaying(m_playing);
		public bool IsPlaying(string name) { if (m_playing != name) return false; var s = this[name]; return s.wrapMode == WrapMode.Loop || wrapMode == WrapMode.Loop || Time.s_time - m_startedAt < s.length / Math.Max(0.0001f, Math.Abs(s.speed)); }
		public bool Play() => Play(clip != null ? clip.name : m_states.Keys.FirstOrDefault() ?? "");
		public bool Play(string animation) { m_playing = animation; m_startedAt = Time.s_time; this[animation].enabled = true; return true; }
		public bool Play(PlayMode mode) => Play();
		public bool Play(string animation, PlayMode mode) => Play(animation);
		public void CrossFade(string animation) => Play(animation);
		public void CrossFade(string animation, float fadeLength) => Play(animation);
		public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation);
		public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
		public void Stop() { m_playing = null; }
		public void Stop(string name) { if (m_playing == name) m_playing = null; }
		public void Rewind() { m_startedAt = Time.s_time; }
		public void Rewind(string name) { if (m_playing == name) m_startedAt = Time.s_time; }
		public void Sample() { }
		public void AddClip(AnimationClip c, string newName) { this[newName].clip = c; }
		public void RemoveClip(string name) { m_states.Remove(name); }
		public AnimationClip GetClip(string name) => m_states.TryGetValue(name, out var s) ? s.clip : null;
		public int GetClipCount() => m_states.Count;
		public IEnumerator GetEnumerator() => m_states.Values.ToList().GetEnumerator();
	}
	public struct AnimatorStateInfo
	{
		internal int m_hash; internal float m_time; internal float m_length;
		public int fullPathHash => m_hash;
		public int shortNameHash => m_hash;
		[Obsolete] public int nameHash => m_hash;
		public float normalizedTime => m_length > 0 ? m_time / m_length : 0;
		public float length => m_length;
		public float speed => 1f;
		public bool loop => false;
		public int tagHash => 0;
		public bool IsName(string name) => Animator.StringToHash(name) == m_hash;
		public bool IsTag(string tag) => false;
	}
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		[NonSerialized] int m_state; [NonSerialized] double m_stateStart;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public bool isInitialized => true;
		public int layerCount => 1;
		public static int StringToHash(string name) { unchecked { int h = (int)2166136261; foreach (var c in name ?? "") h = (h ^ c) * 16777619; return h; } }
		T Get<T>(int id, T d) => m_params.TryGetValue(id, out var v) && v is T t ? t : d;
		public void SetTrigger(string name) => m_params[StringToHash(name)] = true;
		public void SetTrigger(int id) => m_params[id] = true;
		public void ResetTrigger(string name) => m_params[StringToHash(name)] = false;
		public void ResetTrigger(int id) => m_params[id] = false;
		public void SetBool(string name, bool v) => m_params[StringToHash(name)] = v;
		public void SetBool(int id, bool v) => m_params[id] = v;
		public bool GetBool(string name) => Get(StringToHash(name), false);
		public bool GetBool(int id) => Get(id, false);
		public void SetFloat(string name, float v) => m_params[StringToHash(name)] = v;
		public void SetFloat(int id, float v) => m_params[id] = v;
		public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
		public float GetFloat(string name) => Get(StringToHash(name), 0f);
		public float GetFloat(int id) => Get(id, 0f);
		public void SetInteger(string name, int v) => m_params[StringToHash(name)] = v;
		public void SetInteger(int id, int v) => m_params[id] = v;
		public int GetInteger(string name) => Get(StringToHash(name), 0);
		public int GetInteger(int id) => Get(id, 0);
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { m_state = stateNameHash; m_stateStart = Time.s_time; }
		public void CrossFade(string stateName, float t, int layer = -1, float normalizedTime = 0f) => Play(stateName, layer, normalizedTime);
		public void CrossFade(int hash, float t, int layer = -1, float normalizedTime = 0f) => Play(hash, layer, normalizedTime);
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { m_hash = m_state, m_time = (float)(Time.s_time - m_stateStart) * speed, m_length = 1f };
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => new AnimatorStateInfo();
		public bool IsInTransition(int layer) => false;
		public void Rebind() { m_params.Clear(); }
		public void Update(float deltaTime) { }
		public float GetLayerWeight(int layer) => 1f;
		public void SetLayerWeight(int layer, float w) { }
		public bool HasState(int layer, int hash) => true;
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
	public enum ParticleSystemSimulationSpace { Local, World, Custom }
	public class ParticleSystem : Component
	{
		[NonSerialized] bool m_playing, m_paused; [NonSerialized] double m_startedAt;
		public bool isPlaying => m_playing && !m_paused && (main.loop || Time.s_time - m_startedAt < main.duration + main.startLifetime.constant);
		public bool isPaused => m_paused;
		public bool isStopped => !m_playing;
		public bool isEmitting => isPlaying;
		public bool IsAlive() => isPlaying;
		public bool IsAlive(bool withChildren) => isPlaying;
		public int particleCount => isPlaying ? 1 : 0;
		public float time { get { return m_playing ? (float)(Time.s_time - m_startedAt) : 0f; } set { m_startedAt = Time.s_time - value; } }
		public MainModule main { get; } = new MainModule();
		public EmissionModule emission { get; } = new EmissionModule();
		public ShapeModule shape { get; } = new ShapeModule();
		public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();
		public bool loop { get { return main.loop; } set { main.loop = value; } }
		public float duration => main.duration;
		public float startLifetime { get { return main.startLifetime.constant; } set { main.startLifetime = value; } }
		public float startSpeed { get { return main.startSpeed.constant; } set { main.startSpeed = value; } }
		public float startSize { get { return main.startSize.constant; } set { main.startSize = value; } }
		public Color startColor { get { return main.startColor.color; } set { main.startColor = value; } }
		public float playbackSpeed { get { return main.simulationSpeed; } set { main.simulationSpeed = value; } }
		public float emissionRate { get { return emission.rateOverTime.constant; } set { emission.rateOverTime = value; } }
		public bool enableEmission { get { return emission.enabled; } set { emission.enabled = value; } }
		public bool playOnAwake { get { return main.playOnAwake; } set { main.playOnAwake = value; } }
		public int maxParticles { get { return main.maxParticles; } set { main.maxParticles = value; } }
		public ParticleSystemSimulationSpace simulationSpace { get { return main.simulationSpace; } set { main.simulationSpace = value; } }
		public void Play() => Play(true);
		public void Play(bool withChildren) { if (!m_playing || !isPlaying) m_startedAt = Time.s_time; m_playing = true; m_paused = false; if (withChildren) foreach (var c in Kids()) c.Play(false); }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { m_playing = false; m_paused = false; if (withChildren) foreach (var c in Kids()) c.Stop(false); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior b) => Stop(withChildren);
		public void Pause() => Pause(true);
		public void Pause(bool withChildren) { if (m_playing) m_paused = true; if (withChildren) foreach (var c in Kids()) c.Pause(false); }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public void Simulate(float t, bool withChildren, bool restart = true) { }
		IEnumerable<ParticleSystem> Kids() => GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);

		public struct MinMaxCurve
		{
			public float constant { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public float curveMultiplier { get; set; }
			public MinMaxCurve(float c) { constant = c; constantMin = c; constantMax = c; curveMultiplier = 1f; }
			public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; curveMultiplier = 1f; }
			public float Evaluate(float t) => constant;
			public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
		}
		public struct MinMaxGradient
		{
			public Color color { get; set; }
			public Color colorMin { get; set; }
			public Color colorMax { get; set; }
			public MinMaxGradient(Color c) { color = c; colorMin = c; colorMax = c; }
			public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
		}
		public class MainModule
		{
			public float duration { get; set; } = 5f;
			public bool loop { get; set; } = true;
			public bool playOnAwake { get; set; } = true;
			public MinMaxCurve startLifetime { get; set; } = 5f;
			public MinMaxCurve startSpeed { get; set; } = 5f;
			public MinMaxCurve startSize { get; set; } = 1f;
			public MinMaxCurve startRotation { get; set; } = 0f;
			public MinMaxCurve startDelay { get; set; } = 0f;
			public MinMaxCurve gravityModifier { get; set; } = 0f;
			public MinMaxGradient startColor { get; set; } = Color.white;
			public float simulationSpeed { get; set; } = 1f;
			public int maxParticles { get; set; } = 1000;
			public bool prewarm { get; set; }
			public ParticleSystemSimulationSpace simulationSpace { get; set; }
			public bool useUnscaledTime { get; set; }
		}
		public class EmissionModule
		{
			public bool enabled { get; set; } = true;
			public MinMaxCurve rateOverTime { get; set; } = 10f;
			public MinMaxCurve rateOverDistance { get; set; } = 0f;
			public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } }
			public int burstCount { get; set; }
		}
		public class ShapeModule { public bool enabled { get; set; } = true; public float radius { get; set; } = 1f; public float angle { get; set; } = 25f; public Vector3 scale { get; set; } = Vector3.one; }
		public class ColorOverLifetimeModule { public bool enabled { get; set; } public MinMaxGradient color { get; set; } }
	}
	public class ParticleSystemRenderer : Renderer { }

	public class Light : Behaviour { public Color color = Color.white; public float intensity = 1f; public float range = 10f; }
	public class Skybox : Behaviour { public Material material { get; set; } }
}
