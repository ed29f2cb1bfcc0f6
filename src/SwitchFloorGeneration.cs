/*
 * Places one SwitchFloor while isSwitchFloor is set, choosing the variant whose isUp matches
 * switchFloorDir, and completes the chunk. The up variant queues two Floor0S and tests a point 190
 * units in from the left edge and one unit below the bottom against the last floor, excluding
 * StartPlace and EndPlace. The down variant queues one Floor0 and tests its top-left corner
 * against SnapFloor or StrongSnapFloor objects.
 */
using UnityEngine;
public class SwitchFloorGeneration : GenerationObject
{
	public const float WIDTH_FLOOR = 128f;

	public bool isUp;

	public override void ComplexRule(GenerationControl control)
	{
		bool isUpDir = control.GetOption<int>("switchFloorDir") == 1;
		// !(isUp ^ isUpDir) holds only when the two agree; for example, isUp true with
		// switchFloorDir 1. A mismatched variant, or a SwitchFloor already present, gets FALSE
		// instead.
		if (control.IsEmpty(p => p.groupId == GenerationObjectGroupId.SwitchFloor) && !(isUp ^ isUpDir))
		{
			if (isUp)
			{
				control.AddToGenerate("Floor0S", 2);
				Bounds bc = new Bounds(new Vector3(-bounds.extents.x + 190, -bounds.extents.y - 1), Vector3.zero);
				control.OR(control.Get_InContainsLastOnly(x => x.groupId == GenerationObjectGroupId.Floor && x.nameId != GenerationObjectNameId.StartPlace && x.nameId != GenerationObjectNameId.EndPlace, bc));
				control.EXCEPT(control.Get_FullSpace());

			}
			else
			{
				control.AddToGenerate("Floor0", 1);
				Bounds bl = new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y), Vector3.zero);
				control.OR(control.Get_OutCornerUpRightContainsLastOnly(p => (p.altGroupId == "SnapFloor" || p.altGroupId == "StrongSnapFloor"), bl));
			}
			control.CompleteChunk();
		}
		else
		{
			control.FALSE();
		}
	}
	public override bool ChunkRule(GenerationState state)
	{
		return state.GetOption<bool>("isSwitchFloor");
	}
}
