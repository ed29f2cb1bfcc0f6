/*
 * Runs the GUIAnim move, rotate, scale and fade phases with DOTween. Each In or Out method tweens
 * one progress field from 0 to 1, calling the given update callback on each step and the complete
 * callback at the end. Durations and delays are divided by the global GUI speed from
 * GUIAnimSystem.Instance, and every tween ignores Unity's time scale. The idle scale and fade
 * loops keep their tween handles in fields so the matching Stop method can kill them.
 * DOTweenEaseType turns the base class's ease setting into a DOTween Ease.
 */
using UnityEngine;
using DG.Tweening;

public class GEAnim : GUIAnim 
{
	/// <summary>
	/// Handle of the running endless scale loop, or null when none runs; it is kept so
	/// Anim_Idle_StopScaleLoop can kill the tween.
	/// </summary>
	private Tweener m_DOTweenScaleLoop = null;
	/// <summary>
	/// Handle of the running endless fade loop, or null when none runs; Anim_Idle_StopFadeLoop
	/// kills it through this field.
	/// </summary>
	private Tweener m_DOTweenFadeLoop = null;

	/// <summary>
	/// Does nothing; each tween is built when its Anim_ method is called, so no setup is needed
	/// here.
	/// </summary>
	public override void Anim_Awake()
	{
	}

	public override void Anim_Start()
	{
	}

	/// <summary>
	/// Empty; DOTween advances the tweens by itself, so no per-frame work happens here.
	/// </summary>
	void Update()
	{
	}

	public override void Anim_In_Move()
	{
		// Dividing by the speed makes larger speeds play faster: Time 1.0 with m_GUISpeed 2 gives
		// 0.5 seconds. A speed of 0 gives an infinite float duration, not an exception.
		float timeMoveIn = m_MoveIn.Time / GUIAnimSystem.Instance.m_GUISpeed;
		float timeDelayMoveIn = m_MoveIn.Delay / GUIAnimSystem.Instance.m_GUISpeed;
		// Reset first so the first update starts from 0 even if an earlier tween left it at 1. The
		// Out move writes this same field.
		m_MoveVariable = 0.0f;
		// SetUpdate(true) makes the tween independent of Time.timeScale, so it still plays while
		// the game is paused.
		DOTween.To(x => { m_MoveVariable = x; }, 0.0f, 1.0f, timeMoveIn).SetDelay(timeDelayMoveIn).SetEase(DOTweenEaseType(m_MoveIn.EaseType)).OnUpdate(AnimIn_MoveUpdate).OnComplete(AnimIn_MoveComplete).SetUpdate(true);
	}

	public override void Anim_In_MoveComplete()
	{
		// 무브 인 끝.
	}

	public override void Anim_In_Rotate()
	{
		float timeRotateIn = m_RotationIn.Time / GUIAnimSystem.Instance.m_GUISpeed;
		float timeDelayRotateIn = m_RotationIn.Delay / GUIAnimSystem.Instance.m_GUISpeed;
		// Same pattern as the move, using the rotation settings, field and callbacks.
		m_RotationVariable = 0.0f;
		DOTween.To(x => { m_RotationVariable = x; }, 0.0f, 1.0f, timeRotateIn).SetDelay(timeDelayRotateIn).SetEase(DOTweenEaseType(m_RotationIn.EaseType)).OnUpdate(AnimIn_RotationUpdate).OnComplete(AnimIn_RotationComplete).SetUpdate(true);
	}

	public override void Anim_In_RotateComplete()
	{
		// 로테이트 인 끝.
	}

	public override void Anim_In_Scale()
	{
		float timeScaleIn = m_ScaleIn.Time / GUIAnimSystem.Instance.m_GUISpeed;
		float timeDelayScaleIn = m_ScaleIn.Delay / GUIAnimSystem.Instance.m_GUISpeed;
		// Same pattern as the move, using the scale settings, field and callbacks.
		m_ScaleVariable = 0.0f;
		DOTween.To(x => { m_ScaleVariable = x; }, 0.0f, 1.0f, timeScaleIn).SetDelay(timeDelayScaleIn).SetEase(DOTweenEaseType(m_ScaleIn.EaseType)).OnUpdate(AnimIn_ScaleUpdate).OnComplete(AnimIn_ScaleComplete).SetUpdate(true);
	}

	public override void Anim_In_ScaleComplete()
	{
		// 스케일 인 끝.
	}

	public override void Anim_In_Fade()
	{
		float timeFadeIn = m_FadeIn.Time / GUIAnimSystem.Instance.m_GUISpeed;
		float timeDelayFadeIn = m_FadeIn.Delay / GUIAnimSystem.Instance.m_GUISpeed;
		// Same pattern as the move, using the fade settings, field and callbacks.
		m_FadeVariable = 0.0f;
		DOTween.To(x => { m_FadeVariable = x; }, 0.0f, 1.0f, timeFadeIn).SetDelay(timeDelayFadeIn).SetEase(DOTweenEaseType(m_FadeIn.EaseType)).OnUpdate(AnimIn_FadeUpdate).OnComplete(AnimIn_FadeComplete).SetUpdate(true);
	}

