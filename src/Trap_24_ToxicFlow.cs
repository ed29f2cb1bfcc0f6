/*
 * A toggleable toxic stream. Every fourth frame it raycasts down from 200 units above the object
 * onto JumpClimb colliders, snaps its floor end to the nearest hit and stretches the sprite to
 * reach it. A touch flips _isActive, switches the DamageZone to match and starts an animation.
 * Update runs that animation until _t reaches 0 (on) or 1 (off); as _t rises, AnimState narrows
 * the stream in x and lowers the looping sound.
 */
using UnityEngine;


public class Trap_24_ToxicFlow : Trap
{
	Transform _transform;
	Transform _snapToFloor;

	int _layer;
	int _delay;

	/// <summary>
	/// Rate of change for _t per second, so a full switch takes 0.5 s.
	/// </summary>
	float _speed = 2f;
	float _t;

	DamageZone _damageZone;

	tk2dSprite _sprite;

	Transform _scaleSprite;

	bool _isActive;
	bool _isActiveAnim;

	Track _loopSound;

	protected override void Awake()
	{
		base.Awake();
		_snapToFloor					= transform.Find("_SnapFloor");
		_layer							= LayerMask.GetMask("JumpClimb");
		_transform						= transform;
		_damageZone						= _snapToFloor.Find("ScaleSprite/DamageZone").GetComponent<DamageZone>();
		_scaleSprite					= _snapToFloor.Find("ScaleSprite");
		_loopSound						= sounds.Play("Work", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.PLAY_3D, transform);
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();
		_isActive						= true;
		_isActiveAnim					= false;
		_damageZone.gameObject.SetActive(true);

		_t								= 0f;
		AnimState(_t);
	}

	protected override void Update()
	{
		base.Update();
		RaycastHit2D castInfo;
		if (++_delay % 4 == 0 && _Cast(out castInfo, new Vector2(0f, 200f), new Vector2(0f, -1f)))
		{
			_snapToFloor.position			= castInfo.point.To3();
			_snapToFloor.localPosition		= _snapToFloor.localPosition.SetZ(0f);
			// The vertical scale comes from the distance between the snap point's local y and 558,
			// over 690: a local y of -132 gives |-132 - 558| / 690 = 1.
			_scaleSprite.localScale			= new Vector3(1f, Mathf.Abs(_snapToFloor.localPosition.y - 558f) / 690f, 1f);
		}

		if (_isActiveAnim)
		{
			_t							= Mathf.Clamp01(_t + (_isActive ? -_speed : _speed) * Time.deltaTime);
			AnimState(_t);
			// The animation stops once _t reaches 0 when turning on, or 1 when turning off.
			_isActiveAnim				= _isActive ? _t > 0f : _t < 1f;
		}
	}

	public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{
		_isActiveAnim						= true;
		_isActive							= !_isActive;
		SetButton(Touchable.ButtonState.DOWN, !_isActive);
		_damageZone.gameObject.SetActive(_isActive);
	}

	public override void OnTouchFinish(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{
		SetButton(Touchable.ButtonState.UP, !_isActive);
	}

	void AnimState(float t)
	{
		_snapToFloor.localScale				= new Vector3(1f - t, 1f, 1f);
		// At t = 1 the stream is hidden entirely, together with its damage zone child.
		_snapToFloor.gameObject.SetActive(t < 1f);

		_loopSound.volume					= 1f - t;
	}

	bool _Cast(out RaycastHit2D castInfo, Vector2 position, Vector2 direction)
	{
		RaycastHit2D[] castInfos			= Physics2D.RaycastAll(_transform.position.To2() + position, direction, Mathf.Infinity, _layer);

		// With several hits, the one nearest the ray's origin is kept, so the stream lands on the
		// first surface below it.
		if (castInfos.Length > 0)
		{
			castInfo						= castInfos[0];
			if (castInfos.Length > 1)
			{
				float dist					= Mathf.Infinity;
				for (int i = 0; i < castInfos.Length; i++)
				{
					float sqrMag			= (castInfos[i].point - (_transform.position.To2() + position)).sqrMagnitude;
					if (sqrMag < dist)
					{
						dist				= sqrMag;
						castInfo			= castInfos[i];
					}
				}
			}
			return true;
		}

		// The hit is empty when nothing was found; callers must check the return value.
		castInfo							= new RaycastHit2D();
		return false;
	}
}
