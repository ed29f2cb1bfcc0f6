/*
 * A record place built only while no Record object is found and only in offline games. Two Floor0S
 * are queued before it, and two Floor0S plus ten BiomassaFree after it.
 */
using UnityEngine;

public class RecordFloorGeneration : GenerationObject {

	public override void ComplexRule(GenerationControl control) {
		if (control.IsEmpty(x => x.nameId == "Record")) {
			control.AddToGenerate("Floor0S", 2);

			// Floor must lie under both points, 5 units in from each bottom corner.
			var searchRegionLeft  = new Bounds(new Vector3(-bounds.extents.x + 5, -bounds.extents.y), Vector3.zero);
			var searchRegionRight = new Bounds(new Vector3(+bounds.extents.x - 5, -bounds.extents.y), Vector3.zero);

			control.OR (control.Get_OutContains(x => x.groupId == "Floor", searchRegionLeft));
			control.AND(control.Get_OutContains(x => x.groupId == "Floor", searchRegionRight));

			control.EXCEPT(control.Get_FullSpace());
			control.AfterAddToGenerate("Floor0S", 2);
			control.AfterAddToGenerate("BiomassaFree", 10);
		}
	}
	
	public override void PutToPlanGeneration(GenerationState state) {
		// Flipping these flags stops further record plans in this state and lets
		// ReadyForCreateChunk grant the record bonus.
		state.SetOption<bool> ("isNeedRecordPlace", false);
		state.SetOption<bool> ("isGenRecordPlace", true);
	}

	public override bool ChunkRule(GenerationState state) {
		return state.GetOption<bool>("isNeedRecordPlace") && (!state.GetOption<bool>("isNetwork")); // Not gen record place in network
	}
}
