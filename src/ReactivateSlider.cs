/*
 * Disables and re-enables the Slider every frame, so its OnDisable and OnEnable run on each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReactivateSlider : MonoBehaviour {

	Slider slider;

	void Start () 
	{
		slider = GetComponent<Slider>();
	}

	void Update () 
	{
		slider.enabled = false;
		slider.enabled = true;
	}
}
