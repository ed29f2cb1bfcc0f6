// Stand-in for LeanTween (moveLocalY and the LTDescr settings): moves the value over the given time with the loop (Time.deltaTime); runs on the DOTween stand-in's loop.
using System;
using UnityEngine;
using DG.Tweening;

/// <summary>A running LeanTween tween; its setters chain.</summary>
public class LTDescr
{
	internal readonly Tweener tween;

	internal LTDescr(Tweener tween) { this.tween = tween; }

	/// <summary>Goes to the end value and back, forever.</summary>
	public LTDescr setLoopPingPong() { tween.SetLoops(-1, LoopType.Yoyo); return this; }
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
}
