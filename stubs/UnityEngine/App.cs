// Stand-in for Unity's Debug, Application, Screen, SystemInfo, QualitySettings, Random and other static services (no device here): logs go to EngineHost.Log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

	public static class Debug
	{
		static void Emit(LogType type, string text)
		{
			string line = type == LogType.Warning ? "Warning: " + text : type == LogType.Error || type == LogType.Assert ? "Error: " + text : type == LogType.Exception ? "Exception: " + text : text;
			try { EngineHost.Log?.Invoke(line); } catch { }
		}
		static string Str(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object message) => Emit(LogType.Log, Str(message));
		/// <summary>
		/// The context object is ignored in this stub, while Unity uses it to link the message to
		/// that object in the editor console.
		/// </summary>
		public static void Log(object message, Object context) => Emit(LogType.Log, Str(message));
		public static void LogFormat(string format, params object[] args) => Emit(LogType.Log, string.Format(format, args));
		public static void LogWarning(object message) => Emit(LogType.Warning, Str(message));
		public static void LogWarning(object message, Object context) => Emit(LogType.Warning, Str(message));
		public static void LogError(object message) => Emit(LogType.Error, Str(message));
		public static void LogException(Exception exception) => Emit(LogType.Exception, exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message + Trace(exception.StackTrace));
		static string Trace(string st)
		{
			if (string.IsNullOrEmpty(st)) return "";
			var lines = st.Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_") && !l.Contains("System.RuntimeMethodHandle")).Select(l => l.TrimEnd('\r'));
			return "\n" + string.Join("\n", lines);
		}
		public static void LogException(Exception exception, Object context) => LogException(exception);
	}

	public static class Application
	{
		/// <summary>
		/// Fixed at false in this stub, whether or not it runs in an editor.
		/// </summary>
		public static bool isEditor => false;
		public static string persistentDataPath => EngineHost.DataFolder;
		public static string temporaryCachePath => System.IO.Path.Combine(EngineHost.DataFolder, "cache");
		public static string dataPath => System.IO.Path.Combine(EngineHost.DataFolder, "data");
		public static string streamingAssetsPath => System.IO.Path.Combine(EngineHost.DataFolder, "StreamingAssets");
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.standin.game";
		public static string productName { get; set; } = "Game";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit()
		{
			if (EngineHost.QuitRequested) return;
			EngineHost.QuitRequested = true; Debug.Log("Application.Quit");
			foreach (var g in Engine.LiveObjects()) Engine.SendMessageTo(g, "OnApplicationQuit", null);
		}
		public static string loadedLevelName => Engine.s_activeScene;
		public static void LoadLevel(string name) => Engine.RequestScene(name, false);
		public static AsyncOperation LoadLevelAsync(string name) => Engine.RequestScene(name, true);
	}

	public static class Screen
	{
		/// <summary>
		/// Settable in this stub, while Unity's Screen.width and height are read-only.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
	}

	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int graphicsMemorySize => 1024;
		public static int maxTextureSize => 4096;
	}

	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class Random
	{
		static System.Random s_rng = new System.Random();
		public static void InitState(int seed) { s_rng = new System.Random(seed); }
		public static float value => (float)s_rng.NextDouble();
		/// <summary>
		/// The result is never equal to max in this stub, while Unity's float Range can return max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)s_rng.NextDouble() * (max - min);
		public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
	}
}

namespace UnityEngine
{
	// Stand-in for Unity's immediate-mode GUI (OnGUI is never called here): controls answer "not clicked".
	public static class GUI
	{
		public static bool Button(Rect position, string text) => false;
	}
}
