/*
 * A start place built only while none exists yet. Eight Floor0S are queued before it, then five
 * Floor0S and three Back0Size3 after it, and it rests on the last floor below its bottom.
 */
using UnityEngine;

public class StartPlaceGeneration : GenerationObject {

	public const float WIDTH_FLOOR = 256f;

	public override void ComplexRule(GenerationControl control) {
		if (control.IsEmpty(x => x.nameId == "StartPlace")) {
			control.AddToGenerate("Floor0S", 8);

			var searchRegion = new Bounds(new Vector3(0, -bounds.extents.y), new Vector3(0, 0));

			control.OR(control.Get_InContainsLastOnly(x => x.groupId == "Floor", searchRegion));
			control.EXCEPT(control.Get_FullSpace());
			control.AfterAddToGenerate("Floor0S", 5);
			control.AfterAddToGenerate("Back0Size3", 3);
		}
	}
}
