// Stand-in for Unity's Camera and Canvas (no rendering here): orthographic screen/world math on a 1280x720 screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal static readonly List<Camera> s_all = new List<Camera>();
		[NonSerialized] internal bool m_registered;
		internal void Register() { if (!m_registered) { m_registered = true; s_all.Add(this); } }
		internal void Unregister() { m_registered = false; s_all.Remove(this); }
		internal static void ResetAll() { s_all.Clear(); }

		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public Rect rect = new Rect(0, 0, 1, 1);
		float m_aspect = -1f;
		public float aspect { get { return m_aspect > 0 ? m_aspect : pixelRect.width / Math.Max(1f, pixelRect.height); } set { m_aspect = value; } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); } }

		bool Usable => !m_destroyed && m_enabled && m_go != null && m_go.IsLive;
		public static Camera main
		{
			get
			{
				var live = s_all.Where(c => c.Usable).ToList();
				// When no usable camera is tagged MainCamera, this falls back to the first usable
				// camera; Unity's Camera.main returns null in that case.
				return live.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? live.FirstOrDefault();
			}
		}

		float HalfH => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfH, hw = hh * aspect;
			float dist = orthographic ? v.z : v.z;
			Vector3 local = orthographic ? new Vector3((v.x * 2f - 1f) * hw, (v.y * 2f - 1f) * hh, v.z) : new Vector3((v.x * 2f - 1f) * hw * dist, (v.y * 2f - 1f) * hh * dist, dist);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float hh = HalfH, hw = hh * aspect;
			if (orthographic) return new Vector3(local.x / hw * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
			float z = local.z == 0 ? 1e-6f : local.z;
			return new Vector3(local.x / (hw * z) * 0.5f + 0.5f, local.y / (hh * z) * 0.5f + 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(v.x * r.width + r.x, v.y * r.height + r.y, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public bool pixelPerfect { get; set; }
	}
}
