/*
 * Deactivates this GameObject once its tk2d sprite animator completes an animation.
 */
using UnityEngine;

public class HideByEndAnim : MonoBehaviour 
{
	void Start ()
	{
		GetComponent<tk2dSpriteAnimator> ().AnimationCompleted += (p0, p1) => {
			gameObject.SetActive (false);
		};
	}
}
