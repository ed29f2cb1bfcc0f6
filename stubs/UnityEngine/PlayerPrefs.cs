// Stand-in for Unity's PlayerPrefs (no device storage here): a typed key-value store persisted as PlayerPrefs.json in EngineHost.DataFolder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Keeps every key in a dictionary loaded lazily from a JSON file, with a type tag on each
	/// value. The whole file is rewritten after each set or delete, while Unity writes to disk only
	/// on Save or quit.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly object s_lock = new object();
		static Dictionary<string, object> s_data;
		static string FilePath => Path.Combine(EngineHost.DataFolder, "PlayerPrefs.json");
		internal static void Drop() { lock (s_lock) s_data = null; }
		internal static KeyValuePair<string, object>[] All() { lock (s_lock) { var l = new List<KeyValuePair<string, object>>(Data); l.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key)); return l.ToArray(); } }

		static Dictionary<string, object> Data
		{
			get
			{
				if (s_data != null) return s_data;
				var d = new Dictionary<string, object>();
				try
				{
					if (File.Exists(FilePath))
					{
						using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
						foreach (var p in doc.RootElement.EnumerateObject())
						{
							var v = p.Value; if (v.ValueKind != JsonValueKind.Object || !v.TryGetProperty("t", out var t) || !v.TryGetProperty("v", out var val)) continue;
							switch (t.GetString())
							{
								case "i": d[p.Name] = val.GetInt32(); break;
								case "f": d[p.Name] = val.GetSingle(); break;
								default: d[p.Name] = val.GetString(); break;
							}
						}
					}
				}
				catch (Exception e) { EngineHost.Log("Error: PlayerPrefs: can't read " + FilePath + ": " + e.Message); }
				return s_data = d;
			}
		}
		static void Set(string key, object v) { lock (s_lock) { Data[key] = v; Save(); } }
		static T Get<T>(string key, T def) { lock (s_lock) { return Data.TryGetValue(key, out var v) && v is T t ? t : def; } }

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static string GetString(string key) => Get(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static bool HasKey(string key) { lock (s_lock) return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_lock) { if (Data.Remove(key)) Save(); } }
		public static void DeleteAll() { lock (s_lock) { Data.Clear(); Save(); } }
		public static void Save()
		{
			lock (s_lock)
			{
				var d = Data;
				try
				{
					Directory.CreateDirectory(EngineHost.DataFolder);
					using var ms = new MemoryStream();
					using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
					{
						w.WriteStartObject();
						foreach (var kv in d)
						{
							w.WriteStartObject(kv.Key);
							if (kv.Value is int i) { w.WriteString("t", "i"); w.WriteNumber("v", i); }
							else if (kv.Value is float f) { w.WriteString("t", "f"); w.WriteNumber("v", f); }
							else { w.WriteString("t", "s"); w.WriteString("v", kv.Value as string); }
							w.WriteEndObject();
						}
						w.WriteEndObject();
					}
					var tmp = FilePath + ".tmp";
					File.WriteAllBytes(tmp, ms.ToArray());
					File.Move(tmp, FilePath, true);
				}
				catch (Exception e) { EngineHost.Log("Error: PlayerPrefs: can't write " + FilePath + ": " + e.Message); }
			}
		}
	}
}
