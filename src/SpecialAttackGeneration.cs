/*
 * Places one SpecialAttack object on floor outside a switch free zone, whenever a mutant or drone
 * start is needed. ComplexRule queues addBefore floors before it and addAfter after it: Floor0,
 * plus Platforms, when isGeneratePlatform is set, otherwise Floor0S. The object must fit against
 * the last Floor object that is not a StartPlace.
 */
using UnityEngine;
public class SpecialAttackGeneration : GenerationObject
{
	public const float WIDTH_FLOOR = 128f;

	public bool isGeneratePlatform = false;

	public int addBefore = 6;
	public int addAfter = 8;

	public override void ComplexRule(GenerationControl control)
	{
		if (control.IsEmpty(p => p.groupId == GenerationObjectGroupId.SpecialAttack))
		{
			if (isGeneratePlatform)
			{
				control.AddToGenerate(GenerationObjectNameId.Floor0, addBefore);
				control.AfterAddToGenerate(GenerationObjectNameId.Floor0, addAfter);
			}
			else
			{
				control.AddToGenerate(GenerationObjectNameId.Floor0S, addBefore);
				control.AfterAddToGenerate(GenerationObjectNameId.Floor0S, addAfter);
			}

			if (isGeneratePlatform)
			{
				// The Platform count comes from control.random.Range(3, 5), and the Platforms are
				// queued after the floors.
				control.AfterAddToGenerate(GenerationObjectNameId.Platform, control.random.Range(3, 5));
			}

			// bc is a 128-unit horizontal segment centred on the bottom edge, and bl and br are
			// points 5 units in from the bottom corners. All three are tested against the last
			// matching floor only.
			Bounds bc = new Bounds(new Vector3(0, -bounds.extents.y), new Vector3(WIDTH_FLOOR, 0, 0));
			Bounds bl = new Bounds(new Vector3(-bounds.extents.x + 5, -bounds.extents.y), Vector3.zero);
			Bounds br = new Bounds(new Vector3(bounds.extents.x - 5, -bounds.extents.y), Vector3.zero);
			control.OR(control.Get_InContainsLastOnly(x => x.groupId == GenerationObjectGroupId.Floor && x.nameId != GenerationObjectNameId.StartPlace, bc));
			control.AND(control.Get_OutContainsLastOnly(x => x.groupId == GenerationObjectGroupId.Floor && x.nameId != GenerationObjectNameId.StartPlace, bl));
			control.AND(control.Get_OutContainsLastOnly(x => x.groupId == GenerationObjectGroupId.Floor && x.nameId != GenerationObjectNameId.StartPlace, br));
			control.EXCEPT(control.Get_FullSpace());
		}
		else
		{
			// A SpecialAttack is already present, so FALSE is applied instead of the space rules.
			control.FALSE();
		}
		// This runs on both branches, so the chunk is completed even when no SpecialAttack is
		// placed.
		control.CompleteChunk();
	}

	public override bool ChunkRule(GenerationState state)
	{
		return !state.GetOption<bool>("isSwitchFreeZone") && (state.GetOption<bool>("isMutantNeedStart") || state.GetOption<bool>("isDronNeedStart"));
	}
}
