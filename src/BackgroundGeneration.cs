/*
 * Rule for a background piece: the first one in an empty chunk snaps to the left edge, while later
 * ones are tied through a vertical segment on their left side and then have the chunk's full space
 * applied with EXCEPT.
 */
using UnityEngine;

public class BackgroundGeneration : GenerationObject
{
	public override void ComplexRule (GenerationControl control)
	{
        if (control.IsEmpty())
        {
            control.OR(control.Get_SpaceChunk(GenerationControl.Snap.LEFT, 0f, 0f));
        }
        else
        {
            Bounds b = new Bounds(-bounds.extents.SetY(0), new Vector3(0, bounds.size.y, 0));
            control.OR(control.Get_InContains(b));
            control.EXCEPT(control.Get_FullSpace());
        }
	}

    public override bool ChunkRule(GenerationState state)
    {
        return state.GetOption<float>("difficultFactor") >= difficult;
    }
}
