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
		public bool isDirty => false;
		public int rootCount => GetRootGameObjects().Length;
		public int handle => buildIndex;
		public bool IsValid() => m_name != null;
		public GameObject[] GetRootGameObjects() => m_name == null ? new GameObject[0] : Engine.s_objects.Where(g => !g.m_destroyed && g.m_transform.m_parent == null).ToArray();
		public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
		public static bool operator ==(Scene a, Scene b) => a.m_name == b.m_name;
		public static bool operator !=(Scene a, Scene b) => a.m_name != b.m_name;
		public bool Equals(Scene o) => m_name == o.m_name;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => (m_name ?? "").GetHashCode();
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;
		internal static void RaiseLoaded(Scene s)
		{
			try { sceneLoaded?.Invoke(s, LoadSceneMode.Single); activeSceneChanged?.Invoke(default(Scene), s); } catch (Exception e) { Debug.LogException(e); }
		}
		internal static string NameOf(int index) => index >= 0 && index < Engine.s_sceneNames.Count ? Engine.s_sceneNames[index] : "#" + index;
		public static int sceneCount => string.IsNullOrEmpty(Engine.s_activeScene) ? 0 : 1;
		public static int sceneCountInBuildSettings => Engine.s_sceneNames.Count;
		public static Scene GetActiveScene() => new Scene { m_name = Engine.s_activeScene ?? "" };
		public static bool SetActiveScene(Scene scene) => scene.name == Engine.s_activeScene;
		public static Scene GetSceneAt(int index) => GetActiveScene();
		public static Scene GetSceneByName(string name) => name == Engine.s_activeScene ? GetActiveScene() : default(Scene);
		public static Scene GetSceneByBuildIndex(int index) => new Scene { m_name = NameOf(index) };
		public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName, false);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestScene(sceneName, false);
		public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(NameOf(sceneBuildIndex), false);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Engine.RequestScene(NameOf(sceneBuildIndex), false);
		public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestScene(sceneName, true);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.RequestScene(sceneName, true);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.RequestScene(NameOf(sceneBuildIndex), true);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Engine.RequestScene(NameOf(sceneBuildIndex), true);
		public static AsyncOperation UnloadSceneAsync(string sceneName) { var op = new AsyncOperation(); op.Finish(); return op; }
		public static void MoveGameObjectToScene(GameObject go, Scene scene) { }
	}
}
