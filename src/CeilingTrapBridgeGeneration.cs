/*
 * Rule for a ceiling trap over a pit bridge, used only in a chunk that already has objects and
 * once difficultFactor reaches difficult.
 */
using UnityEngine;

public class CeilingTrapBridgeGeneration : GenerationObject
{
    public const float PIT_WIDTH = 512f;

    public const float LEN = 4000f;

    public override void ComplexRule(GenerationControl control)
    {
        if (!control.IsEmpty())
        {
            // Queues a Floor0 and then a Pit0, plus a further Floor0 through AfterAddToGenerate.
            control.AddToGenerate("Floor0", 1);
            control.AddToGenerate("Pit0", 1);
            control.AfterAddToGenerate("Floor0", 1);
            Bounds npr = new Bounds(new Vector3(bounds.extents.x, -bounds.extents.y - 2000f), new Vector3(0f, LEN, 0f));
            // Both segments run 4000 down from the bottom edge: npr at the right edge and npl 512
            // to its left, and both must meet a Pit object.
            Bounds npl = new Bounds(new Vector3(bounds.extents.x - PIT_WIDTH, -bounds.extents.y - 2000f), new Vector3(0f, LEN, 0f));
            control.OR(control.Get_SpaceChunk(GenerationControl.Snap.UP, 0f, 100000f));
            control.AND(control.Get_OutContains(x => x.groupId == "Pit", npl));
            control.AND(control.Get_OutContains(x => x.groupId == "Pit", npr));
            control.EXCEPT(control.Get_FullSpace(p => p.groupId != "Decoration"));
        }
    }

    public override bool ChunkRule(GenerationState state)
    {
        return state.GetOption<float>("difficultFactor") >= difficult;
    }
}
