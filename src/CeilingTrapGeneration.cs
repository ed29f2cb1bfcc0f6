/*
 * Rule for a ceiling trap in a chunk that already has objects: it snaps up, and both of its side
 * edges must reach down onto snap floors that are not pits.
 */
using System;
using UnityEngine;

public class CeilingTrapGeneration : GenerationObject
{
    public const float LEN = 4000f;
    public bool ignoreSlideBridge;

    public override void ComplexRule(GenerationControl control)
    {
        if (!control.IsEmpty())
        {
            // npl and npr are 4000-long vertical segments at the left and right edges, running
            // from the bottom edge down to 4000 below it.
            Bounds npl = new Bounds(new Vector3(-bounds.extents.x, -bounds.extents.y - 2000f), new Vector3(0f, LEN, 0f));
            Bounds npr = new Bounds(new Vector3(bounds.extents.x, -bounds.extents.y - 2000f), new Vector3(0f, LEN, 0f));
            control.OR(control.Get_SpaceChunk(GenerationControl.Snap.UP, 0f, 100000f));

            Func<GenerationObject, bool> localCtrl;

            // With ignoreSlideBridge set, SlideBridge and Trap_12_TramplineSegment pieces also do
            // not count as floor under the edges.
            if (ignoreSlideBridge)
            {
                localCtrl = p => (p.altGroupId == "SnapFloor" ||
                                    p.altGroupId == "StrongSnapFloor") &&
                                 (p.groupId != "Pit" && p.nameId != "SlideBridge" &&
                                 p.nameId != "Trap_12_TramplineSegment");
            }
            else
            {
                localCtrl = p => (p.altGroupId == "SnapFloor" ||
                                    p.altGroupId == "StrongSnapFloor") &&
                                 (p.groupId != "Pit");
            }


            control.AND(control.Get_OutContains(localCtrl, npl));
            control.AND(control.Get_OutContains(localCtrl, npr));
            control.EXCEPT(control.Get_FullSpace());
        }
    }

    public override bool ChunkRule(GenerationState state)
    {
        return state.GetOption<float>("difficultFactor") >= difficult;
    }
}
