/*
 * Shows a fill bar by clipping the "bar" child to a fraction of its width; setting factor stores
 * the value clamped to 0–1 and redraws, and the constructor starts the bar empty and hidden.
 */
using pumpkin.display;
using UnityEngine;

public class BarGUI : ElementGUI {
	protected MovieClip _bar;
	protected float _factor;
	protected Vector2 _startPosition;
	
	public BarGUI(MovieClip mc, ContainerGUI container) : base(mc, container) {
		_bar = mc.getChildByName<MovieClip>("bar");
		_bar.hasClipRect = true;
		_startPosition = _bar.GetPosition();
		_Refresh(0);
	}
	
	#region Interfaces
	public float factor {
		get { return _factor; }
		set {
			if (_factor != value) {
				_factor = Mathf.Clamp01(value);
				_Refresh(value);
			}
		}
	}
	#endregion
	/////////////////////////////////////////////
	//
	// PROTECTED METHODS
	//
	/////////////////////////////////////////////
	#region Protected methods
	protected virtual void _Refresh(float val) {
		_bar.visible = (val > 0);
		// The clip starts at the left edge, so a value of 0.5 on a bar 200 wide keeps a 100-wide
		// strip of full height.
		_bar.clipRect = new Rect(0, 0, _bar.width * val, _bar.height);
	}
	#endregion
}
