/*
 * Copies the camera's Y into this object's position every frame.
 */
using UnityEngine;

public class VerticalMoveToCamera : MonoBehaviour 
{
	private Transform _tranform;
	private Transform _trCamera;

	void Awake ()
	{
		_tranform = transform;
		_trCamera = Reference.cameraFollow.transform;
	}

	void Update ()
	{
		_tranform.position = _tranform.position.SetY (_trCamera.position.y);
	}
}
