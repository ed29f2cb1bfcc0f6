/*
 * Holds references to the experience level texts and progress slider and contains no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeginScreenExpaIndicator : MonoBehaviour 
{
	public Text label;
	public Text currentExpaLevel;
	public Text nextExpaLevel;
	public Slider currentExpaValue;
}