	public override void Anim_In_FadeComplete()
	{
		// 페이드 인 끝.
	}

	public override void Anim_In_AllComplete()
	{
		// 인 끝.
	}

	public override void Anim_Out_Move()
	{
		float timeMoveOut = m_MoveOut.Time / GUIAnimSystem.Instance.m_GUISpeed;
		float timeDelayMoveOut = m_MoveOut.Delay / GUIAnimSystem.Instance.m_GUISpeed;
		// Out runs the same 0 to 1 range as In; only the settings and the callbacks differ.
		m_MoveVariable = 0.0f;
		DOTween.To(x => { m_MoveVariable = x; }, 0.0f, 1.0f, timeMoveOut).SetDelay(timeDelayMoveOut).SetEase(DOTweenEaseType(m_MoveOut.EaseType)).OnUpdate(AnimOut_MoveUpdate).OnComplete(AnimOut_MoveComplete).SetUpdate(true);
	}

	public override void Anim_Out_MoveComplete()
	{
		// 무브 아웃 끝.
	}

	public override void Anim_Out_Rotate()
	{
		float timeRotateOut = m_RotationOut.Time / GUIAnimSystem.Instance.m_GUISpeed;
		float timeDelayRotateOut = m_RotationOut.Delay / GUIAnimSystem.Instance.m_GUISpeed;
		m_RotationVariable = 0.0f;
		DOTween.To(x => { m_RotationVariable = x; }, 0.0f, 1.0f, timeRotateOut).SetDelay(timeDelayRotateOut).SetEase(DOTweenEaseType(m_RotationOut.EaseType)).OnUpdate(AnimOut_RotationUpdate).OnComplete(AnimOut_RotationComplete).SetUpdate(true);
	}

	public override void Anim_Out_RotateComplete()
	{
		// 로테이트 아웃 끝.
	}

	public override void Anim_Out_Scale()
	{
		float timeScaleOut = m_ScaleOut.Time / GUIAnimSystem.Instance.m_GUISpeed;
		float timeDelayScaleOut = m_ScaleOut.Delay / GUIAnimSystem.Instance.m_GUISpeed;
		m_ScaleVariable = 0.0f;
		DOTween.To(x => { m_ScaleVariable = x; }, 0.0f, 1.0f, timeScaleOut).SetDelay(timeDelayScaleOut).SetEase(DOTweenEaseType(m_ScaleOut.EaseType)).OnUpdate(AnimOut_ScaleUpdate).OnComplete(AnimOut_ScaleComplete).SetUpdate(true);
	}

	public override void Anim_Out_ScaleComplete()
	{
		// 스케일 아웃 끝.
	}

	public override void Anim_Out_Fade()
	{
		float timeFadeOut = m_FadeOut.Time / GUIAnimSystem.Instance.m_GUISpeed;
		float timeDelayFadeOut = m_FadeOut.Delay / GUIAnimSystem.Instance.m_GUISpeed;
		m_FadeVariable = 0.0f;
		DOTween.To(x => { m_FadeVariable = x; }, 0.0f, 1.0f, timeFadeOut).SetDelay(timeDelayFadeOut).SetEase(DOTweenEaseType(m_FadeOut.EaseType)).OnUpdate(AnimOut_FadeUpdate).OnComplete(AnimOut_FadeComplete).SetUpdate(true);
	}

	public override void Anim_Out_FadeComplete()
	{
		// 페이드 아웃 끝.
	}

	public override void Anim_Out_AllComplete()
	{
		// 아웃 끝.
	}

	public override void Anim_Idle_ScaleLoop(float delay)
	{
		float timeScaleLoop = m_ScaleLoop.Time / GUIAnimSystem.Instance.m_GUISpeed;
		// The start delay is scaled by the same speed as the duration: delay 1.0 at speed 2 waits
		// 0.5 seconds.
		delay /= GUIAnimSystem.Instance.m_GUISpeed;
		m_ScaleVariable = 0.0f;
		// SetLoops(-1, Yoyo) repeats forever, going 0 to 1 and then 1 to 0, until the stored
		// handle is killed. Each half lasts timeScaleLoop seconds.
		m_DOTweenScaleLoop = DOTween.To(x => { m_ScaleVariable = x; }, 0.0f, 1.0f, timeScaleLoop).SetDelay(delay).SetEase(DOTweenEaseType(m_ScaleLoop.EaseType)).SetLoops(-1, LoopType.Yoyo).OnUpdate(ScaleLoopUpdate).OnComplete(ScaleLoopComplete).SetUpdate(true);
	}

	public override void Anim_Idle_StopScaleLoop()
	{
		// The null check allows a call when no loop runs. Clearing the field afterward makes
		// repeated calls do nothing.
		if(m_DOTweenScaleLoop != null)
		{
			m_DOTweenScaleLoop.Kill();
			m_DOTweenScaleLoop = null;
		}
	}

