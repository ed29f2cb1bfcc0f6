// Stand-in for Unity's UnityEngine.SceneManagement (no scene files here): scenes are set-ups registered with EngineHost.RegisterScene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene>
	{
		internal string m_name;
		public string name => m_name ?? "";
		public string path => m_name == null ? "" : "Assets/Scenes/" + m_name + ".unity";
		public int buildIndex => m_name == null ? -1 : Engine.s_sceneNames.IndexOf(m_name);
		public bool isLoaded => m_name != null && m_name == Engine.s_activeScene;
		public int handle => buildIndex;
		public static bool operator ==(Scene a, Scene b) => a.m_name == b.m_name;
		public static bool operator !=(Scene a, Scene b) => a.m_name != b.m_name;
		public bool Equals(Scene o) => m_name == o.m_name;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => (m_name ?? "").GetHashCode();
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;
		internal static void RaiseLoaded(Scene s)
		{
			try { sceneLoaded?.Invoke(s, LoadSceneMode.Single); activeSceneChanged?.Invoke(default(Scene), s); } catch (Exception e) { Debug.LogException(e); }
		}
		public static Scene GetActiveScene() => new Scene { m_name = Engine.s_activeScene ?? "" };
	}
}
