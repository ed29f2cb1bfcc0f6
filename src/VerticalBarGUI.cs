/*
 * Fills a bar from the bottom by clipping away its top. val 0.25 on a bar 100 high starts the clip
 * at y 75, and val 0 or below hides the bar.
 */
using UnityEngine;

using pumpkin.swf;

using pumpkin.display;



public class VerticalBarGUI : BarGUI 

{

	public VerticalBarGUI(MovieClip mc, ContainerGUI container) : base(mc, container)

	{

	}



	protected override void _Refresh(float val)

	{

		_bar.visible =  val > 0;



		_bar.clipRect = new Rect(0, _bar.height * ( 1 - val ), _bar.width, _bar.height);

	}

}
