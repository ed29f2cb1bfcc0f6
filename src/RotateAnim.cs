using UnityEngine;

public class RotateAnim : MonoBehaviour {

	public float speed;
	private Transform _transform;
	
	void Awake()
	{
		_transform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Speed is degrees per second; deltaTime makes spin frame-rate independent.
		_transform.Rotate(new Vector3(0,0,speed * Time.deltaTime));
	}
}
