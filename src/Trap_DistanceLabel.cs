/*
 * Shows the stored distance rounded to tens on each spawn; 1234 displays as 1230.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Trap_DistanceLabel : MonoBehaviour 
{
	private Text _text;

	void Awake ()
	{
		_text = transform.Find ("Canvas/Text").GetComponent<Text> ();
	}

	void OnSpawn ()
	{
		_text.text = Convert.ToInt32 ( Math.Round (Reference.storage.distance / 10d) * 10d ) + string.Empty;
	}
}
