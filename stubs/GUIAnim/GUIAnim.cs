// Stand-in for the GUI animator package (GUIAnim, GUIAnimSystem, eEaseType, ValtaNor.GUIPackage.eGUIMove): MoveIn/MoveOut run the enabled move, rotate, scale and fade parts over their time with the loop, IsAnimating is true until every part has called back complete.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ValtaNor.GUIPackage;

namespace ValtaNor.GUIPackage
{
	public enum eGUIMove { Self, SelfAndChildren, Children }
}

public enum eEaseType
{
	EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic, EaseInOutCubic,
	EaseInQuart, EaseOutQuart, EaseInOutQuart, EaseInQuint, EaseOutQuint, EaseInOutQuint,
	EaseInSine, EaseOutSine, EaseInOutSine, EaseInExpo, EaseOutExpo, EaseInOutExpo,
	EaseInCirc, EaseOutCirc, EaseInOutCirc, EaseLinear, EaseSpring,
	EaseInBounce, EaseOutBounce, EaseInOutBounce, EaseInBack, EaseOutBack, EaseInOutBack,
	EaseInElastic, EaseOutElastic, EaseInOutElastic
}

/// <summary>Settings of one part of a phase (move, rotate, scale or fade, in or out).</summary>
[Serializable]
public class GUIAnimPart
{
	public bool Enable;
	/// <summary>Seconds of the part (divided by GUIAnimSystem's m_GUISpeed).</summary>
	public float Time = 0.5f;
	public float Delay;
	public eEaseType EaseType = eEaseType.EaseOutQuad;
	/// <summary>Move: local offset from the shown position while hidden. Rotate: Euler angles while hidden. Scale: local scale while hidden.</summary>
	public Vector3 Value;

	public GUIAnimPart() { }
	internal GUIAnimPart(bool enable, Vector3 value) { Enable = enable; Value = value; }
}

/// <summary>Settings of an idle loop after the move in (scale or fade between two values).</summary>
[Serializable]
public class GUIAnimLoop
{
	public bool Enable;
	public float Time = 1f;
	public float Delay;
	public eEaseType EaseType = eEaseType.EaseInOutSine;
	public float Min = 1f;
	public float Max = 1.05f;
}

public class GUIAnim : MonoBehaviour
{
	// The move in and out are on by default (with no offset): placeholder screens still take their time.
	public GUIAnimPart m_MoveIn = new GUIAnimPart(true, Vector3.zero);
	public GUIAnimPart m_RotationIn = new GUIAnimPart(false, Vector3.zero);
	public GUIAnimPart m_ScaleIn = new GUIAnimPart(false, Vector3.zero);
	public GUIAnimPart m_FadeIn = new GUIAnimPart(false, Vector3.zero);
	public GUIAnimPart m_MoveOut = new GUIAnimPart(true, Vector3.zero);
	public GUIAnimPart m_RotationOut = new GUIAnimPart(false, Vector3.zero);
	public GUIAnimPart m_ScaleOut = new GUIAnimPart(false, Vector3.zero);
	public GUIAnimPart m_FadeOut = new GUIAnimPart(false, Vector3.zero);
	public GUIAnimLoop m_ScaleLoop = new GUIAnimLoop();
	public GUIAnimLoop m_FadeLoop = new GUIAnimLoop();

	/// <summary>Progress (0..1) of the running part of each kind; the *Update callbacks apply it.</summary>
	protected float m_MoveVariable, m_RotationVariable, m_ScaleVariable, m_FadeVariable;

	enum Phase { Idle, In, Out }
	Phase _phase = Phase.Idle;
	int _pending;
	bool _animating;
	bool _originSaved;
	Vector3 _originPosition, _originEuler, _originScale = Vector3.one;
	Tweener _scaleLoop, _fadeLoop;

	protected virtual void Awake()
	{
		SaveOrigin();
		Anim_Awake();
	}

