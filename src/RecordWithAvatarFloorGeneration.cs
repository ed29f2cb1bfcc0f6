/*
 * Places a RecordWithAvatar object on floor while isNeedRecordWithAvatarPlace is set and isNetwork
 * is not. Two Floor0S are queued before it and two after. PutToPlanGeneration then swaps the need
 * flag for isGenRecordWithAvatarPlace.
 */
using UnityEngine;

public class RecordWithAvatarFloorGeneration : GenerationObject
{
	public override void ComplexRule(GenerationControl control)
	{
		if (control.IsEmpty(p => p.nameId == GenerationObjectNameId.RecordWithAvatar))
		{
			// количество платформ на которых уже нельзя будет сгенерить поверхность
			control.AddToGenerate("Floor0S", 2);
			// Points 5 units in from both bottom corners must meet Floor-group objects, after
			// which the Get_FullSpace area is excluded.
			Bounds bl = new Bounds(new Vector3(-bounds.extents.x + 5, -bounds.extents.y), Vector3.zero);
			Bounds br = new Bounds(new Vector3(bounds.extents.x - 5, -bounds.extents.y), Vector3.zero);
			control.OR(control.Get_OutContains(x => x.groupId == GenerationObjectGroupId.Floor, bl));
			control.AND(control.Get_OutContains(x => x.groupId == GenerationObjectGroupId.Floor, br));
			control.EXCEPT(control.Get_FullSpace());

			control.AfterAddToGenerate("Floor0S", 2);
		}
	}
	public override void PutToPlanGeneration(GenerationState state)
	{
		state.SetOption("isNeedRecordWithAvatarPlace", false);
		state.SetOption("isGenRecordWithAvatarPlace", true);
	}
	public override bool ChunkRule(GenerationState state)
	{
		return state.GetOption<bool>("isNeedRecordWithAvatarPlace") && !state.GetOption<bool>("isNetwork");
	}
}
