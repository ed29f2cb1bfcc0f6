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
	/// id must be in 0..frameCount-1. The new frame is enabled before the old one is disabled, so
	/// when id equals _lastId that frame ends up inactive.
	/// </summary>
	public void Switch(int id) {
		_switch.SetFrame(id);
		if (_switchFrame[id] != null) {
			_switchFrame[id].SetActive(true);
		}
		if (_switchFrame[_lastId]  != null) {
			_switchFrame[_lastId]. SetActive(false);
		}
		_lastId = id;
	}

	public int frameCount {
		get { return _switch.DefaultClip.frames.Length; }
	}
}
