// Stand-in for Unity's GameObject, Component and Behaviour (no engine here): component lists, activation, find, messages, placeholders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_active = true;
		internal bool m_dontDestroy;
		internal bool m_asset;
		internal int m_fillDepth;
		string m_tag = "Untagged";
		int m_layer;
		public bool isPlaceholder;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Engine.RegisterGameObject(this);
			m_transform = new Transform();
			m_transform.m_go = this;
			m_components.Add(m_transform);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any tag is accepted here and null becomes Untagged; Unity throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		/// <summary>
		/// There is no range check here; Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public bool activeSelf => m_active;
		public bool activeInHierarchy { get { var t = m_transform; while (t != null) { if (!t.m_go.m_active) return false; t = t.m_parent; } return true; } }
		internal bool IsLive => !m_destroyed && !m_asset && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (m_destroyed || m_active == value) return;
			bool before = IsLive;
			m_active = value;
			Engine.OnLiveChanged(this, before);
		}
		public bool CompareTag(string t) => m_tag == t;
		[Obsolete] public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string className)
		{
			var t = Engine.FindType(className);
			if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("AddComponent: script '" + className + "' not found"); return null; }
			return AddComponent(t);
		}
		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType, true);

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (var c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			// A placeholder object adds a missing concrete component on request, so the lookup
			// succeeds; Unity's GetComponent never adds a component and returns null instead.
			if (isPlaceholder && !m_destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour))
				return AddComponent(type);
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in m_components) if (!c.m_destroyed && Engine.TypeMatchesName(c.GetType(), type)) return c;
			return null;
		}
		public T[] GetComponents<T>() => m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();

		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			foreach (var c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			foreach (var ch in m_transform.m_children.ToArray())
			{
				if (!includeInactive && !ch.m_go.m_active) continue;
				var r = ch.m_go.GetComponentInChildren(type, includeInactive);
				if (r != null) return r;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<Component>(); CollectChildren(typeof(T), includeInactive, l); return l.Cast<T>().ToArray(); }
		internal void CollectChildren(Type type, bool includeInactive, List<Component> l)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) l.Add(c);
			foreach (var ch in m_transform.m_children.ToArray())
				if (includeInactive || ch.m_go.m_active) ch.m_go.CollectChildren(type, includeInactive, l);
		}
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		/// <summary>
		/// Inactive objects on the parent chain are searched too; Unity's GetComponentInParent
		/// without includeInactive skips inactive GameObjects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (var t = m_transform; t != null; t = t.m_parent)
				foreach (var c in t.m_go.m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = Engine.SendMessageTo(this, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = Broadcast(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string m, object p)
		{
			if (!activeInHierarchy) return false;
			bool any = Engine.SendMessageTo(this, m, p);
			foreach (var ch in m_transform.m_children.ToArray()) any |= ch.m_go.Broadcast(m, p);
			return any;
		}

		public static GameObject Find(string name) => Engine.FindGameObject(name);
	}

	public class Component : Object
	{
		internal GameObject m_go;
		public GameObject gameObject => m_go;
		public Transform transform => m_go?.m_transform;
		public override string name { get { return m_go != null ? m_go.name : base.name; } set { if (m_go != null) m_go.name = value; else base.name = value; } }
		public bool CompareTag(string t) => m_go.CompareTag(t);
		[Obsolete] public AudioSource audio => GetComponent<AudioSource>();
		[Obsolete] public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
		[Obsolete] public Collider2D collider2D => GetComponent<Collider2D>();
		[Obsolete] public Collider collider => GetComponent<Collider>();
		[Obsolete] public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

		public T GetComponent<T>() => m_go.GetComponent<T>();
		public T[] GetComponents<T>() => m_go.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();

		public void SendMessage(string methodName) => m_go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => m_go.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => m_go.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_go.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => m_go.BroadcastMessage(methodName, options);
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled == value) return; m_enabled = value; Engine.OnEnabledChanged(this); }
		}
		public bool isActiveAndEnabled => m_enabled && m_go != null && m_go.IsLive && (!(this is MonoBehaviour mb) || mb.m_onEnabled);
	}
}
