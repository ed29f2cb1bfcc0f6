// Stand-in for uniSWF's pumpkin.events (CEvent, MouseEvent, EventDispatcher): listeners by event type, Flash-style bubbling through display parents.
using System.Collections.Generic;

namespace pumpkin.events
{
	public delegate void EventDispatcherCallback(CEvent e);

	public class CEvent
	{
		public const string ENTER_FRAME = "enterFrame";
		public const string COMPLETE = "complete";

		public string type;
		public bool bubbles;
		public bool cancelable;
		public object target;
		internal bool stopped, stoppedNow;

		public CEvent(string type, bool bubbles = false, bool cancelable = false)
		{
			this.type = type; this.bubbles = bubbles; this.cancelable = cancelable;
		}

		/// <summary>Stops the event from going on to the parents (a button's handler keeps a click from reaching a screen-wide listener).</summary>
		public void cancel() { stopped = true; }
		public override string ToString() { return "[CEvent type=" + type + "]"; }
	}

	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_MOVE = "mouseMove";
		public const string MOUSE_LEAVE = "mouseLeave";

		// Position on the screen in pixels (stage units times the stage scale) and in the target's own units.
		public float stageX, stageY;

		public MouseEvent(string type, bool bubbles = true, bool cancelable = false) : base(type, bubbles, cancelable) { }
		public override string ToString() { return "[MouseEvent type=" + type + " stageX=" + stageX + " stageY=" + stageY + "]"; }
	}

	public class EventDispatcher
	{
		Dictionary<string, List<EventDispatcherCallback>> _listeners;

		public void addEventListener(string type, EventDispatcherCallback listener)
		{
			if (listener == null) return;
			if (_listeners == null) _listeners = new Dictionary<string, List<EventDispatcherCallback>>();
			List<EventDispatcherCallback> list;
			if (!_listeners.TryGetValue(type, out list)) _listeners[type] = list = new List<EventDispatcherCallback>();
			if (!list.Contains(listener)) list.Add(listener);
		}

		public void removeEventListener(string type, EventDispatcherCallback listener)
		{
			List<EventDispatcherCallback> list;
			if (_listeners != null && _listeners.TryGetValue(type, out list)) list.Remove(listener);
		}

		public bool hasEventListener(string type)
		{
			List<EventDispatcherCallback> list;
			return _listeners != null && _listeners.TryGetValue(type, out list) && list.Count > 0;
		}

		/// <summary>The next object up the bubbling chain (a display object's parent).</summary>
		protected virtual EventDispatcher bubbleParent { get { return null; } }

		/// <summary>Calls the listeners of the target, then (if the event bubbles) of each parent.</summary>
		public virtual bool dispatchEvent(CEvent e)
		{
			if (e == null) return false;
			if (e.target == null) e.target = this;
			e.stopped = e.stoppedNow = false;
			for (EventDispatcher node = this; node != null; node = node.bubbleParent)
			{
				node.Invoke(e);
				if (e.stopped || !e.bubbles) break;
			}
			return true;
		}

		void Invoke(CEvent e)
		{
			List<EventDispatcherCallback> list;
			if (_listeners == null || !_listeners.TryGetValue(e.type, out list) || list.Count == 0) return;
			foreach (EventDispatcherCallback cb in list.ToArray())
			{
				if (!list.Contains(cb)) continue;  // removed by an earlier listener of this dispatch
				cb(e);
				if (e.stoppedNow) break;
			}
		}
	}
}
