/*
 * Slides the object along local x from fromX toward toX at speed units per unscaled second, then
 * jumps back to fromX on arrival. Because it uses unscaled time, the loop keeps running while the
 * game is paused.
 */
using UnityEngine;

public class BlinkEffect : MonoBehaviour {
	
	public float fromX = -100f;
	public float toX = 100f;
	public float speed = 1f;

	private Transform _transform;

	void Awake () 
	{
		_transform = transform;
	}

	void Start () 
	{
		_transform.localPosition = new Vector3(fromX, 0);
	}

	void Update () 
	{
		// The order of the two ends sets the direction; with fromX 100 and toX -100 the object
		// moves left.
		if (fromX < toX)
		{
			if (_transform.localPosition.x < toX)
			{
				_transform.Translate(Vector3.right * speed * Time.unscaledDeltaTime);
			}
			else
			{
				_transform.localPosition = new Vector3(fromX, 0);;
			}
		}
		else
		{
			if (_transform.localPosition.x > toX)
			{
				_transform.Translate(Vector3.left * speed * Time.unscaledDeltaTime);
			}
			else
			{
				_transform.localPosition = new Vector3(fromX, 0);
			}
		}
	}
}
