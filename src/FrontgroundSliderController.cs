/*
 * Slides this object vertically as the camera moves through each floor. The offset grows from 0 to
 * _DELTA * direction over the first half of a floor, then falls back to 0 over the second half.
 */
using UnityEngine;

public class FrontgroundSliderController : MonoBehaviour
{
	public float direction;
	private Transform _transform;
	private Vector3 _start;
	private float _DELTA = 300f;

	private void Awake()
	{
		_transform = transform;
		_start = _transform.localPosition;
	}

	private void Update()
	{
		float height = CameraFollow.FLOOR_HEIGHT * 0.5f;
		// If FLOOR_HEIGHT were 100, a camera y of 130 gives distance 30 against a half of 50, so
		// the offset is 0.6 * 300 * direction = 180 * direction.
		float distance = Mathf.Abs(Reference.cameraFollow.transform.position.y) % CameraFollow.FLOOR_HEIGHT;

		if (distance < height)
		{
			_transform.localPosition = _start + new Vector3(0, Mathf.InverseLerp(0, height, distance) * _DELTA * direction, 0);
		}
		else
		{
			_transform.localPosition = _start + new Vector3(0, (1f - Mathf.InverseLerp(height, CameraFollow.FLOOR_HEIGHT, distance)) * _DELTA * direction, 0);
		}
	}

}
