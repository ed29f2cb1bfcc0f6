using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Invisible Graphic that draws no mesh but accepts every raycast, so it blocks clicks on the UI
/// behind it.
/// </summary>
public class LockerUI : Graphic {

	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		return true;
	}
	
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		base.OnPopulateMesh (vh);
		vh.Clear ();
	}
}
