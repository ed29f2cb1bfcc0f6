/*
 * A trap placed on a box trap or any floor within a 179.2-wide strip at its bottom height, minus
 * Get_FullSpace. It is allowed once difficultFactor reaches difficult.
 */
using UnityEngine;

public class TopFloorTrapGeneration : GenerationObject {

	public const float WIDTH_FLOOR = 179.2f;

	public override void ComplexRule(GenerationControl control) {
		var searchRegion = new Bounds(new Vector3(0, -bounds.extents.y), new Vector3(WIDTH_FLOOR, 0, 0));

		control.OR(control.Get_InContains(x => x.nameId == "Trap_2_Box" || x.groupId == "Floor", searchRegion));
		control.EXCEPT(control.Get_FullSpace());
	}

	public override bool ChunkRule(GenerationState state) {
		return state.GetOption<float>("difficultFactor") >= difficult;
	}
}
