/*
 * Tracks progress n toward nMax for a named goal; complete gives the fraction, guarded against
 * nMax of zero.
 */
using UnityEngine;

[System.Serializable]
public class LevelTarget 
{
	public string name;
	public string description;	
	public int biomassa;
	public int n;
	public int nMax;
	
	public float complete
	{
		get 
		{
			if (nMax == 0)
			{
				return 0f;
			}
			return (float)n / nMax;
		}
	}
	
	public bool isComplete
	{
		get { return n >= nMax; }
	}
}
