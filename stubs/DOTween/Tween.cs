// Stand-in for DOTween's tween objects (DG.Tweening.Tween, Tweener, Sequence, Ease, LoopType): a tween moves a value over its duration with the loop (EngineHost.OnFrame, Time.deltaTime or unscaled time after SetUpdate(true)), with delay, ease, loops, relative values and OnStart/OnUpdate/OnComplete callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
	}

	public enum LoopType { Restart, Yoyo, Incremental }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }
	public enum RotateMode { Fast, FastBeyond360 }

	public abstract class Tween
	{
		public object target;
		public float timeScale = 1f;
		public TweenCallback onUpdate, onComplete;
		internal TweenCallback onStart;

		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = DOTween.defaultEaseType;
		internal bool isRelative;
		internal bool isIndependentUpdate = DOTween.defaultTimeScaleIndependent;
		internal bool autoKill = DOTween.defaultAutoKill;

		internal bool active = true;
		internal bool playing = DOTween.defaultAutoPlay != AutoPlay.None;
		internal bool started;
		internal bool completed;
		internal bool delayDone;
		internal float delayElapsed;
		internal float position;      // seconds played, all loops, without the delay
		internal Sequence parent;

		internal Tween() { }

		// --- what each kind does ---------------------------------------------------------
		/// <summary>Called once when the tween first starts (after its delay): takes the start values.</summary>
		internal virtual void Startup() { }
		/// <summary>Puts the value at eased fraction <paramref name="easedT"/> of loop <paramref name="loopIndex"/>.</summary>
		internal abstract void Apply(float easedT, int loopIndex);
		/// <summary>Seconds of one loop.</summary>
		internal virtual float LoopDuration { get { return duration; } }

		// --- control ------------------------------------------------------------------------
		public bool IsActive() { return active; }
		public int CompletedLoops() { float d = LoopDuration; return d > 0f ? (int)(position / d) : (completed ? 1 : 0); }

		/// <summary>Seconds of the tween, all loops (infinite loops answer +Infinity), without the delay.</summary>
		public float Duration(bool includeLoops = true)
		{
			float d = LoopDuration;
			if (!includeLoops) return d;
			return loops < 0 ? float.PositiveInfinity : d * Math.Max(1, loops);
		}

		public void Play()
		{
			if (!active) return;
			if (!playing) playing = true;
		}

		public void Pause()
		{
			if (!active) return;
			if (playing) playing = false;
		}

		/// <summary>Jumps to the end and completes (an infinitely looping tween goes to the end of its current loop).</summary>
		public void Complete(bool withCallbacks)
		{
			if (!active || completed) return;
			float end = loops < 0 ? (CompletedLoops() + 1) * LoopDuration : Duration(true);
			delayDone = true;
			if (loops < 0) { SetPosition(end, withCallbacks); FinishNow(); }
			else SetPosition(end, true);
		}

		/// <summary>Stops the tween for good (with <paramref name="complete"/>, first jumps to its end).</summary>
		public void Kill(bool complete = false)
		{
			if (!active) return;
			if (complete) Complete(true);
			if (!active) return;
			active = false;
			playing = false;
			TweenManager.Remove(this);
			OnKilled();
		}

		internal virtual void OnKilled() { }

		// --- stepping -----------------------------------------------------------------------
		/// <summary>One frame of a top-level tween: the delay first, then the position.</summary>
		internal void Step(float dt)
		{
			if (!active || !playing || completed) return;
			dt *= timeScale * DOTween.timeScale;
			if (!delayDone)
			{
				delayElapsed += dt;
				if (delayElapsed < delay) return;
				dt = delayElapsed - delay;
				delayDone = true;
			}
			SetPosition(position + dt, true);
		}

		/// <summary>Puts the tween at <paramref name="to"/> seconds (all loops), raising the callbacks passed on the way.</summary>
		internal void SetPosition(float to, bool withCallbacks)
		{
			if (!active) return;
			if (!started)
			{
				started = true;
				try { Startup(); }
				catch (Exception e) { if (SafeKill(e)) return; throw; }
				if (withCallbacks && onStart != null) onStart();
				if (!active) return;
			}
			float loopDuration = LoopDuration;
			float total = Duration(true);
			float from = position;
			bool reachesEnd = loops >= 0 && to >= total;
			if (reachesEnd) to = total;
			else completed = false;
			position = to;

			int loopIndex;
			float t;
			if (loopDuration <= 0f)
			{
				loopIndex = loops < 0 ? 0 : Math.Max(1, loops) - 1;
				t = 1f;
				reachesEnd = loops >= 0;
				if (loops < 0) reachesEnd = true;
			}
			else if (reachesEnd)
			{
				loopIndex = Math.Max(1, loops) - 1;
				t = 1f;
			}
			else
			{
				loopIndex = (int)(to / loopDuration);
				t = (to - loopIndex * loopDuration) / loopDuration;
			}
			float shown = t;
			if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) shown = 1f - t;
			try { Apply(EaseCurves.Evaluate(ease, shown), loopType == LoopType.Incremental ? loopIndex : 0); }
			catch (Exception e) { if (SafeKill(e)) return; throw; }

			if (!withCallbacks) { if (reachesEnd) completed = true; return; }
			if (onUpdate != null) onUpdate();
			if (!active) return;
			if (reachesEnd && !completed && active)
			{
				FinishNow();
			}
		}

		void FinishNow()
		{
			completed = true;
			playing = false;
			if (onComplete != null) onComplete();
			if (autoKill && parent == null && active) Kill();
		}

		// A target that was destroyed (or a setter that throws for it) ends the tween quietly, as the safe mode does.
		bool SafeKill(Exception e)
		{
			if (!DOTween.useSafeMode) return false;
			string n = e.GetType().Name;
			if (e is NullReferenceException || n.StartsWith("Missing") || n.StartsWith("Unassigned"))
			{
				Kill();
				return true;
			}
			return false;
		}

		internal bool TargetIsGone()
		{
			var o = target as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}
	}

	/// <summary>A tween of one value from its start to an end.</summary>
	public abstract class Tweener : Tween
	{
		internal Tweener() { }
	}

	/// <summary>Tween of a value of type T through a getter and a setter.</summary>
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly Func<T> getter;
		readonly Action<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		readonly Func<T, T, T> subtract;
		T startValue, endValue, changeValue, endInput;

		internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration,
			Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> subtract)
		{
			this.getter = getter;
			this.setter = setter;
			this.endInput = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
			this.subtract = subtract;
		}

		internal override void Startup()
		{
			T current = getter();
			T end = isRelative ? add(current, endInput) : endInput;
			startValue = current; endValue = end;
			changeValue = subtract(endValue, startValue);
		}

		internal override void Apply(float easedT, int loopIndex)
		{
			T s = startValue, e = endValue;
			for (int i = 0; i < loopIndex; i++) { s = add(s, changeValue); e = add(e, changeValue); }
			setter(lerp(s, e, easedT));
		}
	}

	public sealed class Sequence : Tween
	{
		internal sealed class Item
		{
			public float start;
			public Tween tween;
		}

		internal readonly List<Item> items = new List<Item>();
		float lastAppendStart;

		internal Sequence() { ease = Ease.Linear; }

		internal override float LoopDuration
		{
			get
			{
				float d = 0f;
				foreach (Item it in items)
				{
					float end = it.start + (it.tween == null ? 0f : it.tween.delay + it.tween.Duration(true));
					if (!float.IsInfinity(end) && end > d) d = end;
				}
				return d;
			}
		}

		internal void Add(float at, Tween t)
		{
			if (t == null) return;
			if (t.parent != null || !t.active) return;
			TweenManager.Remove(t);
			t.parent = this;
			t.playing = true;
			items.Add(new Item { start = at, tween = t });
		}

		internal float AppendStart() { return LoopDuration; }
		internal float LastAppendStart { get { return lastAppendStart; } set { lastAppendStart = value; } }

		internal override void Apply(float easedT, int loopIndex)
		{
			float d = LoopDuration;
			float t = easedT * d;
			Item[] all = items.ToArray();
			// Tweens not reached yet go back to their start first, the last one first, so that the
			// ones reached (applied after, in order) leave the values they set.
			for (int i = all.Length - 1; i >= 0; i--)
			{
				Tween c = all[i].tween;
				if (c == null || !c.active || !c.started) continue;
				if (t - all[i].start - c.delay < 0f) c.SetPosition(0f, false);
			}
			foreach (Item it in all)
			{
				if (it.tween != null)
				{
					Tween c = it.tween;
					if (!c.active) continue;
					float local = t - it.start - c.delay;
					if (local < 0f) continue;
					c.delayDone = true;
					c.SetPosition(local, true);
				}
			}
		}

		internal override void OnKilled()
		{
			foreach (Item it in items) if (it.tween != null && it.tween.active) it.tween.Kill();
		}
	}

	/// <summary>Runs the top-level tweens once per frame of the loop.</summary>
	internal static class TweenManager
	{
		static readonly List<Tween> tweens = new List<Tween>();

		static int lastSeenFrame;

		internal static void Add(Tween t)
		{
			// Subscribing again each time keeps one subscription even if the host cleared the event.
			EngineHost.OnFrame -= Tick;
			EngineHost.OnFrame += Tick;
			DropIfEngineReset();
			tweens.Add(t);
		}

		// EngineHost.Reset() starts the frame count again: tweens made before it belong to objects
		// that are gone, so they are dropped (without callbacks).
		static void DropIfEngineReset()
		{
			int frame = Time.frameCount;
			if (frame < lastSeenFrame) Clear();
			lastSeenFrame = frame;
		}

		internal static void Remove(Tween t) { tweens.Remove(t); }

		internal static IEnumerable<Tween> All { get { return tweens.ToArray(); } }

		static void Tick()
		{
			DropIfEngineReset();
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active) { tweens.Remove(t); continue; }
				try
				{
					if (t.TargetIsGone() && DOTween.useSafeMode) { t.Kill(); continue; }
					t.Step(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
				}
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void Clear()
		{
			foreach (Tween t in tweens.ToArray()) { t.active = false; t.playing = false; }
			tweens.Clear();
		}
	}

	/// <summary>The ease curves: f(0) = 0, f(1) = 1.</summary>
	internal static class EaseCurves
	{
		const float PI = (float)Math.PI;

		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			switch (ease)
			{
				case Ease.Unset:
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * PI / 2f);
				case Ease.OutSine: return (float)Math.Sin(t * PI / 2f);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(PI * t) - 1f);
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: return 1f - Pow(1f - t, 3);
				case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * Pow(1f - t, 3);
				case Ease.InQuart: return Pow(t, 4);
				case Ease.OutQuart: return 1f - Pow(1f - t, 4);
				case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(1f - t, 4);
				case Ease.InQuint: return Pow(t, 5);
				case Ease.OutQuint: return 1f - Pow(1f - t, 5);
				case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - 16f * Pow(1f - t, 5);
				case Ease.InExpo: return (float)Math.Pow(2, 10 * (t - 1));
				case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo: return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
				case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
				case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
				case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * t * t)) : 0.5f * ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
				case Ease.InBack: { const float s = 1.70158f; return t * t * ((s + 1f) * t - s); }
				case Ease.OutBack: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
				case Ease.InOutBack:
				{
					const float s = 1.70158f * 1.525f;
					float u = t * 2f;
					if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
					u -= 2f;
					return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
				}
				case Ease.InElastic: return -(float)Math.Pow(2, 10 * (t - 1)) * (float)Math.Sin((t - 1.075f) * (2f * PI) / 0.3f);
				case Ease.OutElastic: return (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - 0.075f) * (2f * PI) / 0.3f) + 1f;
				case Ease.InOutElastic:
					return t < 0.5f
						? -0.5f * (float)Math.Pow(2, 20 * t - 10) * (float)Math.Sin((20 * t - 11.125f) * (2f * PI) / 4.5f)
						: (float)Math.Pow(2, -20 * t + 10) * (float)Math.Sin((20 * t - 11.125f) * (2f * PI) / 4.5f) * 0.5f + 1f;
				case Ease.InBounce: return 1f - OutBounce(1f - t);
				case Ease.OutBounce: return OutBounce(t);
				case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) * 0.5f : OutBounce(2f * t - 1f) * 0.5f + 0.5f;
				default: return t;
			}
		}

		static float Pow(float v, int n) { float r = 1f; for (int i = 0; i < n; i++) r *= v; return r; }

		static float OutBounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d) return n * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
