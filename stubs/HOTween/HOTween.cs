// Stand-in for HOTween (Holoville.HOTween): tweens a target's fields or properties by name (found by reflection) over the given time with the loop, with ease, loops, relative values, unscaled time and OnComplete; runs on the DOTween stand-in's loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using DG.Tweening;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic, EaseInOutCubic,
		EaseInQuart, EaseOutQuart, EaseInOutQuart, EaseInQuint, EaseOutQuint, EaseInOutQuint, EaseInExpo, EaseOutExpo, EaseInOutExpo,
		EaseInCirc, EaseOutCirc, EaseInOutCirc, EaseInElastic, EaseOutElastic, EaseInOutElastic, EaseInBack, EaseOutBack, EaseInOutBack,
		EaseInBounce, EaseOutBounce, EaseInOutBounce, AnimationCurve, EaseInStrong, EaseOutStrong, EaseInOutStrong
	}

	public enum LoopType { Restart, Yoyo, YoyoInverse, Incremental }
	public enum UpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }

	public interface IHOTweenComponent
	{
	}

	/// <summary>Settings shared by tweens and sequences.</summary>
	public abstract class ABSTweenParms<TSelf> where TSelf : ABSTweenParms<TSelf>
	{
		internal int loops = 1;
		internal LoopType loopType = HOTween.defLoopType;
		internal UpdateType updateType = HOTween.defUpdateType;
		internal bool autoKill = HOTween.defAutoKill;
		internal float timeScale = HOTween.defTimeScale;
		internal List<Action<IHOTweenComponent>> onComplete = new List<Action<IHOTweenComponent>>();

		TSelf Self { get { return (TSelf)this; } }

		public TSelf Loops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return Self; }
		public TSelf UpdateType(UpdateType updateType) { this.updateType = updateType; return Self; }
		public TSelf AutoKill(bool active) { autoKill = active; return Self; }

		public TSelf OnComplete(TweenDelegate.TweenCallback function) { onComplete.Add(c => function()); return Self; }

		internal void ApplyTo(DG.Tweening.Tween t, IHOTweenComponent owner)
		{
			// A YoyoInverse loop plays here as a plain Yoyo. HOTween instead inverts the ease on
			// the way back.
			t.SetLoops(loops == 0 ? 1 : loops, loopType == LoopType.Yoyo || loopType == LoopType.YoyoInverse ? DG.Tweening.LoopType.Yoyo
				: loopType == LoopType.Incremental ? DG.Tweening.LoopType.Incremental : DG.Tweening.LoopType.Restart);
			// Only TimeScaleIndependentUpdate changes anything here. LateUpdate and FixedUpdate
			// tweens still step in the normal update, unlike HOTween, which steps them in those
			// loops.
			t.SetUpdate(updateType == global::Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
			t.SetAutoKill(autoKill);
			t.timeScale = timeScale;
			var c = onComplete.ToArray();
			if (c.Length > 0) t.OnComplete(() => { foreach (var a in c) a(owner); });
		}
	}

	public class TweenParms : ABSTweenParms<TweenParms>
	{
		internal readonly List<PropSetting> props = new List<PropSetting>();
		internal EaseType easeType = HOTween.defEaseType;
		internal bool isFrom;

		internal class PropSetting
		{
			public string name;
			public object value;
			public bool isRelative;
		}

		public TweenParms() { }

		public TweenParms Prop(string propName, object endValue) { return Prop(propName, endValue, false); }

		public TweenParms Prop(string propName, object endValue, bool isRelative)
		{
			props.Add(new PropSetting { name = propName, value = endValue, isRelative = isRelative });
			return this;
		}

		public TweenParms Ease(EaseType easeType) { this.easeType = easeType; return this; }
	}

	public class SequenceParms : ABSTweenParms<SequenceParms>
	{
		public SequenceParms() { }
	}

	/// <summary>A running tween of one target's properties.</summary>
	public class Tweener : IHOTweenComponent
	{
		internal DG.Tweening.Tween driver;
		readonly object _target;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			_target = target;
			var props = new List<PropTween>();
			foreach (var p in parms.props)
			{
				PropTween pt = PropTween.Make(target, p.name, p.value, p.isRelative);
				if (pt != null) props.Add(pt);
			}
			if (parms.isFrom) foreach (var pt in props) pt.MakeFrom();
			bool startedOnce = false;
			// The driver tweens a progress of 0..1; its getter runs once, at start, to take the start values.
			driver = DOTween.To(() =>
			{
				if (!startedOnce) { startedOnce = true; foreach (var pt in props) pt.Capture(); }
				return 0f;
			}, t => { foreach (var pt in props) pt.Apply(t); }, 1f, duration);
			driver.SetTarget(target).SetEase(HOTween.ToDOTweenEase(parms.easeType));
			parms.ApplyTo(driver, this);
		}

		public object target { get { return _target; } }

		public void Kill() { driver.Kill(); }
	}

	public class Sequence : IHOTweenComponent
	{
		internal DG.Tweening.Sequence driver;

		/// <summary>A sequence starts paused; Play runs it.</summary>
		public Sequence(SequenceParms parms)
		{
			driver = DOTween.Sequence();
			driver.Pause();
			parms.ApplyTo(driver, this);
		}

		public float Append(IHOTweenComponent twMember)
		{
			DG.Tweening.Tween t = Driver(twMember);
			if (t != null) driver.Append(t);
			return driver.Duration(false);
		}

		static DG.Tweening.Tween Driver(IHOTweenComponent c)
		{
			if (c is Tweener tw) return tw.driver;
			if (c is Sequence s) return s.driver;
			return null;
		}


		public void Play() { driver.Play(); }
		public void Kill() { driver.Kill(); }
	}

	public static class HOTween
	{
		public static EaseType defEaseType = EaseType.EaseOutQuad;
		public static LoopType defLoopType = LoopType.Restart;
		public static UpdateType defUpdateType = UpdateType.Update;
		public static bool defAutoKill = true;
		public static float defTimeScale = 1f;

		static readonly List<Tweener> tweens = new List<Tweener>();

		/// <summary>Tweens the target's properties (named in <paramref name="parms"/>) to their values over <paramref name="duration"/> seconds.</summary>
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			if (target == null) throw new ArgumentNullException("target");
			var t = new Tweener(target, duration, parms ?? new TweenParms());
			Track(t);
			return t;
		}

		/// <summary>Sets the properties to the given values at once and tweens them back to the values they have now.</summary>
		public static Tweener From(object target, float duration, TweenParms parms)
		{
			if (target == null) throw new ArgumentNullException("target");
			parms = parms ?? new TweenParms();
			parms.isFrom = true;
			var t = new Tweener(target, duration, parms);
			Track(t);
			return t;
		}

		static void Track(Tweener t)
		{
			tweens.RemoveAll(x => !x.driver.IsActive());
			tweens.Add(t);
		}

		public static int Kill(object target)
		{
			int n = 0;
			foreach (var t in tweens.ToArray())
				if (Equals(t.target, target) && t.driver.IsActive()) { t.Kill(); n++; }
			tweens.RemoveAll(x => !x.driver.IsActive());
			return n;
		}

		internal static Ease ToDOTweenEase(EaseType e)
		{
			switch (e)
			{
				case EaseType.Linear: return Ease.Linear;
				case EaseType.EaseInSine: return Ease.InSine;
				case EaseType.EaseOutSine: return Ease.OutSine;
				case EaseType.EaseInOutSine: return Ease.InOutSine;
				case EaseType.EaseInQuad: return Ease.InQuad;
				case EaseType.EaseOutQuad: return Ease.OutQuad;
				case EaseType.EaseInOutQuad: return Ease.InOutQuad;
				case EaseType.EaseInCubic: return Ease.InCubic;
				case EaseType.EaseOutCubic: return Ease.OutCubic;
				case EaseType.EaseInOutCubic: return Ease.InOutCubic;
				case EaseType.EaseInQuart: return Ease.InQuart;
				case EaseType.EaseOutQuart: return Ease.OutQuart;
				case EaseType.EaseInOutQuart: return Ease.InOutQuart;
				case EaseType.EaseInQuint: case EaseType.EaseInStrong: return Ease.InQuint;
				case EaseType.EaseOutQuint: case EaseType.EaseOutStrong: return Ease.OutQuint;
				case EaseType.EaseInOutQuint: case EaseType.EaseInOutStrong: return Ease.InOutQuint;
				case EaseType.EaseInExpo: return Ease.InExpo;
				case EaseType.EaseOutExpo: return Ease.OutExpo;
				case EaseType.EaseInOutExpo: return Ease.InOutExpo;
				case EaseType.EaseInCirc: return Ease.InCirc;
				case EaseType.EaseOutCirc: return Ease.OutCirc;
				case EaseType.EaseInOutCirc: return Ease.InOutCirc;
				case EaseType.EaseInElastic: return Ease.InElastic;
				case EaseType.EaseOutElastic: return Ease.OutElastic;
				case EaseType.EaseInOutElastic: return Ease.InOutElastic;
				case EaseType.EaseInBack: return Ease.InBack;
				case EaseType.EaseOutBack: return Ease.OutBack;
				case EaseType.EaseInOutBack: return Ease.InOutBack;
				case EaseType.EaseInBounce: return Ease.InBounce;
				case EaseType.EaseOutBounce: return Ease.OutBounce;
				case EaseType.EaseInOutBounce: return Ease.InOutBounce;
				// EaseType.AnimationCurve lands here and eases linearly, because TweenParms in
				// this stub takes no curve. In HOTween, a curve given with Ease(AnimationCurve)
				// shapes the tween.
				default: return Ease.Linear;
			}
		}
	}

	/// <summary>One named field or property of a target, moved from its start value to its end value.</summary>
	internal sealed class PropTween
	{
		Func<object> get;
		Action<object> set;
		Func<object, object, float, object> lerp;
		Func<object, object, object> add;
		object endInput, start, end;
		bool isRelative, isFrom;

		internal static PropTween Make(object target, string name, object value, bool isRelative)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			Type type = target.GetType();
			var pt = new PropTween { endInput = value, isRelative = isRelative };
			Type valueType;
			PropertyInfo prop = null;
			for (Type t = type; t != null && prop == null; t = t.BaseType)
				prop = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
			if (prop != null && prop.CanRead && prop.CanWrite)
			{
				valueType = prop.PropertyType;
				pt.get = () => prop.GetValue(target, null);
				pt.set = v => prop.SetValue(target, v, null);
			}
			else
			{
				FieldInfo field = null;
				for (Type t = type; t != null && field == null; t = t.BaseType)
					field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
				if (field == null)
				{
					Debug.LogWarning("HOTween: " + type.Name + " has no property or field \"" + name + "\" to tween");
					return null;
				}
				valueType = field.FieldType;
				pt.get = () => field.GetValue(target);
				pt.set = v => field.SetValue(target, v);
			}
			if (!pt.SetMath(valueType))
			{
				Debug.LogWarning("HOTween: cannot tween \"" + name + "\" of type " + valueType.Name);
				return null;
			}
			return pt;
		}

		bool SetMath(Type t)
		{
			if (t == typeof(float)) { lerp = (a, b, k) => (float)a + ((float)b - (float)a) * k; add = (a, b) => (float)a + Convert.ToSingle(b); return true; }
			if (t == typeof(double)) { lerp = (a, b, k) => (double)a + ((double)b - (double)a) * k; add = (a, b) => (double)a + Convert.ToDouble(b); return true; }
			if (t == typeof(int)) { lerp = (a, b, k) => (int)Math.Round((int)a + ((int)b - (int)a) * (double)k); add = (a, b) => (int)a + Convert.ToInt32(b); return true; }
			if (t == typeof(long)) { lerp = (a, b, k) => (long)Math.Round((long)a + ((long)b - (long)a) * (double)k); add = (a, b) => (long)a + Convert.ToInt64(b); return true; }
			if (t == typeof(Vector2)) { lerp = (a, b, k) => Lerp2((Vector2)a, (Vector2)b, k); add = (a, b) => Add2((Vector2)a, ToVector2(b)); return true; }
			if (t == typeof(Vector3)) { lerp = (a, b, k) => Lerp3((Vector3)a, (Vector3)b, k); add = (a, b) => Add3((Vector3)a, ToVector3(b)); return true; }
			if (t == typeof(Color)) { lerp = (a, b, k) => LerpC((Color)a, (Color)b, k); add = (a, b) => AddC((Color)a, (Color)b); return true; }
			if (t == typeof(Rect))
			{
				lerp = (a, b, k) => { Rect r = (Rect)a, s = (Rect)b; return new Rect(r.x + (s.x - r.x) * k, r.y + (s.y - r.y) * k, r.width + (s.width - r.width) * k, r.height + (s.height - r.height) * k); };
				add = (a, b) => { Rect r = (Rect)a, s = (Rect)b; return new Rect(r.x + s.x, r.y + s.y, r.width + s.width, r.height + s.height); };
				return true;
			}
			// Only the eight types above can be tweened. Make logs a Quaternion or Vector4
			// property and leaves it out of the tween, whereas HOTween tweens those types with its
			// own plugins.
			return false;
		}

		static Vector2 ToVector2(object o) { if (o is Vector3 v3) return new Vector2(v3.x, v3.y); return (Vector2)o; }
		static Vector3 ToVector3(object o) { if (o is Vector2 v2) return new Vector3(v2.x, v2.y, 0f); return (Vector3)o; }
		static Vector2 Lerp2(Vector2 a, Vector2 b, float k) { return new Vector2(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k); }
		static Vector2 Add2(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		static Vector3 Lerp3(Vector3 a, Vector3 b, float k) { return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k); }
		static Vector3 Add3(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		static Color LerpC(Color a, Color b, float k) { return new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k); }
		static Color AddC(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }

		// The end value in the property's own type (a Vector2 given for a Vector3 and so on).
		object Target(object current)
		{
			return add(isRelative ? current : Zero(current), endInput);
		}

		static object Zero(object current)
		{
			if (current is Vector3) return Vector3.zero;
			if (current is Vector2) return Vector2.zero;
			if (current is Color) return new Color(0f, 0f, 0f, 0f);
			if (current is Rect) return new Rect(0f, 0f, 0f, 0f);
			return Convert.ChangeType(0, current.GetType());
		}

		/// <summary>"From": jumps to the given value now; the tween then goes back to the value there was.</summary>
		internal void MakeFrom()
		{
			isFrom = true;
			object current = get();
			object from = Target(current);
			end = current;
			start = from;
			set(from);
		}

		internal void Capture()
		{
			if (isFrom) return;
			start = get();
			end = Target(start);
		}

		internal void Apply(float t)
		{
			set(lerp(start, end, t));
		}
	}
}
