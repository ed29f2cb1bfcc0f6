/*
 * Rule for a bonus floor of kind ITEM or CLONE, generated only while the matching isNeedBonusPlace
 * or isNeedClonePlace option is set. Once planned, it clears that flag and sets the matching isGen
 * option, so later checks for the same kind fail.
 */
using System;
using UnityEngine;

public class BonusFloorGeneration : GenerationObject
{
    public enum Type
    {
        ITEM,
        CLONE
    }

    public Type type;

	public override void ComplexRule (GenerationControl control)
	{
        if (_IsGen(control.state))
        {
            // Only when the chunk has no Bonus group object: one Floor0S is queued, and both
            // bottom corners, 5 units in, must rest over Floor.
            if (control.IsEmpty(p => p.groupId == "Bonus"))
            {
                control.AddToGenerate("Floor0S", 1);

                Bounds bl = new Bounds(new Vector3(-bounds.extents.x + 5, -bounds.extents.y), Vector3.zero);
                Bounds br = new Bounds(new Vector3(bounds.extents.x - 5, -bounds.extents.y), Vector3.zero);

                control.OR(control.Get_OutContains(x => x.groupId == "Floor", bl));
                control.AND(control.Get_OutContains(x => x.groupId == "Floor", br));

                control.EXCEPT(control.Get_FullSpace());
            }
        }
	}

    public override void PutToPlanGeneration(GenerationState state)
    {
        if (type == Type.CLONE)
        {
            state.SetOption<bool>("isNeedClonePlace", false);
            state.SetOption<bool>("isGenClonePlace", true);
        }
        else
        {
            state.SetOption<bool>("isNeedBonusPlace", false);
            state.SetOption<bool>("isGenBonusPlace", true);
        }
    }

    public override bool ChunkRule(GenerationState state)
    {
        return _IsGen(state);
    }

    private bool _IsGen(GenerationState state)
    {
        // Each kind reads only its own flag, so a CLONE request never enables an ITEM piece.
        return (type == Type.CLONE && state.GetOption<bool>("isNeedClonePlace")) || 
            (type == Type.ITEM && state.GetOption<bool>("isNeedBonusPlace"));
    }
}
