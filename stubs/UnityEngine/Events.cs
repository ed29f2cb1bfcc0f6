// Stand-in for Unity's UnityEngine.Events (no inspector here): UnityEvent holds runtime listeners and calls them in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal List<Delegate> m_calls = new List<Delegate>();
		internal List<Delegate> Calls => m_calls ?? (m_calls = new List<Delegate>());
		public void RemoveAllListeners() => Calls.Clear();
		internal void InvokeAll(Action<Delegate> call)
		{
			foreach (var d in Calls.ToArray())
			{
				// An exception in a listener is logged and the next listener still runs; Unity's
				// UnityEvent.Invoke lets the exception leave the call.
				try { call(d); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
	[Serializable] public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Calls.Add(call);
		public void Invoke() => InvokeAll(d => ((UnityAction)d)());
	}
	[Serializable] public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Calls.Add(call);
		public void Invoke(T0 a) => InvokeAll(d => ((UnityAction<T0>)d)(a));
	}
}
