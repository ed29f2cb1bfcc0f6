/*
 * Subclass of GUIAnimSystem whose Start and Update do nothing.
 */
using UnityEngine;

public class GEAnimSystem : GUIAnimSystem 
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
