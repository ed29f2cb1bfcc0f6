/*
 * Flies a shot from the position captured by SetTarget toward the target's current position, then
 * damages the target and removes itself. Update advances the shot until it arrives or the target
 * is null or inactive. _OnDie then swaps the Move and Die children, sends the damage message and
 * DOCTOR_SHOT_END, and destroys the object one second later. OVERFLOW_PREVENT events shift the
 * start point.
 */
using UnityEngine;

public class BallDoctorEvil : MonoBehaviour {

	public float _damage = 0.5f;

	Transform _transform;
	Transform _target;
	Vector3 _from;
	float _t;
	float _time = 1;
	bool _isDie;

	void Awake () {
		_transform = transform;
	}

	// Update is called once per frame
	void Update () {
		if (!_isDie)
		{
			if (_t < 1 && _target != null && _target.gameObject.activeSelf)
			{
				// _t runs from 0 to 1 over _time seconds; with _time = 0.5, each second adds 2, so
				// arrival takes half a second.
				_t += Time.deltaTime/_time;
				_transform.position = Vector3.Lerp(_from, _target.position, _t);
			}
			else
			{
				_OnDie();
			}
		}
	}

	void _OnDie()
	{
		_isDie = true;
		_transform.Find("Move").gameObject.SetActive(false);
		_transform.Find("Die").gameObject.SetActive(true);
		if (_target != null && _target.gameObject != null)
		{
			_target.gameObject.SendMessage("OnDoctorEvilAttack", _damage, SendMessageOptions.DontRequireReceiver);
			 Reference.mess.Send(GameEvent.DOCTOR_SHOT_END);
		}
		Invoke("_Destroy", 1);
	}

	void _Destroy()
	{
		Destroy(gameObject);
	}

	void OnEnable()
	{
		Reference.mess.Listen(GameEvent.OVERFLOW_PREVENT, Overflow_Prevent_Event);
	}

	void OnDisable()
	{
		if (Reference.mess != null)
		{
			Reference.mess.Remove(GameEvent.OVERFLOW_PREVENT, Overflow_Prevent_Event);
		}
	}

	void Overflow_Prevent_Event(MessageEvent e)
	{
		Vector3 delta = (Vector3)e["delta"];
		_from += delta;
	}

	public void SetTarget(Transform target)
	{
		_target = target;
		_from = transform.position;
	}

}