	protected virtual void Start()
	{
		Anim_Start();
		GUIAnimSystem system = GUIAnimSystem.Current;
		if (system != null && system.m_AutoAnimation) MoveIn(eGUIMove.Self);
	}

	void SaveOrigin()
	{
		if (_originSaved) return;
		_originSaved = true;
		_originPosition = transform.localPosition;
		_originEuler = transform.localEulerAngles;
		_originScale = transform.localScale;
	}

	// --- what the game calls --------------------------------------------------------------------
	public bool IsAnimating() { return _animating; }

	public void MoveIn() { MoveIn(eGUIMove.SelfAndChildren); }

	public void MoveIn(eGUIMove move)
	{
		if (move != eGUIMove.Self) foreach (GUIAnim child in ChildAnims()) child.StartPhase(Phase.In);
		if (move != eGUIMove.Children) StartPhase(Phase.In);
	}

	public void MoveOut() { MoveOut(eGUIMove.SelfAndChildren); }

	public void MoveOut(eGUIMove move)
	{
		if (move != eGUIMove.Self) foreach (GUIAnim child in ChildAnims()) child.StartPhase(Phase.Out);
		if (move != eGUIMove.Children) StartPhase(Phase.Out);
	}

	/// <summary>Stops what runs and puts the object where a move in starts from (hidden).</summary>
	public void Reset()
	{
		SaveOrigin();
		StopLoops();
		_phase = Phase.Idle;
		_pending = 0;
		_animating = false;
		m_MoveVariable = m_RotationVariable = m_ScaleVariable = m_FadeVariable = 0f;
		if (m_MoveIn.Enable && !IsZero(m_MoveIn.Value)) transform.localPosition = Add(_originPosition, m_MoveIn.Value);
		if (m_RotationIn.Enable) transform.localEulerAngles = m_RotationIn.Value;
		if (m_ScaleIn.Enable) transform.localScale = m_ScaleIn.Value;
	}

	IEnumerable<GUIAnim> ChildAnims()
	{
		foreach (GUIAnim a in GetComponentsInChildren<GUIAnim>()) if (a != this) yield return a;
	}

	void StartPhase(Phase phase)
	{
		SaveOrigin();
		StopLoops();
		_phase = phase;
		_animating = true;
		_pending = 0;
		bool inPhase = phase == Phase.In;
		if ((inPhase ? m_MoveIn : m_MoveOut).Enable) { _pending++; if (inPhase) Anim_In_Move(); else Anim_Out_Move(); }
		if ((inPhase ? m_RotationIn : m_RotationOut).Enable) { _pending++; if (inPhase) Anim_In_Rotate(); else Anim_Out_Rotate(); }
		if ((inPhase ? m_ScaleIn : m_ScaleOut).Enable) { _pending++; if (inPhase) Anim_In_Scale(); else Anim_Out_Scale(); }
		if ((inPhase ? m_FadeIn : m_FadeOut).Enable) { _pending++; if (inPhase) Anim_In_Fade(); else Anim_Out_Fade(); }
		if (_pending == 0) PhaseDone();
	}

	void PartDone()
	{
		if (_pending <= 0) return;
		_pending--;
		if (_pending == 0) PhaseDone();
	}

	void PhaseDone()
	{
		Phase done = _phase;
		_phase = Phase.Idle;
		_animating = false;
		if (done == Phase.In)
		{
			Anim_In_AllComplete();
			if (m_ScaleLoop.Enable) Anim_Idle_ScaleLoop(m_ScaleLoop.Delay);
			if (m_FadeLoop.Enable) Anim_Idle_FadeLoop(m_FadeLoop.Delay);
		}
		else if (done == Phase.Out)
		{
			Anim_Out_AllComplete();
		}
	}

	void StopLoops()
	{
		if (m_ScaleLoop.Enable) Anim_Idle_StopScaleLoop();
		if (m_FadeLoop.Enable) Anim_Idle_StopFadeLoop();
	}

