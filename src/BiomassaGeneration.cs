/*
 * Rule for a biomassa object in one of three placements chosen by type: up and to the right of the
 * last Floor0, on top of floor, or hanging over snap floors below. Its chunk rule compares the
 * biomassaCounterTime option with its count and threshold. Once planned, it records biomassaCount
 * as the biomassaToRemove option.
 */
using System;
using UnityEngine;

public class BiomassaGeneration : GenerationObject
{
    public const float WIDTH_FLOOR = 128f;
    
    public enum Type
    {
        FLOOR_TOP,
        FLOOR_IN,
        SPACE
    }
    public const float LEN = 4000f;

    public Type type;

    public int biomassaCount = 0;
    public int biomassaThreshold = 0;
    public bool isIgnoreBiomassaThreshold = false;

	public override void ComplexRule (GenerationControl control)
	{
        switch (type)
        {
            case Type.FLOOR_IN:
                {
                    // A point 120 units to the right of and 65 units above the object's top-right
                    // corner.
                    Bounds br = new Bounds(new Vector3(bounds.extents.x + 40f * 3f, bounds.extents.y + 13 * 5f), Vector3.zero);
                    
                    control.OR(control.Get_OutCornerUpRightContainsLastOnly(p => p.nameId == "Floor0", br));
                    
                    control.EXCEPT(control.Get_FullSpace(p => p.nameId == "BiomassaOn"));
                }
                break;
            case Type.FLOOR_TOP:
                {
                    // Points 10 units inside the two bottom corners; both must lie over Floor
                    // group objects.
                    Bounds bl = new Bounds(new Vector3(-bounds.extents.x + 10f, -bounds.extents.y), Vector3.zero);
                    Bounds br = new Bounds(new Vector3(bounds.extents.x - 10f, -bounds.extents.y), Vector3.zero);

                    control.OR(control.Get_OutContains(p => p.groupId == "Floor", bl));
                    control.AND(control.Get_OutContains(p => p.groupId == "Floor", br));

                    control.EXCEPT(control.Get_FullSpace());
                }
                break;
            case Type.SPACE:
                {
                    // A vertical segment at x 0, 4000 long and centred 2000 below the bottom edge,
                    // so it spans from the bottom edge down to 4000 below it.
                    Bounds b = new Bounds(new Vector3(0, -bounds.extents.y - 2000f), new Vector3(0f, LEN, 0f));
                    
                    control.OR(control.Get_SpaceChunk(GenerationControl.Snap.FILL, 100000f, 0f));
                    control.AND(control.Get_OutContains(p => p.altGroupId == "SnapFloor" || 
                                                        p.altGroupId == "StrongSnapFloor", b
                                                        ));

                    // The EXCEPT term here covers only objects outside the Decoration group.
                    control.EXCEPT(control.Get_FullSpace(p => p.groupId != "Decoration"));
                }
                break;
        }
	}


    public override void PutToPlanGeneration(GenerationState state)
    {
        state.AddOption("biomassaToRemove", biomassaCount);
    }

    public override bool ChunkRule(GenerationState state)
    {
        // With isIgnoreBiomassaThreshold set, the counter time is not read at all.
        if (isIgnoreBiomassaThreshold)
        {
            return true;
        }
        float time = state.GetOption<float>("biomassaCounterTime");
        // Both conditions must hold: with a threshold of 10 and a count of 15, a time of 12 fails
        // and a time of 15 passes.
        return time > biomassaThreshold && time >= biomassaCount;
    }
}
