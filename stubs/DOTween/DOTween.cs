// Stand-in for DOTween's entry points (DG.Tweening.DOTween, the setting and control extensions on tweens, the DO* shortcuts on Transform): made tweens run with the loop (see Tween.cs).
using System;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }

	public static class DOTween
	{
		public static bool useSafeMode = true;
		public static float timeScale = 1f;
		public static Ease defaultEaseType = Ease.OutQuad;
		public static LoopType defaultLoopType = LoopType.Restart;
		public static bool defaultAutoKill = true;
		public static AutoPlay defaultAutoPlay = AutoPlay.All;
		public static bool defaultTimeScaleIndependent = false;

		/// <summary>
		/// This stub only applies useSafeMode and returns nothing. DOTween's Init also applies
		/// recycleAllByDefault and logBehaviour and returns a settings object.
		/// </summary>
		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			if (useSafeMode.HasValue) DOTween.useSafeMode = useSafeMode.Value;
		}

		// --- value tweens through a getter and a setter -----------------------------------------
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => a - b);
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b, (a, b) => a - b);
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, TweenMath.Lerp, TweenMath.Add, TweenMath.Sub);
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Make(getter, setter, endValue, duration, TweenMath.Lerp, TweenMath.Add, TweenMath.Sub);
		}

		/// <summary>A "virtual" tween: calls the setter with values from <paramref name="startValue"/> to <paramref name="endValue"/>.</summary>
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			float v = startValue;
			return To(() => v, x => { v = x; setter(x); }, endValue, duration);
		}

		static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
			Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> sub)
		{
			if (getter == null) throw new ArgumentNullException("getter");
			if (setter == null) throw new ArgumentNullException("setter");
			var t = new ValueTweener<T>(() => getter(), v => setter(v), endValue, duration, lerp, add, sub);
			t.loopType = defaultLoopType;
			TweenManager.Add(t);
			return t;
		}

		internal static Tweener MakeFor<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
			Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> sub)
		{
			var t = new ValueTweener<T>(getter, setter, endValue, duration, lerp, add, sub);
			t.target = target;
			t.loopType = defaultLoopType;
			TweenManager.Add(t);
			return t;
		}

		public static Sequence Sequence()
		{
			var s = new Sequence();
			s.loopType = defaultLoopType;
			TweenManager.Add(s);
			return s;
		}

		// --- control of many tweens ------------------------------------------------------------
		static bool Matches(Tween t, object targetOrId)
		{
			if (targetOrId == null) return false;
			// This stub only compares the tween's target, whereas DOTween's Kill also matches
			// tweens whose id equals the argument.
			return Equals(t.target, targetOrId);
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in TweenManager.All) if (Matches(t, targetOrId)) { t.Kill(complete); n++; }
			return n;
		}
	}

	internal static class TweenMath
	{
		internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
		internal static Vector2 Add(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		internal static Vector2 Sub(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
		internal static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		internal static Vector3 Sub(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
		internal static float Add(float a, float b) { return a + b; }
		internal static float Sub(float a, float b) { return a - b; }
	}

	/// <summary>Settings of a tween, chained after it is made (they apply when it starts).</summary>
	public static class TweenSettingsExtensions
	{
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
		/// <summary>With true the tween runs on unscaled time (it goes on while Time.timeScale is 0).</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		// --- sequences -----------------------------------------------------------------------
		public static Sequence Append(this Sequence s, Tween t)
		{
			float at = s.AppendStart();
			s.LastAppendStart = at;
			s.Add(at, t);
			return s;
		}

		public static Sequence Join(this Sequence s, Tween t)
		{
			s.Add(s.LastAppendStart, t);
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			s.Add(atPosition, t);
			return s;
		}
	}

	/// <summary>The DO* shortcuts on Transform: the tween's target is the transform (DOKill kills them).</summary>
	public static class ShortcutExtensions
	{
		/// <summary>
		/// In this stub, snapping is ignored here and in DOMoveX and DOMoveY. In DOTween, true
		/// rounds the tweened values to whole numbers.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.MakeFor(target, () => target.position, v => target.position = v, endValue, duration, TweenMath.Lerp, TweenMath.Add, TweenMath.Sub);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.MakeFor(target, () => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, duration, TweenMath.Lerp, TweenMath.Add, TweenMath.Sub);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.MakeFor(target, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, duration, TweenMath.Lerp, TweenMath.Add, TweenMath.Sub);
		}

		/// <summary>Rotates to the Euler angles by the shortest way (RotateMode.Fast) or by the given amount.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Vector3 start = Vector3.zero;
			Vector3 change = Vector3.zero;
			// The getter runs once, when the tween starts: it takes the start angles.
			return DOTween.MakeFor(target, () =>
			{
				start = target.eulerAngles;
				change = mode == RotateMode.Fast ? new Vector3(DeltaAngle(start.x, endValue.x), DeltaAngle(start.y, endValue.y), DeltaAngle(start.z, endValue.z))
					: mode == RotateMode.FastBeyond360 ? TweenMath.Sub(endValue, start) : endValue;
				return 0f;
			}, v => target.eulerAngles = TweenMath.Add(start, new Vector3(change.x * v, change.y * v, change.z * v)),
			1f, duration, TweenMath.Lerp, TweenMath.Add, TweenMath.Sub);
		}

		static float DeltaAngle(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.MakeFor(target, () => target.localScale, v => target.localScale = v, endValue, duration, TweenMath.Lerp, TweenMath.Add, TweenMath.Sub);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return DOTween.MakeFor(target, () => target.localScale.y, v => { Vector3 s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration, TweenMath.Lerp, TweenMath.Add, TweenMath.Sub);
		}

		/// <summary>Kills the tweens whose target is this component (with <paramref name="complete"/>, first jumps them to their end).</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}
}
