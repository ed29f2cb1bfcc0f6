/*
 * A monster-run object placed on the last floor below it and followed by ten Floor0S; it is
 * allowed once difficultFactor reaches difficult.
 */
using UnityEngine;

public class MonsterRunGeneration : GenerationObject {

	public const float WIDTH_FLOOR = 179.2f;
	
	public override void ComplexRule(GenerationControl control) {
		// A horizontal strip 179.2 wide at the object's bottom height.
		var searchRegion = new Bounds(new Vector3(0, -bounds.extents.y), new Vector3(WIDTH_FLOOR, 0, 0));

		control.OR(control.Get_InContainsLastOnly(x => x.groupId == "Floor", searchRegion));
		control.EXCEPT(control.Get_FullSpace());
		control.AfterAddToGenerate("Floor0S", 10);
	}
	
	public override bool ChunkRule(GenerationState state) {
		return state.GetOption<float>("difficultFactor") >= difficult;
	}
}
