/*
 * Places one EndPlace per chunk. It queues Floor0S pieces before and after it, tests its top-left
 * corner against SnapFloor or StrongSnapFloor objects, and then completes the chunk. ConfigureData
 * assigns it a network group, and PutToPlanGeneration sets isEndPlaceGenerate.
 */
using UnityEngine;

public class EndPlaceGeneration : GenerationObject
{
	public int beforeAddToGenerateFloor = 4;
	public int afterAddToGenerateFloor = 2;

	public override void ComplexRule(GenerationControl control)
	{
		if (control.IsEmpty(p => p.nameId == "EndPlace"))
		{
			control.AddToGenerate("Floor0S", beforeAddToGenerateFloor);
			control.AfterAddToGenerate("Floor0S", afterAddToGenerateFloor);

			// A zero-size point at the top-left corner of this object's bounds.
			Bounds bl = new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y, 0), Vector3.zero);
			control.OR(control.Get_OutCornerUpRightContainsLastOnly(p => (p.altGroupId == "SnapFloor" || p.altGroupId == "StrongSnapFloor"), bl));
			control.EXCEPT(control.Get_FullSpace());

			control.CompleteChunk();
		}
	}

	public override void PutToPlanGeneration(GenerationState state)
	{
		state.SetOption("isEndPlaceGenerate", true);
	}

	public override void ConfigureData(GenerationControl control)
	{
		var activeGroups = control.GetOption<int[]>("networkGroups");
		if (activeGroups != null && activeGroups.Length > 0)
		{
			int index = control.GetOption<int>("endPlaceIndex", 0);
			// Groups are cycled by index. For example, with groups {3, 7} and endPlaceIndex 3, 3 %
			// 2 = 1 picks 7, which is passed as a byte.
			var activeGroup = activeGroups[index % activeGroups.Length];
			control.SetData(new object[] { (byte)activeGroup });
		}
	}

	public override bool ChunkRule(GenerationState state)
	{
		return !state.GetOption<bool>("isSwitchFreeZone");
	}
}
