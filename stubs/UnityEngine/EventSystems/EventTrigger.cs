// Stand-in for Unity's UnityEngine.EventSystems.EventTrigger: a list of (event type, callback) entries run when that event reaches the object.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType
	{
		PointerDown = 2, PointerUp = 3, PointerClick = 4
	}

	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		[System.Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[System.Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] private List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; }
			set { m_Delegates = value; }
		}

		/// <summary>Runs every entry of the given type in list order; answers how many ran.</summary>
		public int Execute(EventTriggerType id, BaseEventData eventData)
		{
			int n = 0;
			foreach (Entry e in triggers.ToArray())
			{
				if (e == null || e.eventID != id || e.callback == null) continue;
				e.callback.Invoke(eventData);
				n++;
			}
			return n;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
	}
}
