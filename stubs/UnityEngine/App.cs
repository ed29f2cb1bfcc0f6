// Stand-in for Unity's Debug, Application, Screen, SystemInfo, QualitySettings, Random and other static services (no device here): logs go to EngineHost.Log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
	public enum CursorLockMode { None, Locked, Confined }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Debug
	{
		public static bool isDebugBuild => true;
		public static ILogger unityLogger { get; } = new Logger();
		static void Emit(LogType type, string text)
		{
			string line = type == LogType.Warning ? "Warning: " + text : type == LogType.Error || type == LogType.Assert ? "Error: " + text : type == LogType.Exception ? "Exception: " + text : text;
			try { EngineHost.Log?.Invoke(line); } catch { }
			Application.RaiseLog(text, type == LogType.Exception ? text : "", type);
		}
		static string Str(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object message) => Emit(LogType.Log, Str(message));
		public static void Log(object message, Object context) => Emit(LogType.Log, Str(message));
		public static void LogFormat(string format, params object[] args) => Emit(LogType.Log, string.Format(format, args));
		public static void LogFormat(Object context, string format, params object[] args) => Emit(LogType.Log, string.Format(format, args));
		public static void LogWarning(object message) => Emit(LogType.Warning, Str(message));
		public static void LogWarning(object message, Object context) => Emit(LogType.Warning, Str(message));
		public static void LogWarningFormat(string format, params object[] args) => Emit(LogType.Warning, string.Format(format, args));
		public static void LogWarningFormat(Object context, string format, params object[] args) => Emit(LogType.Warning, string.Format(format, args));
		public static void LogError(object message) => Emit(LogType.Error, Str(message));
		public static void LogError(object message, Object context) => Emit(LogType.Error, Str(message));
		public static void LogErrorFormat(string format, params object[] args) => Emit(LogType.Error, string.Format(format, args));
		public static void LogErrorFormat(Object context, string format, params object[] args) => Emit(LogType.Error, string.Format(format, args));
		public static void LogException(Exception exception) => Emit(LogType.Exception, exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message + Trace(exception.StackTrace));
		static string Trace(string st)
		{
			if (string.IsNullOrEmpty(st)) return "";
			var lines = st.Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_") && !l.Contains("System.RuntimeMethodHandle")).Select(l => l.TrimEnd('\r'));
			return "\n" + string.Join("\n", lines);
		}
		public static void LogException(Exception exception, Object context) => LogException(exception);
		public static void Assert(bool condition) { if (!condition) Emit(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Emit(LogType.Assert, Str(message)); }
		public static void Assert(bool condition, string message) { if (!condition) Emit(LogType.Assert, message); }
		public static void Assert(bool condition, object message, Object context) { if (!condition) Emit(LogType.Assert, Str(message)); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Emit(LogType.Assert, string.Format(format, args)); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		public static void Break() { }
		public static void ClearDeveloperConsole() { }
	}
	public interface ILogger { bool logEnabled { get; set; } void Log(object message); }
	public class Logger : ILogger { public bool logEnabled { get; set; } = true; public void Log(object message) { if (logEnabled) Debug.Log(message); } }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action quitting;
		public static event Action<bool> focusChanged;
		[Obsolete] public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }
		internal static void RaiseLog(string c, string s, LogType t)
		{
			try { logMessageReceived?.Invoke(c, s, t); logMessageReceivedThreaded?.Invoke(c, s, t); } catch { }
		}
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isMobilePlatform => true;
		public static bool isConsolePlatform => false;
		public static bool isPlaying => true;
		public static bool isFocused => true;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static string persistentDataPath => EngineHost.DataFolder;
		public static string temporaryCachePath => System.IO.Path.Combine(EngineHost.DataFolder, "cache");
		public static string dataPath => System.IO.Path.Combine(EngineHost.DataFolder, "data");
		public static string streamingAssetsPath => System.IO.Path.Combine(EngineHost.DataFolder, "StreamingAssets");
		public static string version { get; set; } = "1.0";
		public static string unityVersion => "5.6.0f3";
		public static string identifier { get; set; } = "com.standin.game";
		[Obsolete] public static string bundleIdentifier => identifier;
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static string cloudProjectId => "";
		public static bool genuine => true;
		public static bool genuineCheckAvailable => true;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit()
		{
			if (EngineHost.QuitRequested) return;
			EngineHost.QuitRequested = true; Debug.Log("Application.Quit");
			foreach (var g in Engine.LiveObjects()) Engine.SendMessageTo(g, "OnApplicationQuit", null);
			quitting?.Invoke();
		}
		public static void CaptureScreenshot(string filename) { }
		public static void CaptureScreenshot(string filename, int superSize) { }
		public static string loadedLevelName => Engine.s_activeScene;
		public static int loadedLevel => Engine.s_activeSceneIndex;
		public static int levelCount => Engine.s_sceneNames.Count;
		public static bool isLoadingLevel => Engine.s_pendingScene != null;
		public static void LoadLevel(string name) => Engine.RequestScene(name, false);
		public static void LoadLevel(int index) => Engine.RequestScene(SceneManagement.SceneManager.NameOf(index), false);
		public static AsyncOperation LoadLevelAsync(string name) => Engine.RequestScene(name, true);
		public static AsyncOperation LoadLevelAsync(int index) => Engine.RequestScene(SceneManagement.SceneManager.NameOf(index), true);
		public static void LoadLevelAdditive(string name) => Engine.RequestScene(name, false);
		public static bool CanStreamedLevelBeLoaded(string name) => Engine.s_scenes.ContainsKey(name);
		public static bool HasProLicense() => true;
		public static bool RequestAdvertisingIdentifierAsync(Func<string, bool, string, bool> cb) => false;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
		public static int sleepTimeout { get; set; } = -2;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool fullScreen { get; set; } = true;
		public static FullScreenMode fullScreenMode { get; set; }
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { currentResolution };
		public static Rect safeArea => new Rect(0, 0, width, height);
		public static bool showCursor { get; set; }
		public static bool lockCursor { get; set; }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		public static void SetResolution(int w, int h, bool full, int refresh) => SetResolution(w, h, full);
	}
	public struct Resolution { public int width { get; set; } public int height { get; set; } public int refreshRate { get; set; } }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { var s = Environment.MachineName + "/" + Environment.UserName; unchecked { ulong h = 14695981039346656037; foreach (var c in s) h = (h ^ c) * 1099511628211; return h.ToString("x16"); } } }
		public static string deviceModel => Environment.MachineName;
		public static string deviceName => Environment.MachineName;
		public static DeviceType deviceType => DeviceType.Handheld;
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int graphicsMemorySize => 1024;
		public static int maxTextureSize => 4096;
		public static int processorCount => Environment.ProcessorCount;
		public static string processorType => "cpu";
		public static string graphicsDeviceName => "none";
		public static string graphicsDeviceVendor => "none";
		public static int graphicsShaderLevel => 30;
		public static bool supportsAccelerometer => false;
		public static bool supportsVibration => false;
		public static bool supportsGyroscope => false;
		public const string unsupportedIdentifier = "n/a";
	}

	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }
		public static int vSyncCount { get; set; }
		public static int antiAliasing { get; set; }
		public static string[] names => new[] { "Default" };
		public static int GetQualityLevel() => 0;
		public static void SetQualityLevel(int index) { }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
		public static bool use32BitDisplayBuffer { get; set; }
		public static void SetActivityIndicatorStyle(int style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
		public static bool PlayFullScreenMovie(string path) => false;
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
	}
	public enum CursorMode { Auto, ForceSoftware }

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 dir) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public static class Random
	{
		static System.Random s_rng = new System.Random();
		public static void InitState(int seed) { s_rng = new System.Random(seed); }
		[Obsolete] public static int seed { get { return 0; } set { InitState(value); } }
		public static float value => (float)s_rng.NextDouble();
		public static float Range(float min, float max) => min + (float)s_rng.NextDouble() * (max - min);
		public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
		public static Vector2 insideUnitCircle { get { double a = s_rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(s_rng.NextDouble()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); } }
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
		public static Vector3 onUnitSphere => insideUnitSphere.normalized;
		public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
		public static Quaternion rotationUniform => rotation;
		public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
		public static Color ColorHSV(float hMin, float hMax, float sMin = 0, float sMax = 1, float vMin = 0, float vMax = 1) => Color.HSVToRGB(Range(hMin, hMax), Range(sMin, sMax), Range(vMin, vMax));
	}

	public static class Profiling { }
	public sealed class Profiler { public static void BeginSample(string name) { } public static void EndSample() { } }

	public sealed class WWW : IDisposable
	{
		public WWW(string url) { this.url = url; error = "No network here"; }
		public WWW(string url, WWWForm form) : this(url) { }
		public WWW(string url, byte[] postData) : this(url) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url) { }
		public string url { get; }
		public string error { get; }
		public bool isDone => true;
		public float progress => 1f;
		public string text => "";
		public byte[] bytes => new byte[0];
		public Texture2D texture => new Texture2D(1, 1);
		public Dictionary<string, string> responseHeaders => new Dictionary<string, string>();
		public void LoadImageIntoTexture(Texture2D tex) { }
		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");
		public void Dispose() { }
	}
	public sealed class WWWForm
	{
		public void AddField(string field, string value) { }
		public void AddField(string field, int value) { }
		public void AddBinaryData(string field, byte[] data) { }
		public void AddBinaryData(string field, byte[] data, string fileName, string mime) { }
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
		public byte[] data => new byte[0];
	}
}

