// Stand-in for Unity's uGUI ToggleGroup: at most one member Toggle is on; with allowSwitchOff false the last one on stays on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;
		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void RegisterToggle(Toggle toggle) { if (toggle != null && !m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

		/// <summary>Turns every other member off (raising their onValueChanged when asked).</summary>
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			if (toggle == null || !m_Toggles.Contains(toggle)) RegisterToggle(toggle);
			bool allow = m_AllowSwitchOff;
			m_AllowSwitchOff = true; // lets the others go off while this one is on
			try
			{
				foreach (Toggle t in m_Toggles.ToArray())
				{
					if (t == null || t == toggle) continue;
					if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
				}
			}
			finally { m_AllowSwitchOff = allow; }
		}

		internal bool AnyTogglesOnExcept(Toggle toggle) { return m_Toggles.Any(t => t != null && t != toggle && t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t != null && t.isOn); }
	}
}
