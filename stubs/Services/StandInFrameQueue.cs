// Stand-in helper shared by the service stand-ins (Photon, Google Play Games, store, alerts): runs queued work on the engine's next frame, and notices when the engine is reset (its frame count goes back) so per-run state is dropped.
using System;
using System.Collections.Generic;

internal static class StandInFrameQueue
{
	static readonly object _lock = new object();
	static List<Action> _pending = new List<Action>();
	static bool _hooked;
	static int _lastFrame;

	/// <summary>Raised (on the game thread) when EngineHost.Reset() was seen: the app starts over.</summary>
	public static event Action ResetDetected;

	/// <summary>Queues an action for the next frame (after Update). Safe to call from any thread.</summary>
	public static void Next(Action action)
	{
		if (action == null) return;
		bool reset;
		lock (_lock)
		{
			reset = _CheckReset();
			_pending.Add(action);
			if (!_hooked)
			{
				_hooked = true;
				UnityEngine.EngineHost.OnFrame += _Run;
			}
		}
		if (reset) _RaiseReset();
	}

	// Must hold _lock. A frame count lower than the last one seen means the engine was reset: what was queued before is dropped.
	static bool _CheckReset()
	{
		int frame = UnityEngine.EngineHost.FrameCount;
		bool reset = frame < _lastFrame;
		if (reset) _pending.Clear();
		_lastFrame = frame;
		return reset;
	}

	/// <summary>Checks for an engine reset now (stand-ins call it before using per-run state).</summary>
	public static void CheckReset()
	{
		bool reset;
		lock (_lock) reset = _CheckReset();
		if (reset) _RaiseReset();
	}

	static void _RaiseReset()
	{
		if (ResetDetected != null) ResetDetected();
	}

	static void _Run()
	{
		List<Action> run;
		bool reset;
		lock (_lock)
		{
			reset = _CheckReset();
			run = _pending;
			_pending = new List<Action>();
		}
		if (reset) _RaiseReset();
		foreach (var action in run)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError(e.ToString());
			}
		}
	}
}
