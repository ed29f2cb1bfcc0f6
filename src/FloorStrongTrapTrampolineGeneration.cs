/*
 * A trampoline trap that needs a floor at its search point and is allowed once difficultFactor
 * reaches difficult. It queues a random run of trampoline segments and one Floor0 after itself.
 */
using UnityEngine;

public class FloorStrongTrapTrampolineGeneration : GenerationObject {

	#region CONST

	private const int SEGMENT_MAX = 6;

	#endregion
	
	public override void ComplexRule(GenerationControl control) {
		var searchRegion = new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y, 0), new Vector3(0, 0));
		
		control.OR(control.Get_OutCornerUpRightContains(x => x.groupId == "Floor", searchRegion));

		control.EXCEPT(control.Get_FullSpace());
		// Next(6) yields 0 to 5 segments.
		control.AfterAddToGenerate("Trap_12_TramplineSegment", control.random.Next(SEGMENT_MAX));
		control.AfterAddToGenerate("Floor0", 1);
	}
	
	public override bool ChunkRule(GenerationState state) {
		return state.GetOption<float>("difficultFactor") >= difficult;
	}
}
