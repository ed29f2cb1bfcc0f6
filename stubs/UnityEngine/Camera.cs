// Stand-in for Unity's Camera, Canvas, CanvasGroup, CanvasRenderer and RectTransformUtility (no rendering here): orthographic screen/world math on a 1280x720 screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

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
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		public bool allowHDR, allowMSAA;
		public bool useOcclusionCulling = true;
		float m_aspect = -1f;
		public float aspect { get { return m_aspect > 0 ? m_aspect : pixelRect.width / Math.Max(1f, pixelRect.height); } set { m_aspect = value; } }
		public void ResetAspect() { m_aspect = -1f; }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); } }
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;
		public float scaledPixelWidth => pixelWidth;
		public float scaledPixelHeight => pixelHeight;

		bool Usable => !m_destroyed && m_enabled && m_go != null && m_go.IsLive;
		public static Camera main
		{
			get
			{
				var live = s_all.Where(c => c.Usable).ToList();
				return live.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? live.FirstOrDefault();
			}
		}
		public static Camera current => main;
		public static Camera[] allCameras => s_all.Where(c => c.Usable).ToArray();
		public static int allCamerasCount => allCameras.Length;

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
		public Ray ScreenPointToRay(Vector3 s)
		{
			if (orthographic) { var p = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)); return new Ray(p, transform.forward); }
			var far = ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)); return new Ray(transform.position, far - transform.position);
		}
		public Ray ViewportPointToRay(Vector3 v) => ScreenPointToRay(ViewportToScreenPoint(v));
		public void Render() { }
		public void ResetWorldToCameraMatrix() { }
		public void ResetProjectionMatrix() { }
		public Matrix4x4 worldToCameraMatrix => transform.worldToLocalMatrix;
		public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public bool pixelPerfect { get; set; }
		public bool overridePixelPerfect { get; set; }
		public bool overrideSorting { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int renderOrder => sortingOrder;
		public float scaleFactor { get; set; } = 1f;
		public float referencePixelsPerUnit { get; set; } = 100f;
		public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
		public Canvas rootCanvas { get { Canvas c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
		public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
		public static event Action willRenderCanvases;
		public static void ForceUpdateCanvases() { willRenderCanvases?.Invoke(); }
	}
	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;
	}
	public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }
	public sealed class CanvasRenderer : Component
	{
		Color m_color = Color.white; float m_alpha = 1f;
		public void SetColor(Color c) { m_color = c; }
		public Color GetColor() => m_color;
		public void SetAlpha(float a) { m_alpha = a; }
		public float GetAlpha() => m_alpha;
		public bool cull { get; set; }
		public int materialCount { get; set; }
		public void SetMaterial(Material m, int index) { }
		public void SetMaterial(Material m, Texture t) { }
		public void SetTexture(Texture t) { }
		public void SetMesh(Mesh m) { }
		public void Clear() { }
		public int absoluteDepth => 0;
		public bool hasMoved => false;
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			if (rect == null) return false;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local)) return false;
			return rect.rect.Contains(local);
		}
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
			localPoint = rect.InverseTransformPoint(world); return true;
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
			if (cam != null) worldPoint.z = rect.position.z;
			return true;
		}
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos) => cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
		{
			var b = new Bounds(); bool first = true; var corners = new Vector3[4];
			foreach (var rt in child.GetComponentsInChildren<RectTransform>())
			{
				rt.GetWorldCorners(corners);
				foreach (var c in corners) { var l = root.InverseTransformPoint(c); if (first) { b = new Bounds(l, Vector3.zero); first = false; } else b.Encapsulate(l); }
			}
			return b;
		}
		public static Bounds CalculateRelativeRectTransformBounds(Transform trans) => CalculateRelativeRectTransformBounds(trans, trans);
		public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) => point;
		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;
		public static void FlipLayoutOnAxis(RectTransform rect, int axis, bool keepPositioning, bool recursive) { }
	}
}