namespace UnityEngine
{
	// Stand-in for Unity's immediate-mode GUI (OnGUI is never called here): controls answer "not clicked".
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static GUISkin skin { get; set; } = new GUISkin();
		public static bool Button(Rect position, string text) => false;
		public static bool Button(Rect position, string text, GUIStyle style) => false;
		public static bool Button(Rect position, Texture image) => false;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static string TextField(Rect position, string text) => text;
		public static bool Toggle(Rect position, bool value, string text) => value;
		public static float HorizontalSlider(Rect position, float value, float left, float right) => value;
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
	}
	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) => false;
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static string TextField(string text, params GUILayoutOption[] options) => text;
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect r) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 p, params GUILayoutOption[] options) => p;
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static GUILayoutOption Width(float w) => new GUILayoutOption();
		public static GUILayoutOption Height(float h) => new GUILayoutOption();
		public static GUILayoutOption ExpandWidth(bool e) => new GUILayoutOption();
		public static GUILayoutOption ExpandHeight(bool e) => new GUILayoutOption();
	}
	public sealed class GUILayoutOption { }
	public class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { if (other != null) { fontSize = other.fontSize; alignment = other.alignment; fontStyle = other.fontStyle; wordWrap = other.wordWrap; } }
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public FontStyle fontStyle { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; }
		public Font font { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public Vector2 CalcSize(GUIContent content) => new Vector2((content?.text?.Length ?? 0) * Math.Max(1, fontSize) * 0.5f, Math.Max(1, fontSize));
	}
	public class GUIStyleState { public Color textColor { get; set; } = Color.black; public Texture2D background { get; set; } }
	public class GUIContent { public string text; public Texture image; public string tooltip; public GUIContent() { } public GUIContent(string text) { this.text = text; } public GUIContent(Texture image) { this.image = image; } }
	public sealed class GUISkin : ScriptableObject { public GUIStyle label { get; set; } = new GUIStyle(); public GUIStyle button { get; set; } = new GUIStyle(); public GUIStyle box { get; set; } = new GUIStyle(); public GUIStyle textField { get; set; } = new GUIStyle(); }
}
