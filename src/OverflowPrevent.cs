/*
 * Shifts objects back along x so their positions stay within a fixed limit. Enabled instances join
 * one of two static lists chosen by option; MoveAll shifts every MOVE_ALL object by a caller-given
 * delta, while UpdateSingle shifts only out-of-range single objects and counter-shifts their
 * children.
 */
using UnityEngine;
using System.Collections.Generic;

public class OverflowPrevent : MonoBehaviour
{
	public static readonly float FLOAT_VALID_MAX = 1000000;
	
	// ----------------
	// End-User API

	public enum OverflowOption
	{
		MOVE_ALL
		, ONLY_THIS_AND_RESTORE_CHILD
	}

	public OverflowOption option;

	// -------
	// binding

	Transform _transform;
	
	static List<OverflowPrevent>	_listMove = new List<OverflowPrevent>();
	static List<OverflowPrevent>	_listSingle = new List<OverflowPrevent>();
	
	// ----------
	// UnityEvent
	
	void Awake()
	{
		_transform = transform;
	}
	
	void OnEnable()
	{
		if(option == OverflowOption.MOVE_ALL)
			_listMove.Add(this);
		else
			_listSingle.Add(this);
	}
	
	void OnDisable()
	{
		if(option == OverflowOption.MOVE_ALL)
			_listMove.Remove(this);
		else
			_listSingle.Remove(this);
	}
	
	// -------
	// staitcs

	const float SHIFT_FACTOR = 0.5f;
	
	static public void MoveAll(float delta)
	{
		_MoveAll(new Vector3(delta, 0, 0));
	}
	
	static public void UpdateSingle()
	{
		for(int i = 0 ; i < _listSingle.Count ; i++)
		{
			if(Mathf.Abs(_listSingle[i]._transform.position.x) > FLOAT_VALID_MAX)
			{
				// Shifts halfway back toward zero, e.g. x = 1,200,000 gives delta 1,000,000 * -1 *
				// 0.5 = -500,000 added to local x.
				_listSingle[i]._MoveSingle(FLOAT_VALID_MAX * -Mathf.Sign(_listSingle[i]._transform.position.x) * SHIFT_FACTOR);
			}
		}
	}

	// ----------------
	// member functions

	void _MoveSingle(float delta)
	{
		Vector3 localDelta = new Vector3(delta, 0, 0);

		_transform.localPosition += localDelta;
		for(int i = 0 ; i < _transform.childCount ; i++)
		{
			// Subtracting the same delta from each direct child's local position counters the
			// parent's shift.
			_transform.GetChild(i).localPosition -= localDelta;
		}
	}

	static void _MoveAll(Vector3 delta)
	{
		for(int i = 0 ; i < _listMove.Count ; i++)
		{
			_listMove[i]._transform.localPosition += delta;
		}
	}
}
