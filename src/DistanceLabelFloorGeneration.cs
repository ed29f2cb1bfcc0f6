/*
 * Places a DistLbl object on floor while isNeedDistancePlace is set. Once it is planned,
 * PutToPlanGeneration clears that option and sets isGenDistancePlace.
 */
using UnityEngine;

public class DistanceLabelFloorGeneration : GenerationObject
{
	public override void ComplexRule(GenerationControl control)
	{
		// Skipped if a DistLbl is already present. Otherwise the points 5 units in from both
		// bottom corners must meet Floor-group objects, and the Get_FullSpace area is excluded.
		if (control.IsEmpty(p => p.nameId == "DistLbl"))
		{
			// количество платформ на которых уже нельзя будет сгенерить поверхность
			control.AddToGenerate("Floor0S", 1);
			Bounds bl = new Bounds(new Vector3(-bounds.extents.x + 5, -bounds.extents.y), Vector3.zero);
			Bounds br = new Bounds(new Vector3(bounds.extents.x - 5, -bounds.extents.y), Vector3.zero);
			control.OR(control.Get_OutContains(x => x.groupId == GenerationObjectGroupId.Floor, bl));
			control.AND(control.Get_OutContains(x => x.groupId == GenerationObjectGroupId.Floor, br));
			control.EXCEPT(control.Get_FullSpace());
		}
	}
	public override void PutToPlanGeneration(GenerationState state)
	{
		state.SetOption("isNeedDistancePlace", false);
		state.SetOption("isGenDistancePlace", true);
	}
	public override bool ChunkRule(GenerationState state)
	{
		return state.GetOption<bool>("isNeedDistancePlace");
	}
}
