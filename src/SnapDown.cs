/*
 * When OnPostSpawn runs, moves the object to height camera rect y plus offsetY, keeping x and z.
 */
using UnityEngine;

public class SnapDown : MonoBehaviour {
	public float offsetY;
	Transform _transform;

	// Use this for initialization
	void Awake () {
		_transform = transform;
	}

	void OnPostSpawn()
	{
		var rect = Reference.cameraFollow.rectWorldOffset;
		_transform.position = _transform.position.SetY(rect.y + offsetY);
	}
}
