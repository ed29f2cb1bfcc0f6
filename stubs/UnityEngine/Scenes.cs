// Stand-in for Unity's UnityEngine.SceneManagement (no scene files here): scenes are set-ups registered with EngineHost.RegisterScene.
using System;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scenes count as equal here when their names match, unlike Unity, which compares scene
	/// handles.
	/// </summary>
	public struct Scene : IEquatable<Scene>
	{
		internal string m_name;
		public string name => m_name ?? "";
		public static bool operator ==(Scene a, Scene b) => a.m_name == b.m_name;
		public static bool operator !=(Scene a, Scene b) => a.m_name != b.m_name;
		public bool Equals(Scene o) => m_name == o.m_name;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => (m_name ?? "").GetHashCode();
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { m_name = Engine.s_activeScene ?? "" };
	}
}
