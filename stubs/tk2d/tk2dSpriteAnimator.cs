// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimationClip/Frame): clips play frame by frame with the loop (Time.deltaTime, frames/fps long), looped ones wrap, the others stop on the last frame and raise AnimationCompleted.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public int spriteId;
	public bool triggerEvent;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }

	/// <summary>Stand-in only: frames and rate of a clip that has no art here (10 frames at 10 fps: one second).</summary>
	public static int PlaceholderFrameCount = 10;
	public static float PlaceholderFps = 10f;

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public int loopStart;
	public WrapMode wrapMode = WrapMode.Once;

	public tk2dSpriteAnimationClip() { }

	/// <summary>A blank clip with the placeholder frame count and rate.</summary>
	public static tk2dSpriteAnimationClip Placeholder(string name, WrapMode wrapMode)
	{
		var clip = new tk2dSpriteAnimationClip();
		clip.name = name ?? "";
		clip.fps = PlaceholderFps;
		clip.wrapMode = wrapMode;
		clip.frames = new tk2dSpriteAnimationFrame[PlaceholderFrameCount];
		for (int i = 0; i < clip.frames.Length; i++) clip.frames[i] = new tk2dSpriteAnimationFrame { spriteId = i };
		return clip;
	}

	public bool Empty { get { return frames == null || frames.Length == 0; } }
	public override string ToString() { return name; }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public bool playAutomatically;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	// Clips made for names the library lacks (there is no art here).
	readonly List<tk2dSpriteAnimationClip> _placeholderClips = new List<tk2dSpriteAnimationClip>();
	tk2dSpriteAnimationClip _currentClip;
	float _clipTime;      // in frames
	float _clipFps = -1f; // frames per second of the current play
	int _frame = -1;
	bool _playing;
	bool _paused;

	public tk2dBaseSprite Sprite
	{
		get
		{
			tk2dBaseSprite s = GetComponent<tk2dBaseSprite>();
			if (s == null) s = gameObject.AddComponent<tk2dSprite>();
			return s;
		}
	}

	/// <summary>A blank placeholder clip.</summary>
	public tk2dSpriteAnimationClip DefaultClip
	{
		get
		{
			return FindPlaceholder("", true);
		}
	}

	public bool Playing { get { return _playing; } }
	public float ClipFps { get { return _clipFps > 0f ? _clipFps : (_currentClip != null ? _currentClip.fps : 0f); } set { _clipFps = value; } }

	public bool IsPlaying(string name) { return _playing && _currentClip != null && _currentClip.name == name; }

	/// <summary>The clip by name; a blank placeholder clip.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return FindPlaceholder(name, true);
	}

	tk2dSpriteAnimationClip FindPlaceholder(string name, bool create)
	{
		foreach (var c in _placeholderClips) if (c.name == name) return c;
		if (!create) return null;
		var clip = tk2dSpriteAnimationClip.Placeholder(name, tk2dSpriteAnimationClip.WrapMode.Once);
		_placeholderClips.Add(clip);
		return clip;
	}

	void Start()
	{
		if (playAutomatically && !_playing) Play(DefaultClip);
	}

	public void Play() { Play(_currentClip ?? DefaultClip); }
	public void Play(string name) { Play(GetClipByName(name)); }
	public void Play(tk2dSpriteAnimationClip clip) { Play(clip, 0f, -1f); }

	/// <summary>Plays the clip from <paramref name="clipStartTime"/> seconds; the clip already playing is left as it is.</summary>
	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		if (clip == null) return;
		if (_playing && !_paused && clip == _currentClip && overrideFps <= 0f) return;
		StartClip(clip, overrideFps, clipStartTime * (overrideFps > 0f ? overrideFps : clip.fps));
	}

	void StartClip(tk2dSpriteAnimationClip clip, float overrideFps, float startFrameTime)
	{
		_currentClip = clip;
		_clipFps = overrideFps;
		_clipTime = Mathf.Max(0f, startFrameTime);
		_playing = true;
		_paused = false;
		_frame = -1;
		if (clip.Empty || clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single)
		{
			ShowFrame(0, true);
			if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single || clip.Empty) Finish();
			return;
		}
		ShowFrame(FrameAt(_clipTime), true);
	}

	public void Stop()
	{
		_playing = false;
		_paused = false;
	}

	/// <summary>Shows frame <paramref name="currFrame"/> of the current clip (or the default one); playing goes on from there.</summary>
	public void SetFrame(int currFrame) { SetFrame(currFrame, true); }

	public void SetFrame(int currFrame, bool triggerEvent)
	{
		if (_currentClip == null) _currentClip = DefaultClip;
		if (_currentClip == null || _currentClip.Empty) return;
		int count = _currentClip.frames.Length;
		int f = ((currFrame % count) + count) % count;
		_clipTime = f;
		ShowFrame(f, triggerEvent);
	}

	void ShowFrame(int frame, bool triggerEvent)
	{
		if (_currentClip == null || _currentClip.Empty) { _frame = frame; return; }
		bool changed = frame != _frame;
		_frame = frame;
		tk2dSpriteAnimationFrame f = _currentClip.frames[frame];
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null && f != null) sprite.spriteId = f.spriteId;
		if (changed && triggerEvent && f != null && f.triggerEvent && AnimationEventTriggered != null)
			AnimationEventTriggered(this, _currentClip, frame);
	}

	// Frame shown at a play time (in frames), by the clip's wrap mode.
	int FrameAt(float time)
	{
		int count = _currentClip.frames.Length;
		int t = (int)time;
		switch (_currentClip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Loop:
			case tk2dSpriteAnimationClip.WrapMode.RandomLoop:
				return t % count;
			case tk2dSpriteAnimationClip.WrapMode.LoopSection:
			{
				int start = Mathf.Clamp(_currentClip.loopStart, 0, count - 1);
				if (t < start) return t;
				return start + (t - start) % (count - start);
			}
			case tk2dSpriteAnimationClip.WrapMode.PingPong:
			{
				if (count == 1) return 0;
				int period = 2 * count - 2;
				int p = t % period;
				return p < count ? p : period - p;
			}
			case tk2dSpriteAnimationClip.WrapMode.RandomFrame:
				return _frame < 0 ? UnityEngine.Random.Range(0, count) : _frame;
			default:
				return t < count ? t : count - 1;
		}
	}

	bool IsLooping
	{
		get
		{
			var w = _currentClip.wrapMode;
			return w == tk2dSpriteAnimationClip.WrapMode.Loop || w == tk2dSpriteAnimationClip.WrapMode.LoopSection
				|| w == tk2dSpriteAnimationClip.WrapMode.PingPong || w == tk2dSpriteAnimationClip.WrapMode.RandomLoop;
		}
	}

	void LateUpdate()
	{
		UpdateAnimation(Time.deltaTime);
	}

	/// <summary>Advances the playing clip by <paramref name="deltaTime"/> seconds.</summary>
	public void UpdateAnimation(float deltaTime)
	{
		if (!_playing || _paused || _currentClip == null || _currentClip.Empty) return;
		float fps = ClipFps;
		if (fps <= 0f) return;
		_clipTime += deltaTime * fps;
		int count = _currentClip.frames.Length;
		if (!IsLooping && _clipTime >= count)
		{
			ShowFrame(count - 1, true);
			Finish();
			return;
		}
		if (_currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomLoop && (int)_clipTime != (int)(_clipTime - deltaTime * fps))
		{
			ShowFrame(UnityEngine.Random.Range(0, count), true);
			return;
		}
		ShowFrame(FrameAt(_clipTime), true);
	}

	void Finish()
	{
		_playing = false;
		tk2dSpriteAnimationClip clip = _currentClip;
		if (AnimationCompleted != null) AnimationCompleted(this, clip);
	}
}
