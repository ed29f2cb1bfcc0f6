// Stand-in for Unity's uGUI Button: a click on an active, interactable button raises onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : Selectable, IPointerClickHandler
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { if (m_OnClick == null) m_OnClick = new ButtonClickedEvent(); return m_OnClick; }
			set { m_OnClick = value; }
		}

		private void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// A null eventData counts as a left click here; Unity reads its button and throws.
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}
	}
}
