// Stand-in for Unity's serialization as used by Instantiate and scene loading (no engine here): copy serialized fields with reference remapping, and fill fields the way deserialization leaves them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Ser
	{
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_stubs = typeof(Ser).Assembly;
		static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(object) || t == typeof(ValueType);

		internal static FieldInfo[] Fields(Type type)
		{
			if (s_fields.TryGetValue(type, out var r)) return r;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (IsSerializedField(f)) l.Add(f);
			s_fields[type] = r = l.ToArray();
			return r;
		}
		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
			// Private fields declared in this stub assembly count as serialized without
			// SerializeField, unless they are interface-typed; Unity serializes a non-public field
			// only when it carries SerializeField.
			if (!marked && f.DeclaringType.Assembly == s_stubs) marked = !f.FieldType.IsInterface;
			return marked && IsSerializableType(f.FieldType, 0);
		}
		internal static bool IsSimple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Namespace == "UnityEngine");
		internal static bool IsSerializableType(Type t, int depth)
		{
			if (depth > 2) return false;
			if (IsSimple(t)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Arrays of arrays and lists of lists pass this check up to the depth limit; Unity's
			// serializer does not serialize nested collections like these.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			if (t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}
		internal static object NewPlain(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			try { return Activator.CreateInstance(t, true); }
			catch { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}
	}

	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
		{
			if (original == null) { Debug.LogError("The Object you want to instantiate is null."); throw new ArgumentException("The Object you want to instantiate is null."); }
			if (original is GameObject go) return CloneGO(go, parent, worldSpace, pos, rot, null);
			if (original is Component c)
			{
				Component res = null;
				CloneGO(c.m_go, parent, worldSpace, pos, rot, map => res = (Component)map[c]);
				return res;
			}
			var copy = original.ShallowCopy();
			copy.name = original.name + "(Clone)";
			return copy;
		}
		static GameObject CloneGO(GameObject src, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot, Action<Dictionary<Object, Object>> pick)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			Engine.BeginBatch();
			try
			{
				var root = CopyTree(src, map, pairs);
				root.name = src.name + "(Clone)";
				root.m_dontDestroy = false;
				if (parent != null) root.m_transform.SetParent(parent, false);
				if (pos.HasValue) { root.m_transform.position = pos.Value; root.m_transform.rotation = rot ?? Quaternion.identity; }
				else if (parent != null && worldSpace) { root.m_transform.position = src.m_transform.position; root.m_transform.rotation = src.m_transform.rotation; }
				foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
				pick?.Invoke(map);
				return root;
			}
			finally { Engine.EndBatch(); }
		}
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag; go.layer = src.layer; go.isPlaceholder = src.isPlaceholder; go.m_fillDepth = src.m_fillDepth;
			go.m_active = src.m_active;
			map[src] = go;
			if (src.m_transform is RectTransform srt) { var rt = (RectTransform)go.AddComponent(typeof(RectTransform)); rt.CopyRect(srt); }
			var t = go.m_transform; var st = src.m_transform;
			t.m_localPosition = st.m_localPosition; t.m_localRotation = st.m_localRotation; t.m_localScale = st.m_localScale;
			map[st] = t;
			foreach (var c in src.m_components.ToArray())
			{
				if (c is Transform || c.m_destroyed) continue;
				var nc = Engine.AddComponent(go, c.GetType(), false);
				if (nc == null) continue;
				if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (var ch in st.m_children.ToArray())
			{
				if (ch.m_destroyed) continue;
				var cg = CopyTree(ch.m_go, map, pairs);
				cg.m_transform.m_parent = t; t.m_children.Add(cg.m_transform);
				if (go.m_asset && !cg.m_asset) Engine.MakeAsset(cg);
			}
			return go;
		}
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in Ser.Fields(src.GetType()))
			{
				try { f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map, 0)); }
				catch (Exception) { }
			}
			(dst as ICloneHook)?.AfterClone(src);
		}
		static object CloneValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (Ser.IsSimple(t)) return v;
			if (v is Array a)
			{
				var et = t.GetElementType();
				var na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), et, map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(CloneValue(e, et, map, depth + 1));
				return nl;
			}
			if (depth > 7 || !Ser.IsSerializableType(t, 0)) return v;
			var copy = Ser.NewPlain(t);
			foreach (var f in Ser.Fields(t))
			{
				try { f.SetValue(copy, CloneValue(f.GetValue(v), f.FieldType, map, depth + 1)); } catch (Exception) { }
			}
			return copy;
		}
	}

	// Stand-ins that keep state outside serialized fields may implement this to finish a clone.
	public interface ICloneHook { void AfterClone(object source); }

	internal static class Filler
	{
		const int MaxDepth = 3;
		static readonly Type[] s_assetTypes = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(AudioClip), typeof(PhysicsMaterial2D), typeof(RuntimeAnimatorController) };

		/// <summary>
		/// Null GameObject and Component fields get placeholder child objects while the fill depth
		/// is under MaxDepth, and null fields of the listed asset types get blank assets named
		/// after the field; Unity's deserialization leaves unassigned object references null.
		/// </summary>
		internal static void Fill(MonoBehaviour mb)
		{
			foreach (var f in Ser.Fields(mb.GetType()))
			{
				bool stub = f.DeclaringType.Assembly == typeof(Filler).Assembly;
				if (stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
				if (stub && typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				object v;
				try { v = f.GetValue(mb); } catch { continue; }
				if (v != null && !(v is Object uo && !uo)) { if (!(v is Object)) FillPlain(v, 0); continue; }
				var ft = f.FieldType;
				object nv = null;
				try
				{
					if (ft == typeof(GameObject))
					{
						if (mb.m_go.m_fillDepth < MaxDepth) nv = Engine.MakePlaceholder(f.Name, mb.m_go.m_transform);
					}
					else if (typeof(Component).IsAssignableFrom(ft))
					{
						if (!ft.IsAbstract && !ft.IsInterface && mb.m_go.m_fillDepth < MaxDepth)
						{
							var child = Engine.MakePlaceholder(f.Name, mb.m_go.m_transform);
							nv = ft == typeof(Transform) ? child.m_transform : child.GetComponent(ft);
						}
					}
					else if (typeof(Object).IsAssignableFrom(ft))
					{
						if (s_assetTypes.Contains(ft)) { var a = (Object)Activator.CreateInstance(ft, true); a.name = f.Name; nv = a; }
					}
					else nv = NewValue(ft, 0);
				}
				catch (Exception e) { Debug.LogException(e); }
				if (nv != null) try { f.SetValue(mb, nv); } catch { }
			}
		}
		static object NewValue(Type ft, int depth)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			if (depth < 5 && !ft.IsValueType && Ser.IsSerializableType(ft, 0) && !typeof(Object).IsAssignableFrom(ft))
			{
				var o = Ser.NewPlain(ft); FillPlain(o, depth + 1); return o;
			}
			return null;
		}
		static void FillPlain(object o, int depth)
		{
			var t = o.GetType();
			if (depth > 5 || t.IsValueType || o is Array || o is IList || !Ser.IsSerializableType(t, 0)) return;
			foreach (var f in Ser.Fields(t))
			{
				if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				try
				{
					var v = f.GetValue(o);
					if (v == null) { var nv = NewValue(f.FieldType, depth + 1); if (nv != null) f.SetValue(o, nv); }
					else FillPlain(v, depth + 1);
				}
				catch { }
			}
		}
	}
}
