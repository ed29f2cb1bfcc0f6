// Stand-in for Unity's uGUI Selectable: the interactable flag and target graphic shared by Button, Toggle and Slider (no transitions or navigation).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public virtual bool IsInteractable() { return m_Interactable; }
	}
}
