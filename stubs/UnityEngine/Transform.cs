// Stand-in for Unity's Transform and RectTransform (no engine here): a parent/child tree with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		public bool hasChanged { get; set; }

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent)) return;
			for (var t = p; t != null; t = t.m_parent) if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: can't parent a transform to itself or its child"); return; }
			var go = m_go;
			bool before = go.IsLive;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null)
			{
				p.m_children.Add(this);
				if (p.m_go.m_asset && !go.m_asset) Engine.MakeAsset(go);
			}
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				if (p != null) { var ps = p.lossyScale; m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
				else m_localScale = ws;
			}
			hasChanged = true;
			Engine.OnLiveChanged(go, before);
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

		public Vector3 TransformPoint(Vector3 p)
		{
			var l = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent == null ? l : m_parent.TransformPoint(l);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var l = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			l = Quaternion.Inverse(m_localRotation) * (l - m_localPosition);
			return new Vector3(Div(l.x, m_localScale.x), Div(l.y, m_localScale.y), Div(l.z, m_localScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Translate(Vector3 t) => Translate(t, Space.Self);
		public void Translate(Vector3 t, Space relativeTo) { if (relativeTo == Space.World) position += t; else position += TransformDirection(t); }
		public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
		public void Rotate(Vector3 euler, Space relativeTo)
		{
			var q = Quaternion.Euler(euler);
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform cur = this;
			foreach (var seg in n.Split('/'))
			{
				if (seg.Length == 0) continue;
				Transform next = null;
				foreach (var c in cur.m_children) if (c.m_go.name == seg && !c.m_destroyed) { next = c; break; }
				// A missing segment under a placeholder object is created here rather than ending
				// the search; Unity's Transform.Find gives null for any segment it cannot match.
				if (next == null)
				{
					if (!cur.m_go.isPlaceholder) return null;
					next = Engine.MakePlaceholder(seg, cur).transform;
				}
				cur = next;
			}
			return cur;
		}
		[Obsolete] public Transform FindChild(string n) => Find(n);
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (ReferenceEquals(t, p)) return true; return false; }
		public void SetSiblingIndex(int index)
		{
			// A root transform is left in place here, while Unity also reorders root objects
			// within their scene.
			if (m_parent == null) return;
			var l = m_parent.m_children; l.Remove(this); index = Mathf.Clamp(index, 0, l.Count); l.Insert(index, this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		/// <summary>
		/// This enumerates a copy of the child list taken when the loop starts, so children added
		/// or removed during the loop do not change it; Unity's enumerator reads the children by
		/// index as it goes.
		/// </summary>
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
	}

	public sealed class RectTransform : Transform
	{
		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f), m_sizeDelta = new Vector2(100f, 100f);
		Rect ParentRect => m_parent is RectTransform pr ? pr.rect : new Rect(0, 0, 0, 0);
		Vector2 AnchorRef { get { var r = ParentRect; var a = new Vector2(m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x, m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y); return new Vector2(r.x + a.x * r.width, r.y + a.y * r.height); } }
		public Vector2 anchoredPosition
		{
			get { var r = AnchorRef; return new Vector2(m_localPosition.x - r.x, m_localPosition.y - r.y); }
			set { var r = AnchorRef; localPosition = new Vector3(value.x + r.x, value.y + r.y, m_localPosition.z); }
		}
		public Rect rect
		{
			get
			{
				var cv = m_go.GetComponent<Canvas>();
				if (cv != null && cv.renderMode != RenderMode.WorldSpace && !(m_parent is RectTransform))
					return new Rect(-m_pivot.x * Screen.width, -m_pivot.y * Screen.height, Screen.width, Screen.height);
				var pr = ParentRect;
				var size = new Vector2(m_sizeDelta.x + pr.width * (m_anchorMax.x - m_anchorMin.x), m_sizeDelta.y + pr.height * (m_anchorMax.y - m_anchorMin.y));
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
			set { var d = value - offsetMax; m_sizeDelta += d; anchoredPosition += Vector2.Scale(d, m_pivot); }
		}
		internal void CopyRect(RectTransform o) { m_anchorMin = o.m_anchorMin; m_anchorMax = o.m_anchorMax; m_pivot = o.m_pivot; m_sizeDelta = o.m_sizeDelta; }
	}
}
