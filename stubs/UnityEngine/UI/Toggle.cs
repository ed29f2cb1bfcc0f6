// Stand-in for Unity's uGUI Toggle: isOn raises onValueChanged when it changes; a click flips it; a ToggleGroup keeps its members exclusive.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[System.Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool m_IsOn;
		[SerializeField] private ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group == null) return;
				m_Group.RegisterToggle(this);
				if (m_IsOn) m_Group.NotifyToggleOn(this);
			}
		}

		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			// The last toggle on in a group that may not be switched off stays on.
			if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.AnyTogglesOnExcept(this)) return;
			m_IsOn = value;
			if (m_IsOn && m_Group != null) m_Group.NotifyToggleOn(this, sendCallback);
			if (sendCallback && onValueChanged != null) onValueChanged.Invoke(m_IsOn);
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			InternalToggle();
		}

		protected override void OnEnable() { base.OnEnable(); if (m_Group != null) m_Group.RegisterToggle(this); }
		protected override void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); base.OnDisable(); }
	}
}
