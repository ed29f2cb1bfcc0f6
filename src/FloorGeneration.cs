/*
 * Rule for a floor piece that chains onto earlier floor in a chunk, open once difficultFactor
 * reaches difficult. The first floor snaps to a stored snap-point height or to the bottom-left
 * corner. Later floors are tied by their top-left corner to a snap floor at a height range that
 * widens with difficulty, plus a downward space term. Every path except the isNotFirst return ends
 * with EXCEPT, a TRY_STEP and, if set, one queued Floor0.
 */
using UnityEngine;

public class FloorGeneration : GenerationObject
{
    public const float STEP_FLOOR = 55f;
    public const float HEIGHT_FLOOR = 255F;
    public const float DELTA_HEIGHT_FLOOR_FACTOR = 0.2f;
    public const float FLOOR_HEIGHT_MAX_FACTOR = 0.1f;

    public bool isSwitchOffDeltaHeight = false;
    public bool isOnlyDown = false;
    public bool isAfterGenerateFloor = false;

    public bool isNotFirst = false;

	public override void ComplexRule (GenerationControl control)
	{
        if (isNotFirst && control.IsEmpty())
        {
            return;
        }
        else if (control.IsEmpty())
        {
            if (control.IsOption(FloorStreamGeneration.SNAP_FLOOR_POINT))
            {
                Vector3 topPoint = control.GetOption<Vector3>(FloorStreamGeneration.SNAP_FLOOR_POINT);
                // _InverseLerp maps the point's y to a fraction of the chunk height: a chunk
                // height of 1000 and a floor height of 200 give a range of -300 to 500, so y = 100
                // maps to 0.5.
                control.OR(control.Get_SnapLineChunk(GenerationControl.SnapLine.HORIZONTAL,
                    _InverseLerp(-control.optChunkSize.y / 2f + bounds.size.y, control.optChunkSize.y / 2f, topPoint.y)));
            }
            else
            {
                control.OR(control.Get_SpaceChunk(GenerationControl.Snap.LEFT, 0f, 0f));
                control.AND(control.Get_SpaceChunk(GenerationControl.Snap.DOWN, 0f, 0f));
            }
        }
        else
        {
            if (isSwitchOffDeltaHeight)
            {
                Bounds bl = new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y, 0f), Vector3.zero);
                control.OR(control.Get_OutCornerUpRightContainsLastOnly(p => p.altGroupId == "SnapFloor" || p.altGroupId == "StrongSnapFloor", bl));
            }
            else
            {
                // Rises by 0.2 per difficultFactor point above 1, capped at 1: a factor of 3 gives
                // 255 * 0.4 = 102, and a factor of 1 or below gives 0.
                float deltaHeight = HEIGHT_FLOOR * Mathf.Clamp01((control.GetOption<float>("difficultFactor") - 1f) * DELTA_HEIGHT_FLOOR_FACTOR);

                // With isOnlyDown, the segment runs from the top-left corner upward by
                // deltaHeight; otherwise it is centred on that corner. StrongSnapFloor is matched
                // only at the exact point bl.
                Bounds bt = isOnlyDown ? new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y + deltaHeight / 2f, 0f), new Vector3(0f, deltaHeight, 0f)) :
                                         new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y, 0f), new Vector3(0f, deltaHeight, 0f));
                Bounds bl = new Bounds(new Vector3(-bounds.extents.x, bounds.extents.y, 0f), Vector3.zero);

                control.OR(control.Get_OutCornerUpRightContainsLastOnly(p => p.altGroupId == "SnapFloor", bt));
                control.OR(control.Get_OutCornerUpRightContainsLastOnly(p => p.altGroupId == "StrongSnapFloor", bl));
            }

            // With the default -256, a chunk height of 1000 gives 100 + 256 = 356 as the first
            // argument and an offset of (0, -128).
            control.AND(control.Get_SpaceChunk(GenerationControl.Snap.DOWN, control.optChunkSize.y * FLOOR_HEIGHT_MAX_FACTOR - GetFloorDownDeltaY(), 100000f, new Vector2(0f, GetFloorDownDeltaY() / 2f)));
        }

        control.EXCEPT(control.Get_FullSpace());
        control.TRY_STEP(new Vector2(1f, STEP_FLOOR), false);

        if (isAfterGenerateFloor) control.AfterAddToGenerate("Floor0", 1);
	}

    public override bool ChunkRule(GenerationState state)
    {
        return state.GetOption<float>("difficultFactor") >= difficult;
    }

    private float _InverseLerp(float min, float max, float value)
    {
        return (value - min) / (max - min);
    }

    protected virtual float GetFloorDownDeltaY()
    {
        return -256f;
    }
}
