// Stand-in for Unity's Resources, TextAsset and JsonUtility (no asset database here): text files under EngineHost.ResourcesFolder, registered or placeholder prefabs, blank art; JSON by reflection over serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Text assets come from files under EngineHost.ResourcesFolder, prefabs come from builders in
	/// Engine.s_prefabs, and art types come back as empty named objects. JsonUtility reads and
	/// writes serialized fields by reflection.
	/// </summary>
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text { get { var b = m_bytes; int off = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0; return Encoding.UTF8.GetString(b, off, b.Length - off); } }
		public override string ToString() => text;
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_exts = { ".xml", ".json", ".txt", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		internal static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');

		static string FindFile(string path)
		{
			var root = EngineHost.ResourcesFolder; if (string.IsNullOrEmpty(root)) return null;
			var full = Path.Combine(root, path);
			foreach (var e in s_exts) if (File.Exists(full + e)) return full + e;
			return File.Exists(full) && Path.HasExtension(full) ? full : null;
		}
		static TextAsset LoadText(string path)
		{
			var key = "text:" + path;
			if (s_cache.TryGetValue(key, out var o) && o) return (TextAsset)o;
			var f = FindFile(path); if (f == null) return null;
			var t = new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) };
			s_cache[key] = t; return t;
		}
		internal static GameObject LoadPrefab(string path, bool placeholderIfMissing)
		{
			if (s_cache.TryGetValue(path, out var o) && o) return (GameObject)o;
			GameObject go = null;
			Engine.s_buildingAsset++;
			try
			{
				if (Engine.s_prefabs.TryGetValue(path, out var build))
				{
					try { go = build(); } catch (Exception e) { Debug.LogException(e); }
					if (go != null) { Engine.MakeAsset(go); Engine.FlushAssetFill(); }
				}
				else if (placeholderIfMissing)
				{
					// A path with no builder yields an empty, named placeholder GameObject here,
					// where Unity's Resources.Load returns null.
					go = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { isPlaceholder = true };
				}
			}
			finally { Engine.s_buildingAsset--; }
			if (go != null) s_cache[path] = go;
			return go;
		}
		/// <summary>
		/// Unity loads the real asset or returns null. Here any such path gives an empty object
		/// named after the path's last part, cached per type and path.
		/// </summary>
		static Object Blank(Type t, string path)
		{
			var key = t.FullName + ":" + path;
			if (s_cache.TryGetValue(key, out var o) && o) return o;
			var a = (Object)Activator.CreateInstance(t, true); a.name = path.Substring(path.LastIndexOf('/') + 1);
			s_cache[key] = a; return a;
		}
		static readonly Type[] s_blankTypes = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(AudioClip), typeof(RuntimeAnimatorController), typeof(PhysicsMaterial2D), typeof(Shader) };

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Norm(path); var t = systemTypeInstance ?? typeof(Object);
			if (t == typeof(GameObject)) return LoadPrefab(path, true);
			if (t.IsAssignableFrom(typeof(TextAsset)))
			{
				var ta = LoadText(path); if (ta != null) return ta;
				if (t == typeof(TextAsset)) return null;
			}
			if (t == typeof(Object))
			{
				if (Engine.s_prefabs.ContainsKey(path)) return LoadPrefab(path, false);
				return LoadPrefab(path, true);
			}
			if (typeof(Component).IsAssignableFrom(t)) { var go = LoadPrefab(path, true); return go?.GetComponent(t); }
			if (s_blankTypes.Contains(t) || (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && !typeof(ScriptableObject).IsAssignableFrom(t))) return Blank(t, path);
			return null;
		}
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static Object[] LoadAll(string path, Type type)
		{
			path = Norm(path); var l = new List<Object>();
			var root = EngineHost.ResourcesFolder; if (string.IsNullOrEmpty(root)) return l.ToArray();
			var dir = Path.Combine(root, path);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				if (Directory.Exists(dir))
					foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
					{
						if (f.EndsWith(".meta") || !s_exts.Contains(Path.GetExtension(f).ToLowerInvariant())) continue;
						var rel = Norm(Path.GetRelativePath(root, f)); rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
						var t = LoadText(rel); if (t != null) l.Add(t);
					}
				else { var t = LoadText(path); if (t != null) l.Add(t); }
			}
			if (type == typeof(GameObject) || type == typeof(Object))
				foreach (var k in Engine.s_prefabs.Keys.ToArray()) if (k == path || k.StartsWith(path + "/") || path.Length == 0) { var g = LoadPrefab(k, false); if (g != null) l.Add(g); }
			return l.ToArray();
		}
		/// <summary>
		/// Finishes at once and frees nothing, while Unity unloads unused assets in the background.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			using var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint })) WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			var o = Ser.NewPlain(type);
			using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			ReadInto(doc.RootElement, ref o, type);
			return o;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			var o = objectToOverwrite;
			ReadInto(doc.RootElement, ref o, o.GetType());
		}

		static void WriteObject(Utf8JsonWriter w, object o, int depth)
		{
			w.WriteStartObject();
			foreach (var f in Ser.Fields(o.GetType()))
			{
				if (typeof(Object).IsAssignableFrom(f.FieldType)) { var uo = f.GetValue(o) as Object; w.WriteStartObject(f.Name); w.WriteNumber("instanceID", uo ? uo.GetInstanceID() : 0); w.WriteEndObject(); continue; }
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(o), f.FieldType, depth + 1);
			}
			w.WriteEndObject();
		}
		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
			if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
			if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
			if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
			if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var e in (IEnumerable)v) { if (typeof(Object).IsAssignableFrom(et)) { w.WriteStartObject(); w.WriteNumber("instanceID", e is Object eo && eo ? eo.GetInstanceID() : 0); w.WriteEndObject(); } else WriteValue(w, e, et, depth + 1); }
				w.WriteEndArray(); return;
			}
			if (v == null) { if (depth > 7) { w.WriteNullValue(); return; } v = Ser.NewPlain(t); }
			if (depth > 10) { w.WriteStartObject(); w.WriteEndObject(); return; }
			WriteObject(w, v, depth);
		}

		static void ReadInto(JsonElement e, ref object o, Type type)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (var f in Ser.Fields(type))
			{
				if (!e.TryGetProperty(f.Name, out var v))
				{
					var alias = f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false).Cast<Serialization.FormerlySerializedAsAttribute>().FirstOrDefault(a => e.TryGetProperty(a.oldName, out _));
					if (alias == null) continue;
					e.TryGetProperty(alias.oldName, out v);
				}
				if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				try { f.SetValue(o, ReadValue(v, f.FieldType, f.GetValue(o))); }
				catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is OverflowException) { }
			}
		}
		static object ReadValue(JsonElement v, Type t, object existing)
		{
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? "" : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.String) return Enum.Parse(t, v.GetString(), true);
				return Enum.ToObject(t, v.GetInt64());
			}
			if (t.IsPrimitive)
			{
				double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.ValueKind == JsonValueKind.True ? 1 : v.ValueKind == JsonValueKind.False ? 0 : v.GetDouble();
				if (t == typeof(float)) return (float)d;
				if (t == typeof(double)) return d;
				if (t == typeof(long)) return v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out var l) ? l : (long)d;
				if (t == typeof(ulong)) return v.ValueKind == JsonValueKind.Number && v.TryGetUInt64(out var ul) ? ul : (ulong)d;
				return Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				if (v.ValueKind == JsonValueKind.Array)
					foreach (var item in v.EnumerateArray()) list.Add(typeof(Object).IsAssignableFrom(et) ? null : ReadValue(item, et, null));
				if (!t.IsArray) return list;
				var arr = Array.CreateInstance(et, list.Count); list.CopyTo(arr, 0); return arr;
			}
			if (v.ValueKind != JsonValueKind.Object) return existing;
			var o = existing ?? Ser.NewPlain(t);
			ReadInto(v, ref o, t);
			return o;
		}
	}
}
