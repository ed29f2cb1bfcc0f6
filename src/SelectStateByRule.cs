/*
 * Shows one child at a time and picks a random child on spawn.
 */
using UnityEngine;
using System.Linq;

public class SelectStateByRule : MonoBehaviour {

	private int			_index;
	private GameObject[]	_states;

	// Use this for initialization
	private void Awake () {
		_states	= transform.GetChilds().Select(p => p.gameObject).ToArray();
	}

	private void OnSpawn() {
		index	= Random.Range (0, _states.Length);
	}

	public int index {
		get { return _index; } 
		// Hides the current child before showing the new one, so the same index stays shown; with
		// no children nothing changes.
		set {
			if (_states.Length > 0) {
				_states[_index].SetActive(false);
				_states[value].SetActive(true);
				_index = value;
			}
		}
	}
}
