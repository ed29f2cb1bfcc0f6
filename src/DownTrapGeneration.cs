/*
 * Places a trap in the DOWN-snapped chunk space once difficultFactor reaches this object's
 * difficult value, checking floor along both of its sides.
 */
using UnityEngine;
public class DownTrapGeneration : GenerationObject
{
	public const float LEN = 4000f;

	public override void ComplexRule(GenerationControl control)
	{
		if (!control.IsEmpty())
		{
			// Zero-width segments run from the top edge up to 4000 units above it (centre
			// extents.y + 2000, height LEN) along the left and right edges. Both must meet
			// SnapFloor or StrongSnapFloor objects that are not a pit, a SlideBridge or a
			// Trap_12_TramplineSegment.
			Bounds bla = new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y + 2000), new Vector3(0, LEN, 0));
			Bounds bra = new Bounds(new Vector3(bounds.extents.x, bounds.extents.y + 2000), new Vector3(0, LEN, 0));
			control.OR(control.Get_SpaceChunk(GenerationControl.Snap.DOWN, 0, 100000));
			// for each platform DOWN
			System.Func<GenerationObject, bool> p = obj => (obj.altGroupId == "SnapFloor" || obj.altGroupId == "StrongSnapFloor") && obj.groupId != GenerationObjectGroupId.Pit && obj.nameId != GenerationObjectNameId.SlideBridge
				&& obj.nameId != "Trap_12_TramplineSegment";
			control.AND(control.Get_OutContains(p, bla));
			control.AND(control.Get_OutContains(p, bra));
			control.EXCEPT(control.Get_FullSpace());
		}
	}

	public override bool ChunkRule(GenerationState state)
	{
		return state.GetOption<float>("difficultFactor") >= difficult;
	}
}