	// --- overridable phases (the base runs each part with a tween of its progress) -----------
	public virtual void Anim_Awake() { }
	public virtual void Anim_Start() { }

	public virtual void Anim_In_Move() { RunPart(m_MoveIn, x => m_MoveVariable = x, AnimIn_MoveUpdate, AnimIn_MoveComplete); }
	public virtual void Anim_In_MoveComplete() { }
	public virtual void Anim_In_Rotate() { RunPart(m_RotationIn, x => m_RotationVariable = x, AnimIn_RotationUpdate, AnimIn_RotationComplete); }
	public virtual void Anim_In_RotateComplete() { }
	public virtual void Anim_In_Scale() { RunPart(m_ScaleIn, x => m_ScaleVariable = x, AnimIn_ScaleUpdate, AnimIn_ScaleComplete); }
	public virtual void Anim_In_ScaleComplete() { }
	public virtual void Anim_In_Fade() { RunPart(m_FadeIn, x => m_FadeVariable = x, AnimIn_FadeUpdate, AnimIn_FadeComplete); }
	public virtual void Anim_In_FadeComplete() { }
	public virtual void Anim_In_AllComplete() { }

	public virtual void Anim_Out_Move() { RunPart(m_MoveOut, x => m_MoveVariable = x, AnimOut_MoveUpdate, AnimOut_MoveComplete); }
	public virtual void Anim_Out_MoveComplete() { }
	public virtual void Anim_Out_Rotate() { RunPart(m_RotationOut, x => m_RotationVariable = x, AnimOut_RotationUpdate, AnimOut_RotationComplete); }
	public virtual void Anim_Out_RotateComplete() { }
	public virtual void Anim_Out_Scale() { RunPart(m_ScaleOut, x => m_ScaleVariable = x, AnimOut_ScaleUpdate, AnimOut_ScaleComplete); }
	public virtual void Anim_Out_ScaleComplete() { }
	public virtual void Anim_Out_Fade() { RunPart(m_FadeOut, x => m_FadeVariable = x, AnimOut_FadeUpdate, AnimOut_FadeComplete); }
	public virtual void Anim_Out_FadeComplete() { }
	public virtual void Anim_Out_AllComplete() { }

	public virtual void Anim_Idle_ScaleLoop(float delay)
	{
		float speed = Speed;
		m_ScaleVariable = 0f;
		_scaleLoop = DOTween.To(x => m_ScaleVariable = x, 0f, 1f, m_ScaleLoop.Time / speed).SetDelay(delay / speed)
			.SetEase(ToEase(m_ScaleLoop.EaseType)).SetLoops(-1, LoopType.Yoyo).OnUpdate(ScaleLoopUpdate).OnComplete(ScaleLoopComplete).SetUpdate(true);
	}

	public virtual void Anim_Idle_StopScaleLoop()
	{
		if (_scaleLoop != null) { _scaleLoop.Kill(); _scaleLoop = null; }
	}

	public virtual void Anim_Idle_FadeLoop(float delay)
	{
		float speed = Speed;
		m_FadeVariable = 0f;
		_fadeLoop = DOTween.To(x => m_FadeVariable = x, 0f, 1f, m_FadeLoop.Time / speed).SetDelay(delay / speed)
			.SetEase(ToEase(m_FadeLoop.EaseType)).SetLoops(-1, LoopType.Yoyo).OnUpdate(FadeLoopUpdate).OnComplete(FadeLoopComplete).SetUpdate(true);
	}

	public virtual void Anim_Idle_StopFadeLoop()
	{
		if (_fadeLoop != null) { _fadeLoop.Kill(); _fadeLoop = null; }
	}

	static float Speed
	{
		get
		{
			GUIAnimSystem s = GUIAnimSystem.Current;
			return s != null && s.m_GUISpeed > 0f ? s.m_GUISpeed : 1f;
		}
	}

