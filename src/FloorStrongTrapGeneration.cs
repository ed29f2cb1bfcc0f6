/*
 * A floor trap that can be placed only once difficultFactor reaches its difficult value, and that
 * can queue one Floor0 after itself.
 */
using UnityEngine;

public class FloorStrongTrapGeneration : GenerationObject {

	public bool isStrongFloorUse;
	public bool isAfterGenerateFloor;

	public override void ComplexRule(GenerationControl control) {
		// The search point has zero size and is offset by minus half the width and plus half the
		// height. The floor match uses strong snap floors only when isStrongFloorUse is set.
		var searchRegion = new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y, 0), new Vector3(0, 0));

		if (isStrongFloorUse) {
			control.OR(control.Get_OutCornerUpRightContainsLastOnly(x => x.altGroupId == "StrongSnapFloor", searchRegion));
		}
		else {
			control.OR(control.Get_OutCornerUpRightContainsLastOnly(x => x.groupId == "Floor", searchRegion));
		}

		control.EXCEPT(control.Get_FullSpace());

		if (isAfterGenerateFloor) {
			control.AfterAddToGenerate("Floor0", 1);
		}
	}

	public override bool ChunkRule(GenerationState state) {
		return state.GetOption<float>("difficultFactor") >= difficult;
	}
}
