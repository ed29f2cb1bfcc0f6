/*
 * Places a trap either on floor directly below it (isDown) or in the UP-snapped chunk space with
 * floor along its sides. It is then tied to a platform, and if no Platform exists, a StandDron is
 * queued after it. ChunkRule admits the trap once difficultFactor reaches difficult.
 */
using UnityEngine;
public class PlatformTrapGeneration : GenerationObject
{
	public const float LEN = 4000f;

	public bool isGenerateOnlyOnDronZone = false;
	public bool isDown = false;

	public override void ComplexRule(GenerationControl control)
	{
		if (!control.IsEmpty())
		{
			// Accepted floor is SnapFloor or StrongSnapFloor, excluding pits and EndPlace.
			System.Func<GenerationObject, bool> p = obj => (obj.altGroupId == "SnapFloor" || obj.altGroupId == "StrongSnapFloor") && obj.groupId != GenerationObjectGroupId.Pit && obj.nameId != GenerationObjectNameId.EndPlace;

			if (isDown)
			{
				// Zero-size points one unit below the bottom-left and bottom-right corners; both
				// must meet accepted floor.
				Bounds bld = new Bounds(new Vector3(-bounds.extents.x, -bounds.extents.y - 1), new Vector3(0, 0, 0));
				Bounds brd = new Bounds(new Vector3(bounds.extents.x, -bounds.extents.y - 1), new Vector3(0, 0, 0));
				control.OR(control.Get_OutContains(p, bld));
				control.AND(control.Get_OutContains(p, brd));
			}
			else
			{
				// Segments on each side run from 4000 units below the bottom edge up to that edge
				// (centre -extents.y - 2000, height LEN).
				Bounds blu = new Bounds(new Vector3(-bounds.extents.x, -bounds.extents.y - 2000), new Vector3(0, LEN, 0));
				Bounds bru = new Bounds(new Vector3(bounds.extents.x, -bounds.extents.y - 2000), new Vector3(0, LEN, 0));
				control.OR(control.Get_SpaceChunk(GenerationControl.Snap.UP, 0, 100000));
				control.AND(control.Get_OutContains(p, blu));
				control.AND(control.Get_OutContains(p, bru));
			}

			if (isGenerateOnlyOnDronZone)
			{
				string platformGroup = isDown ? GenerationObjectAltGroupId.PlatformDown : GenerationObjectAltGroupId.PlatformUp;
				// If nothing of that platform group exists yet, no corner constraint is added.
				if (!control.IsEmpty(x => x.altGroupId == platformGroup))
				{
					// The top-left corner point is tested against the platform group.
					Bounds ball = new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y), new Vector3(0, 0));
					control.AND(control.Get_OutCornerUpRightContains(x => x.altGroupId == platformGroup, ball));
				}
			}
			else if (!control.IsEmpty(x => x.nameId == GenerationObjectNameId.Platform))
			{
				Bounds ball = new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y), new Vector3(0, 0));
				control.AND(control.Get_OutCornerUpRightContains(x => x.nameId == GenerationObjectNameId.Platform, ball));
			}
			else
			{
				// No Platform is present, so a StandDron is queued to generate after this trap.
				control.AfterAddToGenerate(GenerationObjectNameId.StandDron, 1);
			}

			control.EXCEPT(control.Get_FullSpace());
		}
	}
	public override bool ChunkRule(GenerationState state)
	{
		return state.GetOption<float>("difficultFactor") >= difficult;
	}
}
