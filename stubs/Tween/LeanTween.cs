// Stand-in for LeanTween (moveLocalY and the LTDescr settings): moves the value over the given time with the loop (Time.deltaTime); runs on the DOTween stand-in's loop.
using System;
using UnityEngine;
using DG.Tweening;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInSine, easeOutSine, easeInOutSine, pingPong, once, clamp }

/// <summary>A running LeanTween tween; its setters chain.</summary>
public class LTDescr
{
	internal readonly Tweener tween;

	internal LTDescr(Tweener tween) { this.tween = tween; }

	/// <summary>Goes to the end value and back, forever.</summary>
	public LTDescr setLoopPingPong() { tween.SetLoops(-1, LoopType.Yoyo); return this; }
	public LTDescr setLoopPingPong(int loops) { tween.SetLoops(loops <= 0 ? -1 : loops * 2, LoopType.Yoyo); return this; }
	public LTDescr setLoopClamp() { tween.SetLoops(-1, LoopType.Restart); return this; }
	public LTDescr setLoopCount(int loopCount) { tween.SetLoops(loopCount <= 0 ? -1 : loopCount); return this; }
	public LTDescr setDelay(float delay) { tween.SetDelay(delay); return this; }
	public LTDescr setIgnoreTimeScale(bool ignore) { tween.SetUpdate(ignore); return this; }
	public LTDescr setOnComplete(Action onComplete) { tween.OnComplete(() => onComplete()); return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { tween.OnUpdate(() => onUpdate(tween.ElapsedPercentage(false))); return this; }

	public LTDescr setEase(LeanTweenType easeType)
	{
		switch (easeType)
		{
			case LeanTweenType.easeOutQuad: tween.SetEase(Ease.OutQuad); break;
			case LeanTweenType.easeInQuad: tween.SetEase(Ease.InQuad); break;
			case LeanTweenType.easeInOutQuad: tween.SetEase(Ease.InOutQuad); break;
			case LeanTweenType.easeInCubic: tween.SetEase(Ease.InCubic); break;
			case LeanTweenType.easeOutCubic: tween.SetEase(Ease.OutCubic); break;
			case LeanTweenType.easeInOutCubic: tween.SetEase(Ease.InOutCubic); break;
			case LeanTweenType.easeInSine: tween.SetEase(Ease.InSine); break;
			case LeanTweenType.easeOutSine: tween.SetEase(Ease.OutSine); break;
			case LeanTweenType.easeInOutSine: tween.SetEase(Ease.InOutSine); break;
			case LeanTweenType.pingPong: setLoopPingPong(); break;
			default: tween.SetEase(Ease.Linear); break;
		}
		return this;
	}
}

public static class LeanTween
{
	/// <summary>Moves the object's local y to <paramref name="to"/> over <paramref name="time"/> seconds (linear).</summary>
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform tr = gameObject.transform;
		Tweener t = DOTween.To(() => tr.localPosition.y, y => { Vector3 p = tr.localPosition; p.y = y; tr.localPosition = p; }, to, time);
		t.SetTarget(gameObject).SetEase(Ease.Linear);
		return new LTDescr(t);
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform tr = gameObject.transform;
		Tweener t = DOTween.To(() => tr.localPosition.x, x => { Vector3 p = tr.localPosition; p.x = x; tr.localPosition = p; }, to, time);
		t.SetTarget(gameObject).SetEase(Ease.Linear);
		return new LTDescr(t);
	}

	/// <summary>Stops the tweens of the object.</summary>
	public static void cancel(GameObject gameObject) { DOTween.Kill(gameObject); }

	public static bool isTweening(GameObject gameObject) { return DOTween.IsTweening(gameObject); }
}
