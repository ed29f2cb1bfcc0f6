// Stand-in host hook for Unity's pointer input module: delivers one click (down, up, click) on exactly one GameObject, as a touch on it would.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class PointerInput
	{
		/// <summary>
		/// Clicks go: an active, interactable Button raises onClick; an active, interactable Toggle flips
		/// isOn; then the EventTrigger entries of type PointerDown, PointerUp and PointerClick run in that
		/// order; then every other live component implementing IPointerDown/Up/ClickHandler gets its call,
		/// in the same order. Answers whether anything handled it. An inactive go gets nothing.
		/// </summary>
		public static bool Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			Vector3 p = go.transform.position;
			var data = new PointerEventData(EventSystem.current)
			{
				button = PointerEventData.InputButton.Left, pointerId = -1, position = new Vector2(p.x, p.y),
				pressPosition = new Vector2(p.x, p.y), clickCount = 1, clickTime = Time.unscaledTime,
				pointerEnter = go, pointerPress = go, rawPointerPress = go, eligibleForClick = true
			};
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(go, data);
			bool handled = false;

			Button button = go.GetComponent<Button>();
			if (button != null && button.IsActive() && button.IsInteractable()) { Run(() => button.onClick.Invoke()); handled = true; }
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null && toggle.IsActive() && toggle.IsInteractable()) { Run(() => toggle.isOn = !toggle.isOn); handled = true; }

			List<EventTrigger> triggers = ExecuteEvents.GetHandlers<EventTrigger>(go);
			foreach (EventTriggerType id in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick })
				foreach (EventTrigger t in triggers)
					if (t != null && t.triggers.Exists(e => e != null && e.eventID == id)) { handled = true; Run(() => t.Execute(id, data)); }

			handled |= Send<IPointerDownHandler>(go, data, ExecuteEvents.pointerDownHandler);
			handled |= Send<IPointerUpHandler>(go, data, ExecuteEvents.pointerUpHandler);
			handled |= Send<IPointerClickHandler>(go, data, ExecuteEvents.pointerClickHandler);
			return handled;
		}

		// As in Unity's event system, an exception in a handler is logged and the click goes on.
		private static void Run(System.Action a)
		{
			try { a(); }
			catch (System.Exception e) { Debug.LogException(e); }
		}

		// The stand-in's own Selectables and EventTriggers were served above.
		private static bool Send<T>(GameObject go, PointerEventData data, ExecuteEvents.EventFunction<T> f) where T : IEventSystemHandler
		{
			bool any = false;
			foreach (T h in ExecuteEvents.GetHandlers<T>(go))
			{
				if (h is Selectable || h is EventTrigger) continue;
				if (go == null || !go.activeInHierarchy) break;
				Run(() => f(h, data));
				any = true;
			}
			return any;
		}
	}
}