	void RunPart(GUIAnimPart part, DG.Tweening.Core.DOSetter<float> progress, TweenCallback update, TweenCallback complete)
	{
		float speed = Speed;
		progress(0f);
		DOTween.To(progress, 0f, 1f, part.Time / speed).SetDelay(part.Delay / speed).SetEase(ToEase(part.EaseType))
			.OnUpdate(update).OnComplete(complete).SetUpdate(true);
	}

	// --- callbacks of the part tweens: apply the progress, and count the parts done ------------
	// A move with no offset leaves the position alone (so positions code sets after Awake stay).
	protected void AnimIn_MoveUpdate() { if (!IsZero(m_MoveIn.Value)) transform.localPosition = Lerp(Add(_originPosition, m_MoveIn.Value), _originPosition, m_MoveVariable); }
	protected void AnimIn_MoveComplete() { if (this == null) return; Anim_In_MoveComplete(); PartDone(); }
	protected void AnimIn_RotationUpdate() { transform.localEulerAngles = Lerp(m_RotationIn.Value, _originEuler, m_RotationVariable); }
	protected void AnimIn_RotationComplete() { if (this == null) return; Anim_In_RotateComplete(); PartDone(); }
	protected void AnimIn_ScaleUpdate() { transform.localScale = Lerp(m_ScaleIn.Value, _originScale, m_ScaleVariable); }
	protected void AnimIn_ScaleComplete() { if (this == null) return; Anim_In_ScaleComplete(); PartDone(); }
	/// <summary>
	/// The fade parts set no alpha in this stub: the progress tween still runs and completing it
	/// still counts toward the phase, but nothing on screen changes, unlike the package, whose fade
	/// changes the transparency of the object's graphics.
	/// </summary>
	protected void AnimIn_FadeUpdate() { }
	protected void AnimIn_FadeComplete() { if (this == null) return; Anim_In_FadeComplete(); PartDone(); }

	protected void AnimOut_MoveUpdate() { if (!IsZero(m_MoveOut.Value)) transform.localPosition = Lerp(_originPosition, Add(_originPosition, m_MoveOut.Value), m_MoveVariable); }
	protected void AnimOut_MoveComplete() { if (this == null) return; Anim_Out_MoveComplete(); PartDone(); }
	protected void AnimOut_RotationUpdate() { transform.localEulerAngles = Lerp(_originEuler, m_RotationOut.Value, m_RotationVariable); }
	protected void AnimOut_RotationComplete() { if (this == null) return; Anim_Out_RotateComplete(); PartDone(); }
	protected void AnimOut_ScaleUpdate() { transform.localScale = Lerp(_originScale, m_ScaleOut.Value, m_ScaleVariable); }
	protected void AnimOut_ScaleComplete() { if (this == null) return; Anim_Out_ScaleComplete(); PartDone(); }
	protected void AnimOut_FadeUpdate() { }
	protected void AnimOut_FadeComplete() { if (this == null) return; Anim_Out_FadeComplete(); PartDone(); }

	protected void ScaleLoopUpdate()
	{
		float k = m_ScaleLoop.Min + (m_ScaleLoop.Max - m_ScaleLoop.Min) * m_ScaleVariable;
		transform.localScale = new Vector3(_originScale.x * k, _originScale.y * k, _originScale.z);
	}
	protected void ScaleLoopComplete() { }
	/// <summary>
	/// The idle fade loop likewise runs its progress tween without changing any transparency in
	/// this stub, unlike the package, where it fades the object between its two values.
	/// </summary>
	protected void FadeLoopUpdate() { }
	protected void FadeLoopComplete() { }

