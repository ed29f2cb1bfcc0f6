// Stand-in for Unity's player loop (no engine here): object registry, Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy by reflection, coroutines, Invoke, deferred Destroy, scene loading; EngineHost is the console host's handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static void RegisterScene(string name, Action setup) { if (!Engine.s_sceneNames.Contains(name)) Engine.s_sceneNames.Add(name); Engine.s_scenes[name] = setup; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { Engine.s_prefabs[Resources.Norm(path)] = build; Resources.s_cache.Remove(Resources.Norm(path)); }
		static string s_dataFolder;
		public static string DataFolder
		{
			get { return s_dataFolder ?? (s_dataFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GameStandIn")); }
			set { s_dataFolder = value; PlayerPrefs.Drop(); }
		}
		public static string ResourcesFolder { get; set; } = "Resources";
		public static float FixedStep { get; set; } = 1f / 30f;
		public static bool QuitRequested { get; set; }
		public static int FrameCount => Engine.s_frame;
		public static Action<string> Log = s => Console.WriteLine(s);
		public static event Action OnFrame;
		public static void Step() => Engine.Step();
		public static void Reset() => Engine.ResetAll();
		// The root objects of the loaded scene (and DontDestroyOnLoad ones), in creation order; inactive ones included.
		public static GameObject[] RootObjects() => Engine.s_objects.Where(g => !g.m_destroyed && g.m_transform.m_parent == null).ToArray();
		// The saved PlayerPrefs values (key order), as stored: int, float or string.
		public static KeyValuePair<string, object>[] PlayerPrefsValues() => PlayerPrefs.All();
		// Raised by Reset() after the engine state is cleared, so other stand-ins can drop theirs.
		// Sends OnApplicationPause(paused) to every live object, as a device does when the app goes to the background and back.
		internal static void RaiseFrame()
		{
			if (OnFrame == null) return;
			foreach (Action a in OnFrame.GetInvocationList())
			{
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	public static class Time
	{
		internal static double s_time, s_unscaled, s_levelLoadTime;
		internal static float s_dt, s_udt;
		static float s_timeScale = 1f;
		public static float deltaTime => s_dt;
		public static float unscaledDeltaTime => s_udt;
		public static float time => (float)s_time;
		public static float unscaledTime => (float)s_unscaled;
		/// <summary>
		/// This stub returns the simulated unscaled time, which grows by FixedStep on each Step.
		/// Unity reports real wall-clock seconds since startup.
		/// </summary>
		public static float realtimeSinceStartup => (float)s_unscaled;
		public static float timeSinceLevelLoad => (float)(s_time - s_levelLoadTime);
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0f, value); } }
		public static int frameCount => Engine.s_frame;
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<GameObject> s_assets = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Inv> s_invokes = new List<Inv>();
		internal static readonly List<Object> s_destroyQueue = new List<Object>();
		internal static readonly List<KeyValuePair<Object, double>> s_destroyLater = new List<KeyValuePair<Object, double>>();
		internal static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
		internal static readonly List<Component> s_pendingWake = new List<Component>();
		internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static readonly List<string> s_sceneNames = new List<string>();
		internal static readonly Dictionary<string, Func<GameObject>> s_prefabs = new Dictionary<string, Func<GameObject>>();
		internal static int s_frame, s_stamp, s_batch, s_sceneSetup, s_buildingAsset;
		internal static string s_activeScene = "";
		internal static int s_activeSceneIndex = -1;
		internal static string s_pendingScene;
		internal static AsyncOperation s_pendingOp;
		internal static readonly List<AsyncOperation> s_waitingOps = new List<AsyncOperation>();

		internal class Inv { public MonoBehaviour mb; public string name; public double time; public float repeat; public bool dead; }

		// ---- registry ----
		internal static void RegisterGameObject(GameObject go)
		{
			if (s_buildingAsset > 0) { go.m_asset = true; s_assets.Add(go); }
			else s_objects.Add(go);
		}
		internal static void MakeAsset(GameObject go)
		{
			foreach (var g in Subtree(go)) { if (g.m_asset) continue; g.m_asset = true; s_objects.Remove(g); s_assets.Add(g); }
		}
		internal static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (var c in go.m_transform.m_children.ToArray()) foreach (var g in Subtree(c.m_go)) yield return g;
		}
		internal static IEnumerable<GameObject> LiveObjects() => s_objects.ToArray().Where(g => !g.m_destroyed && g.activeInHierarchy);

		internal static IEnumerable<Object> FindObjects(Type type, bool all)
		{
			var src = all ? s_objects.Concat(s_assets).ToArray() : s_objects.ToArray();
			foreach (var g in src)
			{
				if (g.m_destroyed || (!all && !g.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(g)) { yield return g; continue; }
				foreach (var c in g.m_components.ToArray()) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				var segs = name.TrimStart('/').Split(new[] { '/' }, 2);
				for (int pass = 0; pass < (rooted ? 1 : 2); pass++)
					foreach (var g in LiveObjects())
					{
						if ((pass == 0) != (g.m_transform.m_parent == null) || g.name != segs[0]) continue;
						if (segs.Length == 1 || segs[1].Length == 0) return g;
						var t = g.m_transform.Find(segs[1]);
						if (t != null && t.m_go.activeInHierarchy) return t.m_go;
					}
				return null;
			}
			foreach (var g in LiveObjects()) if (g.name == name) return g;
			return null;
		}

		static Dictionary<string, Type> s_typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (name == null) return null;
			if (s_typeCache.TryGetValue(name, out var t)) return t;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				foreach (var x in types) if (x.FullName == name) { t = x; break; }
				if (t != null) break;
			}
			if (t == null)
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
					foreach (var x in types) if (x.Name == name && typeof(Component).IsAssignableFrom(x)) { t = x; break; }
					if (t != null) break;
				}
			if (t != null) s_typeCache[name] = t;
			return t;
		}
		internal static bool TypeMatchesName(Type t, string name) { for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true; return false; }

		// ---- reflection ----
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		// argc: 0 = no params, 1 = one param, -1 = none or one (prefer none), -2 = none or one (prefer one)
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			if (s_methods.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
			{
				foreach (var mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (mi.Name != name || mi.IsAbstract || mi.ContainsGenericParameters) continue;
					int n = mi.GetParameters().Length;
					if (argc < 0 ? n <= 1 : n == argc) { if (m == null || n == (argc == -2 ? 1 : 0)) m = mi; }
				}
			}
			s_methods[key] = m;
			return m;
		}
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
			catch (ArgumentException e) { Debug.LogException(e, target as Object); }
			return null;
		}
		static void Callback(MonoBehaviour mb, string name)
		{
			var m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return;
			var r = Call(mb, m, null);
			if (name == "Start" && r is IEnumerator en) StartCoroutine(mb, en, null);
		}
		internal static bool SendMessageTo(GameObject go, string name, object value)
		{
			if (go.m_destroyed || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.m_destroyed) continue;
				var m = FindMethod(c.GetType(), name, value == null ? -1 : -2);
				if (m == null) continue;
				any = true;
				var ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
				{
					var v = value;
					if (v == null && ps[0].ParameterType.IsValueType) v = Activator.CreateInstance(ps[0].ParameterType);
					args = new[] { v };
				}
				var r = Call(c, m, args);
				if (r is IEnumerator en && go.IsLive) StartCoroutine(mb, en, null);
			}
			return any;
		}

		// ---- components and life cycle ----
		internal static Component AddComponent(GameObject go, Type type, bool requirements)
		{
			if (go.m_destroyed) return null;
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) { Debug.LogError("AddComponent: can't add '" + type + "'"); return null; }
			if (type == typeof(Transform)) return go.m_transform;
			if (type == typeof(RectTransform))
			{
				if (go.m_transform is RectTransform r) return r;
				return ReplaceTransform(go);
			}
			if (type.IsDefined(typeof(DisallowMultipleComponent), true))
			{
				var ex = go.m_components.FirstOrDefault(c => c.GetType() == type && !c.m_destroyed);
				if (ex != null) return ex;
			}
			if (requirements)
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
					foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
						if (rt != null && !rt.IsAbstract && go.m_components.All(c => !rt.IsInstanceOfType(c) || c.m_destroyed)) AddComponent(go, rt, true);
			Component comp;
			try { comp = (Component)Activator.CreateInstance(type, true); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); comp = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
			comp.m_go = go;
			go.m_components.Add(comp);
			ComponentAdded(comp);
			return comp;
		}
		internal static void ComponentAdded(Component comp)
		{
			var go = comp.m_go;
			if (comp is MonoBehaviour mb) s_behaviours.Add(mb);
			(comp as Collider2D)?.Register();
			(comp as Rigidbody2D)?.Register();
			(comp as Camera)?.Register();
			bool fill = s_sceneSetup > 0 || s_buildingAsset > 0 || go.isPlaceholder;
			if (comp is MonoBehaviour m2 && fill) m2.m_needsFill = true;
			if (s_batch > 0 || s_sceneSetup > 0) { s_pendingWake.Add(comp); return; }
			if (go.m_asset) { if (comp is MonoBehaviour m3 && m3.m_needsFill && go.isPlaceholder) { m3.m_needsFill = false; Filler.Fill(m3); } return; }
			if (comp is MonoBehaviour m4 && m4.m_needsFill) { m4.m_needsFill = false; Filler.Fill(m4); }
			Wake(comp);
		}
		static RectTransform ReplaceTransform(GameObject go)
		{
			var old = go.m_transform;
			var rt = new RectTransform();
			rt.m_go = go; rt.m_parent = old.m_parent; rt.m_children = old.m_children;
			rt.m_localPosition = old.m_localPosition; rt.m_localRotation = old.m_localRotation; rt.m_localScale = old.m_localScale;
			foreach (var c in rt.m_children) c.m_parent = rt;
			if (old.m_parent != null) { int i = old.m_parent.m_children.IndexOf(old); old.m_parent.m_children[i] = rt; }
			go.m_components[0] = rt; go.m_transform = rt;
			old.m_destroyed = true;
			return rt;
		}
		internal static void FlushAssetFill()
		{
			foreach (var g in s_assets.ToArray())
				foreach (var c in g.m_components.ToArray())
					if (c is MonoBehaviour mb && mb.m_needsFill && !mb.m_destroyed) { mb.m_needsFill = false; Filler.Fill(mb); }
		}
		internal static void BeginBatch() { s_batch++; }
		internal static void EndBatch() { s_batch--; if (s_batch == 0 && s_sceneSetup == 0) FlushWake(); }
		internal static void FlushWake()
		{
			while (s_pendingWake.Count > 0)
			{
				var list = s_pendingWake.ToArray(); s_pendingWake.Clear();
				foreach (var c in list)
				{
					if (c.m_destroyed || c.m_go.m_destroyed) continue;
					if (c is MonoBehaviour mb && mb.m_needsFill) { mb.m_needsFill = false; Filler.Fill(mb); }
				}
				foreach (var c in list) if (!c.m_destroyed && !c.m_go.m_destroyed && !c.m_go.m_asset) Wake(c);
			}
		}
		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.m_destroyed || !mb.m_go.IsLive) return;
			if (!mb.m_awoken) { mb.m_awoken = true; Callback(mb, "Awake"); }
			EnableIfNeeded(mb);
		}
		static void EnableIfNeeded(MonoBehaviour mb)
		{
			if (mb.m_destroyed || !mb.m_enabled || mb.m_onEnabled || !mb.m_go.IsLive || !mb.m_awoken) return;
			mb.m_onEnabled = true;
			Callback(mb, "OnEnable");
			if (!mb.m_started && !mb.m_startQueued) { mb.m_startQueued = true; s_startQueue.Add(mb); }
		}
		static void DisableIfNeeded(MonoBehaviour mb)
		{
			if (!mb.m_onEnabled) return;
			mb.m_onEnabled = false;
			Callback(mb, "OnDisable");
		}
		internal static void OnEnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb)) { (b as Collider2D)?.Register(); return; }
			if (mb.m_enabled) EnableIfNeeded(mb); else DisableIfNeeded(mb);
		}
		internal static void OnLiveChanged(GameObject go, bool before)
		{
			bool after = go.IsLive;
			if (before == after) return;
			if (s_batch > 0 || s_sceneSetup > 0)
			{
				if (after) foreach (var g in Subtree(go)) if (g.IsLive) foreach (var c in g.m_components) if (!s_pendingWake.Contains(c)) s_pendingWake.Add(c);
				if (after) return;
			}
			if (after) Activate(go); else Deactivate(go);
		}
		static void Activate(GameObject go)
		{
			if (!go.IsLive) return;
			foreach (var c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.m_needsFill) { mb.m_needsFill = false; Filler.Fill(mb); }
				Wake(c);
			}
			foreach (var ch in go.m_transform.m_children.ToArray()) if (ch.m_go.m_active) Activate(ch.m_go);
		}
		static void Deactivate(GameObject go)
		{
			foreach (var c in go.m_components.ToArray())
				if (c is MonoBehaviour mb) { DisableIfNeeded(mb); StopCoroutines(mb, x => true); }
			foreach (var ch in go.m_transform.m_children.ToArray()) if (ch.m_go.m_active) Deactivate(ch.m_go);
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object o) { if (o.m_destroyPending) return; o.m_destroyPending = true; s_destroyQueue.Add(o); }
		internal static void DestroyLater(Object o, double when) { s_destroyLater.Add(new KeyValuePair<Object, double>(o, when)); }
		internal static void DestroyNow(Object o)
		{
			if (o.m_destroyed) return;
			if (o is GameObject go) DestroyGameObject(go, true);
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component c) DestroyComponent(c, true);
			else o.m_destroyed = true;
		}
		static void DestroyComponent(Component c, bool callbacks)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (callbacks) { DisableIfNeeded(mb); if (mb.m_awoken) Callback(mb, "OnDestroy"); }
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
				s_behaviours.Remove(mb);
			}
			(c as Collider2D)?.Unregister();
			(c as Rigidbody2D)?.Unregister();
			(c as Camera)?.Unregister();
			c.m_destroyed = true;
			c.m_go.m_components.Remove(c);
		}
		static void DestroyGameObject(GameObject go, bool callbacks)
		{
			if (go.m_destroyed) return;
			var all = Subtree(go).ToList();
			if (callbacks)
			{
				if (go.IsLive) { go.m_active = false; Deactivate(go); }
				foreach (var g in all)
					foreach (var c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) { mb.m_awoken = false; Callback(mb, "OnDestroy"); }
			}
			if (go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
			foreach (var g in all)
			{
				foreach (var c in g.m_components.ToArray()) DestroyComponent(c, false);
				g.m_transform.m_destroyed = true;
				g.m_destroyed = true;
				if (g.m_asset) s_assets.Remove(g); else s_objects.Remove(g);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!mb.m_go.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = mb };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> pred)
		{
			foreach (var c in s_coroutines) if (c.m_owner == (object)mb && !c.m_done && pred(c)) c.m_done = true;
		}
		static void Advance(Coroutine co)
		{
			while (!co.m_done)
			{
				var top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co.m_owner); co.m_done = true; return; }
				if (co.m_done) return;
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { co.m_done = true; return; }
					continue;
				}
				var cur = top.Current;
				if (cur is CustomYieldInstruction cy) { if (!cy.keepWaiting) continue; SetWait(co, cur); return; }
				if (cur is IEnumerator en) { co.m_stack.Push(en); continue; }
				if (cur is Coroutine sub) { if (sub.m_done) continue; SetWait(co, cur); return; }
				if (cur is AsyncOperation op && op.isDone) continue;
				SetWait(co, cur);
				return;
			}
		}
		static void SetWait(Coroutine co, object w)
		{
			co.m_wait = w; co.m_waitFrame = s_frame; co.m_waitStamp = s_stamp;
			if (w is WaitForSeconds ws) co.m_waitUntil = Time.s_time + ws.m_Seconds;
		}
		static bool Ready(Coroutine co, bool eof)
		{
			var w = co.m_wait;
			if (w is WaitForEndOfFrame) return eof && co.m_waitStamp < s_stamp;
			if (eof) return false;
			if (co.m_waitFrame >= s_frame) return false;
			if (w is WaitForSeconds) return Time.s_time >= co.m_waitUntil - 1e-6;
			if (w is Coroutine c) return c.m_done;
			if (w is AsyncOperation op) return op.isDone;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			return true;
		}
		static void RunCoroutines(bool eof)
		{
			s_stamp++;
			var list = s_coroutines.ToArray();
			foreach (var co in list)
			{
				if (co.m_done) continue;
				if (co.m_owner.m_destroyed || !co.m_owner.m_go.IsLive) { co.m_done = true; continue; }
				bool ready;
				try { ready = Ready(co, eof); } catch (Exception e) { Debug.LogException(e, co.m_owner); co.m_done = true; continue; }
				if (ready) Advance(co);
			}
			if (!eof)
				for (int pass = 0; pass < 8; pass++)
				{
					bool any = false;
					foreach (var co in s_coroutines.ToArray())
						if (!co.m_done && co.m_wait is Coroutine w && w.m_done && co.m_waitFrame < s_frame && co.m_owner.m_go.IsLive) { any = true; Advance(co); }
					if (!any) break;
				}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		// ---- invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
		{
			if (FindMethod(mb.GetType(), name, 0) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
			s_invokes.Add(new Inv { mb = mb, name = name, time = Time.s_time + Math.Max(0f, time), repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name) { foreach (var i in s_invokes) if (i.mb == (object)mb && (name == null || i.name == name)) i.dead = true; }
		internal static bool IsInvoking(MonoBehaviour mb, string name) => s_invokes.Any(i => !i.dead && i.mb == (object)mb && (name == null || i.name == name));
		static void RunInvokes()
		{
			foreach (var i in s_invokes.ToArray())
			{
				if (i.dead) continue;
				if (i.mb.m_destroyed) { i.dead = true; continue; }
				if (Time.s_time + 1e-6 < i.time) continue;
				if (i.repeat > 0f) i.time += i.repeat; else i.dead = true;
				var m = FindMethod(i.mb.GetType(), i.name, 0);
				if (m != null) Call(i.mb, m, null);
			}
			s_invokes.RemoveAll(i => i.dead);
		}

		// ---- frame ----
		static bool Updatable(MonoBehaviour mb) => !mb.m_destroyed && mb.m_enabled && mb.m_onEnabled && mb.m_started && mb.m_go.IsLive;
		static void RunStarts()
		{
			while (s_startQueue.Count > 0)
			{
				var list = s_startQueue.ToArray(); s_startQueue.Clear();
				foreach (var mb in list)
				{
					mb.m_startQueued = false;
					if (mb.m_started || mb.m_destroyed || mb.m_destroyPending || mb.m_go.m_destroyPending) continue;
					if (!mb.m_enabled || !mb.m_onEnabled || !mb.m_go.IsLive) continue;
					mb.m_started = true;
					Callback(mb, "Start");
				}
			}
		}
		static void RunAll(string name)
		{
			foreach (var mb in s_behaviours.ToArray())
			{
				if (!Updatable(mb)) continue;
				var m = FindMethod(mb.GetType(), name, 0);
				if (m != null) Call(mb, m, null);
			}
		}
		internal static void Step()
		{
			s_frame++;
			// Every frame lasts exactly FixedStep seconds of simulated time, and deltaTime is that
			// step times timeScale. Unity measures the real time that passed between frames.
			float step = EngineHost.FixedStep;
			Time.s_udt = step; Time.s_dt = step * Time.timeScale;
			Time.s_unscaled += step; Time.s_time += Time.s_dt;
			Input.BeginFrame();
			FlushWake();
			RunStarts();
			// FixedUpdate and one Physics2D step run exactly once per frame with the scaled delta,
			// even when timeScale is 0. Unity runs FixedUpdate zero or more times per frame,
			// driven by fixedDeltaTime, and not at all while timeScale is 0.
			RunAll("FixedUpdate");
			Physics2D.Simulate(Time.s_dt);
			RunStarts();
			RunAll("Update");
			RunInvokes();
			RunCoroutines(false);
			EngineHost.RaiseFrame();
			RunAll("LateUpdate");
			RunCoroutines(true);
			EndOfFrame();
			Input.EndFrame();
		}
		static void EndOfFrame()
		{
			for (int guard = 0; guard < 10; guard++)
			{
				foreach (var kv in s_destroyLater.ToArray()) if (Time.s_time >= kv.Value) { s_destroyLater.Remove(kv); if (kv.Key) QueueDestroy(kv.Key); }
				if (s_destroyQueue.Count == 0) break;
				var list = s_destroyQueue.ToArray(); s_destroyQueue.Clear();
				foreach (var o in list) DestroyNow(o);
			}
			if (s_pendingScene != null)
			{
				LoadSceneNow();
				for (int guard = 0; guard < 10 && s_destroyQueue.Count > 0; guard++) { var list = s_destroyQueue.ToArray(); s_destroyQueue.Clear(); foreach (var o in list) DestroyNow(o); }
			}
			foreach (var op in s_waitingOps.ToArray()) if (op.m_onActivate != null && op.allowSceneActivation) { s_waitingOps.Remove(op); var a = op.m_onActivate; op.m_onActivate = null; a(); }
		}

		// ---- scenes ----
		internal static AsyncOperation RequestScene(string name, bool async)
		{
			if (name == null || !s_scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation();
			if (async)
			{
				// An async load reports 0.9 progress at once. The scene is queued only at an end
				// of frame where allowSceneActivation is true, and loads at a later end of frame.
				// Unity's progress instead climbs while loading runs in the background.
				op.m_progress = 0.9f;
				op.m_onActivate = () => { s_pendingScene = name; s_pendingOp = op; };
				s_waitingOps.Add(op);
			}
			else { s_pendingScene = name; s_pendingOp = op; }
			return op;
		}
		internal static void LoadSceneNow()
		{
			string name = s_pendingScene; var op = s_pendingOp;
			s_pendingScene = null; s_pendingOp = null;
			foreach (var g in s_objects.ToArray()) if (!g.m_destroyed && g.m_transform.m_parent == null && !g.m_dontDestroy) DestroyNow(g);
			s_activeScene = name; s_activeSceneIndex = s_sceneNames.IndexOf(name);
			Time.s_levelLoadTime = Time.s_time;
			s_sceneSetup++;
			try { s_scenes[name]?.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_sceneSetup--; }
			if (s_batch == 0) FlushWake();
			foreach (var g in s_objects.ToArray()) if (!g.m_destroyed && g.activeInHierarchy) SendMessageTo(g, "OnLevelWasLoaded", s_activeSceneIndex);
			op?.Finish();
		}

		internal static void ResetAll()
		{
			foreach (var g in s_objects.ToArray()) if (g.m_transform.m_parent == null) DestroyGameObject(g, true); // as the app quitting: OnDisable and OnDestroy run, so handlers leave static events
			foreach (var g in s_assets.ToArray()) if (g.m_transform.m_parent == null) DestroyGameObject(g, false);
			s_objects.Clear(); s_assets.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear();
			s_destroyQueue.Clear(); s_destroyLater.Clear(); s_startQueue.Clear(); s_pendingWake.Clear(); s_waitingOps.Clear();
			s_batch = 0; s_sceneSetup = 0; s_buildingAsset = 0; s_frame = 0;
			s_activeScene = ""; s_activeSceneIndex = -1; s_pendingScene = null; s_pendingOp = null;
			Time.s_time = Time.s_unscaled = Time.s_levelLoadTime = 0; Time.s_dt = Time.s_udt = 0; Time.timeScale = 1f;
			Resources.s_cache.Clear();
			Input.ResetAll();
			PlayerPrefs.Drop();
			Physics2D.ResetAll();
			Camera.ResetAll();
			EngineHost.QuitRequested = false;
		}

		internal static GameObject MakePlaceholder(string name, Transform parent)
		{
			var go = new GameObject(name);
			go.isPlaceholder = true;
			if (parent != null)
			{
				go.m_fillDepth = parent.m_go.m_fillDepth + 1;
				go.layer = parent.m_go.layer;
				if (parent is RectTransform) ReplaceTransform(go);
				go.m_transform.SetParent(parent, false);
			}
			return go;
		}
	}
}
