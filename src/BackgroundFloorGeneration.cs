/*
 * Rule for a background floor piece that must sit on Floor group objects, used only once the
 * difficultFactor option reaches the object's difficult value.
 */
using UnityEngine;

public class BackgroundFloorGeneration : GenerationObject
{
    public const float WIDTH_FLOOR = 128f;
	public override void ComplexRule (GenerationControl control)
	{
        // Bounds take a centre and a size: bt is a 128-wide segment along the bottom edge (x from
        // -64 to 64), and bl and br are points 5 units inside the two bottom corners.
        Bounds bt = new Bounds(new Vector3(0, -bounds.extents.y), new Vector3(WIDTH_FLOOR, 0, 0));
        Bounds bl = new Bounds(new Vector3(-bounds.extents.x + 5, -bounds.extents.y), Vector3.zero);
        Bounds br = new Bounds(new Vector3(bounds.extents.x - 5, -bounds.extents.y), Vector3.zero);

        control.OR(control.Get_InContains(x => x.groupId == "Floor", bt));
        control.AND(control.Get_OutContains(x => x.groupId == "Floor", bl));
        control.AND(control.Get_OutContains(x => x.groupId == "Floor", br));

        control.EXCEPT(control.Get_FullSpace());
	}

    public override bool ChunkRule(GenerationState state)
    {
        return state.GetOption<float>("difficultFactor") >= difficult;
    }
}
