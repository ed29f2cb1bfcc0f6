/*
 * A floor variant with no downward Y offset.
 */
using UnityEngine;

public class FloorTrapGeneration : FloorGeneration {
	
	protected override float GetFloorDownDeltaY () {
		return -0f;
	}
}
