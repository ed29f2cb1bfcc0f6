/*
 * A side-scrolling camera that follows the average x of all Persona instances, optionally shifted
 * forward, and stores its per-frame movement in deltaPosition. It starts idle at x 1400.
 * START_CAMERA, sent START_PAUSE seconds after OnAwake, turns on following with a shake and a
 * smoothTime tween, and START_GAME runs a zoom from CAMERA_ZOOM_MAX down to CAMERA_ZOOM_MIN. Each
 * late update recomputes the visible world rect. While the camera is moving it damps toward the
 * target, and once |x| passes OverflowPrevent.FLOAT_VALID_MAX it shifts everything back toward the
 * origin and broadcasts OVERFLOW_PREVENT. Whenever the position is set directly, _target,
 * _lastPostion and _deltaPostion must be updated with it.
 */
using Holoville.HOTween;
using System.Linq;
using UnityEngine;

public class CameraFollow : MonoBehaviourExtension
{
	public static readonly float START_PAUSE = 2.5f;
	public static readonly float CAMERA_ZOOM_MIN = 1;
	public static readonly float CAMERA_ZOOM_MAX = 1.3f;
	public static readonly float DELTA_CAMERA_FACTOR = 0.2f;
	public const float FLOOR_HEIGHT = 1000f;
	public float smoothTime;
	public bool isMove;
	public bool isUseDeltaSnapScreen = true; //Смещать камеру вперед по ходу отряда

	float _t_Scale = 0;
	readonly float TIME_SHAKE = 0.5f;
	readonly Vector3 VECTOR_SHAKE = Vector3.up * 100;
	Vector3 _target = Vector3.zero;
	Vector3 _deltaPostion = Vector3.zero;
	Vector3 _lastPostion = Vector3.zero;
	Vector3 _velocity;
	Vector2 _size;
	Rect _rectWorldOffset;
	/// <summary>
	/// Fixed at OnAwake to 20% of the visible width and added to the target x when
	/// isUseDeltaSnapScreen is set.
	/// </summary>
	float deltaSnapScreen;


	#region Monobehaviour

	void OnAwake()
	{
		GapInvoke(OnPostStart);

		_lastPostion = transform.position;

		Reference.mess.Listen(GameEvent.START_CAMERA, _StartCamera_Event);
		Reference.mess.Listen(GameEvent.START_GAME, _StartGame_Event);
		Reference.mess.Listen(GameEvent.GAME_MENU_SWITCH, _Game_Menu_Switch_Event);

		Invoke(() =>
		{
			Reference.mess.Send(GameEvent.START_CAMERA);
		}, START_PAUSE);

		isMove = false;

		_RefreshRectWorldOffset();

		// Captured once, unlike rectWorldOffset, which is recomputed every late update.
		_size = new Vector2(rectWorldOffset.width, rectWorldOffset.height);

		deltaSnapScreen = rectWorldOffset.width * DELTA_CAMERA_FACTOR;

		CenterX(1400);
	}

	void OnPostStart()
	{
		_Move(0);
	}

	void _Game_Menu_Switch_Event(MessageEvent e)
	{
		GetComponentInChildren<Camera>().enabled = Reference.app.stateGame == AppManager.StateGame.GAME;
	}

	void _StartCamera_Event(MessageEvent e)
	{
		isMove = true;

		if (!Reference.level.isQuickScroll)
		{
			iTween.ShakePosition(this.gameObject, VECTOR_SHAKE, TIME_SHAKE);
		}

		// From makes smoothTime start at 5 and tween back to its inspector value over 5 seconds,
		// so following starts sluggish and then tightens.
		HOTween.From(this, 5, new TweenParms().Prop("smoothTime", 5f).AutoKill(true));
	}

	void _StartGame_Event(MessageEvent e)
	{
		GapInvoke(_Anim_ScaleCamera);
	}

	void _Anim_ScaleCamera()
	{
		// _t_Scale rises from 0 to 1 over START_PAUSE seconds, and the method reschedules itself
		// until the zoom reaches the minimum.
		_t_Scale += Time.deltaTime / START_PAUSE;
		Reference.spriteCamera.ZoomFactor = Mathf.Lerp(CAMERA_ZOOM_MAX, CAMERA_ZOOM_MIN, _t_Scale);
		if (_t_Scale < 1) GapInvoke(_Anim_ScaleCamera);
	}