	public override void Anim_Idle_FadeLoop(float delay)
	{
		float timeFadeLoop = m_FadeLoop.Time / GUIAnimSystem.Instance.m_GUISpeed;
		delay /= GUIAnimSystem.Instance.m_GUISpeed;
		m_FadeVariable = 0.0f;
		// Same endless yoyo as the scale loop, stored so Anim_Idle_StopFadeLoop can kill it.
		m_DOTweenFadeLoop = DOTween.To(x => { m_FadeVariable = x; }, 0.0f, 1.0f, timeFadeLoop).SetDelay(delay).SetEase(DOTweenEaseType(m_FadeLoop.EaseType)).SetLoops(-1, LoopType.Yoyo).OnUpdate(FadeLoopUpdate).OnComplete(FadeLoopComplete).SetUpdate(true);
	}

	public override void Anim_Idle_StopFadeLoop()
	{
		if(m_DOTweenFadeLoop != null)
		{
			m_DOTweenFadeLoop.Kill();
			m_DOTweenFadeLoop = null;
		}
	}

	/// <summary>
	/// Maps each eEaseType case to the DOTween Ease with the same curve name, for example
	/// EaseOutBack to Ease.OutBack. Any value not listed falls to Ease.Linear.
	/// </summary>
	public Ease DOTweenEaseType(eEaseType easeType)
	{
		Ease m_DOTweenEaseType = Ease.Linear;
		switch (easeType)
		{
			case eEaseType.EaseInQuad: m_DOTweenEaseType = Ease.InQuad; break;
			case eEaseType.EaseOutQuad: m_DOTweenEaseType = Ease.OutQuad; break;
			case eEaseType.EaseInOutQuad: m_DOTweenEaseType = Ease.InOutQuad; break;
			case eEaseType.EaseInCubic: m_DOTweenEaseType = Ease.InCubic; break;
			case eEaseType.EaseOutCubic: m_DOTweenEaseType = Ease.OutCubic; break;
			case eEaseType.EaseInOutCubic: m_DOTweenEaseType = Ease.InOutCubic; break;
			case eEaseType.EaseInQuart: m_DOTweenEaseType = Ease.InQuart; break;
			case eEaseType.EaseOutQuart: m_DOTweenEaseType = Ease.OutQuart; break;
			case eEaseType.EaseInOutQuart: m_DOTweenEaseType = Ease.InOutQuart; break;
			case eEaseType.EaseInQuint: m_DOTweenEaseType = Ease.InQuint; break;
			case eEaseType.EaseOutQuint: m_DOTweenEaseType = Ease.OutQuint; break;
			case eEaseType.EaseInOutQuint:  m_DOTweenEaseType = Ease.InOutQuint; break;
			case eEaseType.EaseInSine: m_DOTweenEaseType = Ease.InSine; break;
			case eEaseType.EaseOutSine: m_DOTweenEaseType = Ease.OutSine; break;
			case eEaseType.EaseInOutSine: m_DOTweenEaseType = Ease.InOutSine; break;
			case eEaseType.EaseInExpo: m_DOTweenEaseType = Ease.InExpo; break;
			case eEaseType.EaseOutExpo: m_DOTweenEaseType = Ease.OutExpo; break;
			case eEaseType.EaseInOutExpo: m_DOTweenEaseType = Ease.InOutExpo; break;
			case eEaseType.EaseInCirc: m_DOTweenEaseType = Ease.InCirc; break;
			case eEaseType.EaseOutCirc: m_DOTweenEaseType = Ease.OutCirc; break;
			case eEaseType.EaseInOutCirc: m_DOTweenEaseType = Ease.InOutCirc; break;
			case eEaseType.EaseLinear: m_DOTweenEaseType = Ease.Linear; break;
			case eEaseType.EaseInBounce: m_DOTweenEaseType = Ease.InBounce; break;
			case eEaseType.EaseOutBounce: m_DOTweenEaseType = Ease.OutBounce; break;
			case eEaseType.EaseInOutBounce: m_DOTweenEaseType = Ease.InOutBounce; break;
			case eEaseType.EaseInBack: m_DOTweenEaseType = Ease.InBack; break;
			case eEaseType.EaseOutBack: m_DOTweenEaseType = Ease.OutBack; break;
			case eEaseType.EaseInOutBack: m_DOTweenEaseType = Ease.InOutBack; break;
			case eEaseType.EaseInElastic: m_DOTweenEaseType = Ease.InElastic; break;
			case eEaseType.EaseOutElastic: m_DOTweenEaseType = Ease.OutElastic; break;
			case eEaseType.EaseInOutElastic: m_DOTweenEaseType = Ease.InOutElastic; break;
			default: m_DOTweenEaseType = Ease.Linear; break;
		}
		
		return m_DOTweenEaseType;
	}
}
