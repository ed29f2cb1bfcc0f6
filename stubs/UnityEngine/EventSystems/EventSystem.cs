// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: keeps the current event system (no input modules, no raycasts).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

		public static EventSystem current { get { return s_Systems.Count > 0 ? s_Systems[0] : null; } }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { }

		protected override void OnEnable() { base.OnEnable(); if (!s_Systems.Contains(this)) s_Systems.Add(this); }
		protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }
	}
}
