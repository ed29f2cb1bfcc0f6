// Stand-in for the game's full-screen video plug-in (global VideoPlayer, with its event argument types): nothing is shown; playing raises the started events, then the finished events once the clip's time has passed.
using System;
using UnityEngine;

public class VideoStartedEventArgs : EventArgs
{
}

public class VideoFinishedEventArgs : EventArgs
{
}

/// <summary>Scene component that plays a video (on Start when playOnStart is set). Both event name pairs are raised on every play.</summary>
public class VideoPlayer : MonoBehaviour
{
	public static event EventHandler<VideoStartedEventArgs> StartedEvent;
	public static event EventHandler<VideoFinishedEventArgs> FinishedEvent;
	public static event EventHandler<VideoStartedEventArgs> VideoStartedEvent;
	public static event EventHandler<VideoFinishedEventArgs> VideoFinishedEvent;

	public string fileName = string.Empty;
	public bool playOnStart = true;
	/// <summary>Seconds the clip lasts (real time); 0 finishes on the next frame.</summary>
	public float duration;

	string _playing;
	float _left;
	bool _justStarted;

	void Start()
	{
		if (playOnStart) Play(fileName);
	}

	public void Play(string file)
	{
		if (_playing != null) Stop();
		_playing = file ?? string.Empty;
		_left = Mathf.Max(0f, duration);
		_justStarted = true;
		Debug.Log("[VideoPlayer] play " + _playing);
		var args = new VideoStartedEventArgs();
		if (StartedEvent != null) StartedEvent(this, args);
		if (VideoStartedEvent != null) VideoStartedEvent(this, args);
	}

	/// <summary>Ends the clip now, as a skip.</summary>
	public void Stop()
	{
		if (_playing != null) _Finish(true);
	}

	void Update()
	{
		if (_playing == null) return;
		// The clip runs at least until the next frame.
		if (_justStarted)
		{
			_justStarted = false;
			return;
		}
		if (_left > 0f)
		{
			_left -= Time.unscaledDeltaTime;
			if (_left > 0f) return;
		}
		_Finish(false);
	}

	void _Finish(bool skipped)
	{
		var file = _playing;
		_playing = null;
		Debug.Log("[VideoPlayer] finished " + file + (skipped ? " (skipped)" : ""));
		var args = new VideoFinishedEventArgs();
		if (FinishedEvent != null) FinishedEvent(this, args);
		if (VideoFinishedEvent != null) VideoFinishedEvent(this, args);
	}
}