	static bool IsZero(Vector3 v) { return v.x == 0f && v.y == 0f && v.z == 0f; }
	static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }

	internal static Ease ToEase(eEaseType e)
	{
		switch (e)
		{
			case eEaseType.EaseInQuad: return Ease.InQuad;
			case eEaseType.EaseOutQuad: return Ease.OutQuad;
			case eEaseType.EaseInOutQuad: return Ease.InOutQuad;
			case eEaseType.EaseInCubic: return Ease.InCubic;
			case eEaseType.EaseOutCubic: return Ease.OutCubic;
			case eEaseType.EaseInOutCubic: return Ease.InOutCubic;
			case eEaseType.EaseInQuart: return Ease.InQuart;
			case eEaseType.EaseOutQuart: return Ease.OutQuart;
			case eEaseType.EaseInOutQuart: return Ease.InOutQuart;
			case eEaseType.EaseInQuint: return Ease.InQuint;
			case eEaseType.EaseOutQuint: return Ease.OutQuint;
			case eEaseType.EaseInOutQuint: return Ease.InOutQuint;
			case eEaseType.EaseInSine: return Ease.InSine;
			case eEaseType.EaseOutSine: return Ease.OutSine;
			case eEaseType.EaseInOutSine: return Ease.InOutSine;
			case eEaseType.EaseInExpo: return Ease.InExpo;
			case eEaseType.EaseOutExpo: return Ease.OutExpo;
			case eEaseType.EaseInOutExpo: return Ease.InOutExpo;
			case eEaseType.EaseInCirc: return Ease.InCirc;
			case eEaseType.EaseOutCirc: return Ease.OutCirc;
			case eEaseType.EaseInOutCirc: return Ease.InOutCirc;
			case eEaseType.EaseInBounce: return Ease.InBounce;
			case eEaseType.EaseOutBounce: return Ease.OutBounce;
			case eEaseType.EaseInOutBounce: return Ease.InOutBounce;
			case eEaseType.EaseInBack: return Ease.InBack;
			case eEaseType.EaseOutBack: return Ease.OutBack;
			case eEaseType.EaseInOutBack: return Ease.InOutBack;
			case eEaseType.EaseInElastic: return Ease.InElastic;
			case eEaseType.EaseOutElastic: return Ease.OutElastic;
			case eEaseType.EaseInOutElastic: return Ease.InOutElastic;
			// EaseSpring has no case here, so it falls to the default and runs as a linear ease,
			// unlike the package, where it is a spring curve.
			default: return Ease.Linear;
		}
	}
}

public class GUIAnimSystem : MonoBehaviour
{
	static GUIAnimSystem s_instance;

	/// <summary>Divides the time and delay of every part.</summary>
	public float m_GUISpeed = 1f;
	/// <summary>When true, each GUIAnim moves in by itself when it starts.</summary>
	public bool m_AutoAnimation = true;

	/// <summary>The system in the scene (one is made if there is none).</summary>
	public static GUIAnimSystem Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<GUIAnimSystem>();
				if (s_instance == null) s_instance = new GameObject("GUIAnimSystem").AddComponent<GUIAnimSystem>();
			}
			return s_instance;
		}
	}

	// The system if there is one, without making one.
	internal static GUIAnimSystem Current
	{
		get
		{
			if (s_instance == null) s_instance = FindObjectOfType<GUIAnimSystem>();
			return s_instance;
		}
	}

	protected virtual void Awake()
	{
		if (s_instance == null) s_instance = this;
	}

	/// <summary>Moves in every active GUIAnim under <paramref name="trans"/> (itself included).</summary>
	public void MoveIn(Transform trans, bool programmatically = false)
	{
		if (trans == null) return;
		foreach (GUIAnim a in trans.GetComponentsInChildren<GUIAnim>()) a.MoveIn(eGUIMove.Self);
	}

	/// <summary>Moves out every active GUIAnim under <paramref name="trans"/> (itself included).</summary>
	public void MoveOut(Transform trans, bool programmatically = false)
	{
		if (trans == null) return;
		foreach (GUIAnim a in trans.GetComponentsInChildren<GUIAnim>()) a.MoveOut(eGUIMove.Self);
	}
}
