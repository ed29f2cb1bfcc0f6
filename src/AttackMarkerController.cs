/*
 * Shows a row of named marker children over a stretchable background and keeps the shown names in
 * a list. OnSpawn hides every marker and collapses the background. Show turns on a matching child
 * and lays the row out again. Hide(name) turns it off and then either hides the background or lays
 * the row out again, while Hide() returns the object to the pool. Touching a marker while any
 * Persona exists and the parent is active asks the level to use the item named after the touched
 * object on the parent, and switches the marker's sprite frame until the touch ends.
 */
using Holoville.HOTween;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AttackMarkerController : Trap
{
	Transform _transform;
	GameObject[] _childs;
	tk2dSlicedSprite _background;
	List<string> _shows = new List<string>();

	#region Monobehaviour

	protected override void OnPostSpawn()
	{
	}

	protected override void OnDespawn()
	{
	}

	protected override void Awake()
	{
		base.Awake();

		_transform = transform;
		_background = _transform.Find("Background").GetComponent<tk2dSlicedSprite>();
		// The children of "Markers" are cached once here; Show and Hide find them by GameObject
		// name.
		_childs = _transform.Find("Markers").GetChilds().Select(p => p.gameObject).ToArray();
	}

	#endregion

	#region Touchable

	public override void OnTouchBegin(Touch t, Touchable sender)
	{
		if (Persona.instCounter.Count > 0 && _transform.parent != null && _transform.parent.gameObject.activeSelf)
		{
			Reference.level.TryAltUseItem(sender.gameObject.name, Persona.GetInstByFirstPosition().transform, _transform.parent, true);
			sender.GetComponent<tk2dSpriteAnimator>().SetFrame(1);
		}
	}

	public override void OnTouchFinish(Touch t, Touchable sender)
	{
		sender.GetComponent<tk2dSpriteAnimator>().SetFrame(0);
	}

	#endregion

	protected override void OnSpawn()
	{
		base.OnSpawn();

		for (int i = 0; i < _childs.Length; i++)
		{
			_childs[i].SetActive(false);
		}

		_background.dimensions = _background.dimensions.SetX(100);
		_background.gameObject.SetActive(false);
	}

	public void Show(string name)
	{
		// A name that is already shown is ignored, and a name with no matching child is never
		// recorded.
		if (!_shows.Contains(name))
		{
			GameObject go = _childs.FirstOrDefault(p => p.name == name);

			if (go != null)
			{
				_shows.Add(name);
				go.SetActive(true);
				_background.gameObject.SetActive(true);
				_Refresh();
			}
		}
	}

	public bool IsShow(string name)
	{
		return _shows.Contains(name);
	}

	public bool Hide(string name)
	{
		if (_shows.Contains(name))
		{
			_shows.Remove(name);

			_childs.First(p => p.gameObject.name == name).SetActive(false);

			// Returns true only when the last visible marker was hidden, so the caller can tell
			// that the row is now empty.
			if (!_childs.Any(p => p.activeSelf))
			{
				_background.gameObject.SetActive(false);
				return true;
			}
			else
			{
				_Refresh();
			}
		}

		return false;
	}

	public void Hide()
	{
		Reference.poolObject.Despawn(gameObject);
		_shows.Clear();
	}

	void _Refresh()
	{
		int delta = 190;

		GameObject[] activeObjs = _childs.Where(p => p.activeSelf).ToArray();

		for (int i = 0; i < activeObjs.Length; i++)
		{
			Transform _tr = activeObjs[i].transform;
			// Centres the row around x = 0: with 3 markers the offset is 190*3*0.5 - 95 = 190,
			// giving positions -190, 0 and 190.
			_tr.localPosition = _tr.localPosition.SetX(i * delta - (delta * activeObjs.Length * 0.5f - delta * 0.5f));
		}

		// The background width tweens over 1 second, unaffected by time scale, to 190 per marker
		// plus 20 (2 markers give 400).
		Holoville.HOTween.HOTween.To(_background, 1, new TweenParms()
			.Prop("dimensions", _background.dimensions.SetX(delta * activeObjs.Length + 20))
			.UpdateType(UpdateType.TimeScaleIndependentUpdate)
			.AutoKill(true));
	}
}
