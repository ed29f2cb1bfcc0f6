/*
 * A clickable clip that plays labelled timeline ranges for its up, down, disabled and fade-in
 * looks and forwards mouse events to public callbacks. Setting active attaches or removes the four
 * mouse listeners and resets or disables the look. Each handler does nothing while its container
 * is inactive. Each look method records its state and returns early if it is already in it, so
 * repeated events don't restart an animation.
 */
using pumpkin.display;
using pumpkin.events;
using System;

public class ButtonGUI : ElementGUI {
	public Action<ButtonGUI, MouseEvent> click;
	public Action<ButtonGUI, MouseEvent> up;
	public Action<ButtonGUI, MouseEvent> down;
	public Action<ButtonGUI, MouseEvent> leave;
	/// <summary>
	/// The last look requested; Up, Down, Disable and FadeIn check it to avoid replaying.
	/// </summary>
	State _state;
	bool _isReact;
	
	public ButtonGUI(MovieClip mc, ContainerGUI container) : base(mc, container) {
		active = true;
		mc.buttonMode = true;
		InitAnim();
	}
	
	#region Interfaces
	public void InitAnim() {
		_state = State.UP;
		_mc.stop();
		// The resting pose is the frame labelled "down", which is also where the "up" range ends.
		_mc.setFrameLabel("down");
	}
	public void Up() {
		if (_state != State.UP) {
			_state = State.UP;
			// A result of 0 or less counts as the label being absent, and then only the state
			// changes.
			if (_mc.getFrameLabel("up") > 0) {
				Reference.gui.BreakPlay(_mc);
				Reference.gui.PlayFromTo(_mc, "up", "down");
			}
		}
	}
	public void Disable() {
		if (_state != State.DISABLE) {
			_state = State.DISABLE;
			if (_mc.getFrameLabel("disable") > 0) {
				Reference.gui.BreakPlay(_mc);
				if (mc.getFrameLabel("disable") != 0) { 
					Reference.gui.PlayFromTo(_mc, "disable", "_END");
				} else {
					_mc.setFrameLabel("down");
				}
			}
		}
	}
	public void Down() {
		if (_state != State.DOWN) {
			_state = State.DOWN;
			if (_mc.getFrameLabel("down") > 0) {
				Reference.gui.BreakPlay(_mc);
				// With a "disable" label, the press range ends there instead of running to the
				// last frame.
				if (_mc.getFrameLabel("disable") == 0) { 
					Reference.gui.PlayFromTo(_mc, "down", "_END");
				} else {
					Reference.gui.PlayFromTo(_mc, "down", "disable");
				}
			}
		}
	}
	public void FadeIn() {
		if (_state != State.FADEIN) {
			_state = State.FADEIN;
			if (_mc.getFrameLabel("fadeIn") > 0) {
				Reference.gui.BreakPlay(_mc);
				Reference.gui.PlayFromTo(_mc, "fadeIn", "up");
			}
		}
	}
	#endregion
	#region Properties
	public bool active { 
		get { return _isReact; }
		set { _React(value); }
	}
	#endregion
	#region Enums
	public enum State { UP, DOWN, DISABLE, FADEIN }
	#endregion
	#region Private methods
	protected void _React(bool val) {
		if (_isReact != val) {
			_isReact = val;
			if (val) {
				// The hasEventListener checks keep a listener from being added or removed twice.
				if (!_mc.hasEventListener(MouseEvent.CLICK)) _mc.addEventListener(MouseEvent.CLICK, _Click_Event);
				if (!_mc.hasEventListener(MouseEvent.MOUSE_DOWN)) _mc.addEventListener(MouseEvent.MOUSE_DOWN, _Down_Event);
				if (!_mc.hasEventListener(MouseEvent.MOUSE_UP)) _mc.addEventListener(MouseEvent.MOUSE_UP, _Up_Event);
				if (!_mc.hasEventListener(MouseEvent.MOUSE_LEAVE)) _mc.addEventListener(MouseEvent.MOUSE_LEAVE, _Leave_Event);
				InitAnim();
			} else {
				if (_mc.hasEventListener(MouseEvent.CLICK)) _mc.removeEventListener(MouseEvent.CLICK, _Click_Event);
				if (_mc.hasEventListener(MouseEvent.MOUSE_DOWN)) _mc.removeEventListener(MouseEvent.MOUSE_DOWN, _Down_Event);
				if (_mc.hasEventListener(MouseEvent.MOUSE_UP)) _mc.removeEventListener(MouseEvent.MOUSE_UP, _Up_Event);
				if (_mc.hasEventListener(MouseEvent.MOUSE_LEAVE)) _mc.removeEventListener(MouseEvent.MOUSE_LEAVE, _Leave_Event);
				Disable();
			}
		}
	}
	void _Leave_Event(CEvent e) {
		if (_container.isActive) {
			Up();
			if (leave != null) leave(this, (MouseEvent)e);
		}
	}
	void _Down_Event(CEvent e) {
		if (_container.isActive) {
			Down();
			if (down != null) down(this, (MouseEvent)e);
		}
	}
	void _Up_Event(CEvent e) {
		if (_container.isActive) {
			Up();
			if (up != null) up(this, (MouseEvent)e);
		}
	}
	void _Click_Event(CEvent e) {
		if (_container.isActive) {
			// The click sound plays before the callback runs.
			PlaySound("GUI_ButtonClick");
			if (click != null) click(this, (MouseEvent)e);
		}
	}
	#endregion
	#region Overrides
	public override void Dispose() {
		// Removing the listeners on dispose also plays the disabled look through Disable.
		base.Dispose();
		_React(false);
	}
	#endregion
}
