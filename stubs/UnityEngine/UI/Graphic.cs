// Stand-in for Unity's uGUI Graphic, MaskableGraphic and VertexHelper: colour kept, the mesh is a plain vertex list (nothing draws).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		/// <summary>Whether a pointer at sp hits this graphic; the stand-in has no layout, so an active graphic is hit.</summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled; }

		/// <summary>The base graphic is one quad of its colour.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			vh.AddVert(new Vector3(0f, 0f, 0f), color, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(0f, 1f, 0f), color, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(1f, 1f, 0f), color, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(1f, 0f, 0f), color, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class VertexHelper : System.IDisposable
	{
		private readonly List<Vector3> m_Positions = new List<Vector3>();
		private readonly List<Color> m_Colors = new List<Color>();
		private readonly List<Vector2> m_Uv0 = new List<Vector2>();
		private readonly List<int> m_Indices = new List<int>();

		public void Clear() { m_Positions.Clear(); m_Colors.Clear(); m_Uv0.Clear(); m_Indices.Clear(); }
		public void AddVert(Vector3 position, Color color, Vector2 uv0) { m_Positions.Add(position); m_Colors.Add(color); m_Uv0.Add(uv0); }
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
		public void Dispose() { Clear(); }
	}
}
