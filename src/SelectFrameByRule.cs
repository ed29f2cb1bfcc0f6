using UnityEngine;

public class SelectFrameByRule : MonoBehaviour {

	private tk2dSpriteAnimator _switch;
	private GameObject[]		_switchFrame;
	private int					_lastId;

	private void Awake() {
		_switch 	  = GetComponent<tk2dSpriteAnimator>();
		// Child objects named Frame0..FrameN-1 match the animator frames one to one; a missing
		// child leaves null, which Switch skips.
		_switchFrame  = new GameObject[frameCount];
		for (int i = 0; i < _switchFrame.Length; i++) {
			var tf = transform.Find("Frame" + i);
			if (tf != null) {
				_switchFrame[i]	= tf.gameObject;
			}
		}
		SwitchRandom();
	}

	public void SwitchRandom() {
		Switch (UnityEngine.Random.Range (0, frameCount));
	}

	/// <summary>
	/// id must be in 0..frameCount-1. The old frame is disabled before the new one is enabled, so
	/// when id equals _lastId that frame stays active.
	/// </summary>
	public void Switch(int id) {
		_switch.SetFrame(id);
		if (_switchFrame[_lastId]  != null) {
			_switchFrame[_lastId]. SetActive(false);
		}
		if (_switchFrame[id] != null) {
			_switchFrame[id].SetActive(true);
		}
		_lastId = id;
	}

	public int frameCount {
		get { return _switch.DefaultClip.frames.Length; }
	}
}