	void Overflow_Prevent_Event()
	{
		// After a world shift the target moves by the same amount as the camera, so the camera
		// does not pan back; the shift is also not reported as movement.
		_target += transform.position - _lastPostion;
		_lastPostion = transform.position;
		_deltaPostion = Vector2.zero;
	}

	void _Refresh()
	{
		if (Persona.instCounter.Count > 0)
		{
			// Only x follows the party: units at 100 and 300 with a snap of 400 give a target of
			// 600.
			_target.x = Persona.instCounter.Sum(p => p.transform.position.x) / Persona.instCounter.Count + (isUseDeltaSnapScreen ? deltaSnapScreen : 0f);
		}
	}

	void _RefreshRectWorldOffset()
	{
		Vector2 left_bottom = Reference.camera.ScreenToWorldPoint(Vector3.zero).To2();
		Vector2 right_top = Reference.camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).To2();

		_rectWorldOffset = new Rect(left_bottom.x, left_bottom.y, right_top.x - left_bottom.x, right_top.y - left_bottom.y);
	}

	void OnLateUpdate()
	{
		_RefreshRectWorldOffset();

		if (isMove)
		{
			_Refresh();

			// A larger quickScrollFactor shortens the smoothing time, so the camera catches up
			// faster.
			_Move(smoothTime / Reference.level.quickScrollFactor);

			if (Mathf.Abs(transform.position.x) > OverflowPrevent.FLOAT_VALID_MAX)
			{
				// Moves everything back by 20% of the limit against the sign of x, so an x just
				// past +L shifts by -0.2L.
				float delta = OverflowPrevent.FLOAT_VALID_MAX * -Mathf.Sign(transform.position.x) * 0.2f;
				OverflowPrevent.MoveAll(delta);
				// Recomputed because the camera itself has just moved.
				_RefreshRectWorldOffset();
				Reference.mess.Send(GameEvent.OVERFLOW_PREVENT, new MessageEvent("delta", new Vector3(delta, 0, 0)));
				Overflow_Prevent_Event();
			}

			OverflowPrevent.UpdateSingle();
		}
		else
		{
			// While idle, the last position is tracked so that resuming does not report a jump.
			_deltaPostion = Vector2.zero;
			_lastPostion = transform.position;
		}
	}

	void _Move(float time)
	{
		if (!Reference.level.isQuickScroll)
		{
			Vector3 new_pos = Vector3.SmoothDamp(transform.position, _target, ref _velocity, time);
			// SmoothDamp also damps z, so the current depth is put back.
			new_pos.z = transform.position.z;
			transform.position = new_pos;
		}
		else
		{
			// Quick scroll snaps straight to the target without smoothing.
			transform.position = _target;
		}

		_deltaPostion = transform.position - _lastPostion;
		_lastPostion = transform.position;
	}

	#endregion

	#region Public

	public void CameraSlideDown()
	{
		isMove = false;

		// Stops following, then moves down by the screen height plus 800 relative to the current
		// position, over 1.16 s of unscaled time.
		HOTween.To(this.gameObject.transform, 1.16f, new TweenParms().Prop("position", new Vector3(0, -rectWorldOffset.height - 800, 0), true)
										.AutoKill(true)
										.UpdateType(UpdateType.TimeScaleIndependentUpdate));
	}

	public void CameraShake()
	{
		iTween.ShakePosition(this.gameObject, VECTOR_SHAKE, TIME_SHAKE);
	}

	public void CenterX(float x)
	{
		transform.position = transform.position.SetX(x);
		// Resetting the target and last position keeps the follow step from pulling back and keeps
		// the jump out of deltaPosition.
		_target = transform.position;

		_lastPostion = transform.position;

		_deltaPostion = Vector2.zero;
	}

	#endregion

	#region Public Properties

	public Vector2 size
	{
		get
		{
			return _size;
		}
	}

	public Rect rectWorldOffset
	{
		get { return _rectWorldOffset; }
	}

	public Rect rectWorldAbs
	{
		get
		{
			Rect r = rectWorldOffset;
			// Gives the visible rect relative to Reference.camera's position.
			r.x -= Reference.camera.transform.position.x;
			r.y -= Reference.camera.transform.position.y;
			return r;
		}
	}

	public Rect rectScreen
	{
		get { return new Rect(0, 0, Screen.width, Screen.height); }
	}

	public Vector3 deltaPosition
	{
		get { return _deltaPostion; }
	}

	#endregion
}
