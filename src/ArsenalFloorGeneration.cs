/*
 * Places an Arsenal object on floor. ChunkRule admits it only while the isNeedArsenal option is
 * set, and ComplexRule chooses where it may go. Once it is planned, PutToPlanGeneration clears
 * isNeedArsenal and sets isGenArsenal.
 */
using UnityEngine;

public class ArsenalFloorGeneration : GenerationObject
{
	public override void ComplexRule(GenerationControl control)
	{
		if (control.GetOption<bool>("isNeedArsenal"))
		{
			// Skipped if an Arsenal is already in the control, so at most one is placed this way.
			if (control.IsEmpty(p => p.nameId == "Arsenal"))
			{
				// количество платформ на которых уже нельзя будет сгенерить поверхность
				// под арму
				control.AddToGenerate("Floor0S", 3);
				// These are zero-size points 5 units in from the bottom-left and bottom-right
				// corners. Both must meet Floor-group objects, and then the space from
				// Get_FullSpace is excluded.
				Bounds bl = new Bounds(new Vector3(-bounds.extents.x + 5, -bounds.extents.y), Vector3.zero);
				Bounds br = new Bounds(new Vector3(bounds.extents.x - 5, -bounds.extents.y), Vector3.zero);
				control.OR(control.Get_OutContains(x => x.groupId == GenerationObjectGroupId.Floor, bl));
				control.AND(control.Get_OutContains(x => x.groupId == GenerationObjectGroupId.Floor, br));
				control.EXCEPT(control.Get_FullSpace());
			}
		}
	}
	public override void PutToPlanGeneration(GenerationState state)
	{
		state.SetOption("isNeedArsenal", false);
		state.SetOption("isGenArsenal", true);
	}
	public override bool ChunkRule(GenerationState state)
	{
		return state.GetOption<bool>("isNeedArsenal");
	}
}
