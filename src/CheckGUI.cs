/*
 * A toggle that keeps a checked flag and plays labelled timeline ranges for checked, unchecked,
 * pressed, released, disabled and fade-in looks. Clicking flips isCheck, which replays the
 * matching look through _Refresh. Setting active attaches or removes the mouse listeners the same
 * way ButtonGUI does, and each handler is ignored while the container is inactive.
 */
using pumpkin.display;
using pumpkin.events;
using System;

public class CheckGUI : ElementGUI {
	public Action<CheckGUI, MouseEvent> change;
	public Action<CheckGUI, MouseEvent> up;
	public Action<CheckGUI, MouseEvent> down;
	public Action<CheckGUI, MouseEvent> leave;
	State _state;
	bool _isReact;
	/// <summary>
	/// The logical value; _state only tracks which animation was started last.
	/// </summary>
	bool _isCheck;
	
	public CheckGUI(MovieClip mc, ContainerGUI container) : base(mc, container) {
		active = true;
		mc.buttonMode = true;
		InitAnim();
	}
	
	#region Interfaces
	public bool isCheck {
		get { return _isCheck; }
		set {
			if (_isCheck != value) {
				_isCheck = value;
				_Refresh();
			}
		}
	}
	public void InitAnim() {
		_state = State.UNCKECK;
		_mc.stop();
		_mc.setFrameLabel("uncheck");
	}
	public void Up() {
		// Runs only if the clip has an "up" label; otherwise the state stays as it was and the
		// release keeps the current look.
		if (_state != State.UP && mc.getFrameLabel("up") != 0) {
			_state = State.UP;
			Reference.gui.BreakPlay(_mc);
			Reference.gui.PlayFromTo(_mc, "up", "down", (x) => {
				// Setting UNKNOW first matters because Check and Uncheck skip when already in
				// their state, so this forces the checked or unchecked look to replay after the
				// release animation.
				_state = State.UNKNOW; _Refresh();
			});
		}
	}
	public void Down() {
		if (_state != State.DOWN) {
			_state = State.DOWN;
			Reference.gui.BreakPlay(_mc);
			if (mc.getFrameLabel("down") != 0) {
				Reference.gui.PlayFromTo(_mc, "down", "_END");
			}
		}
	}
	public void Uncheck() {
		if (_state != State.UNCKECK) {
			_state = State.UNCKECK;
			Reference.gui.BreakPlay(_mc);
			// Without an "uncheckEnd" label, the unchecked range runs until the "check" label, so
			// it stops where the checked section begins.
			if (mc.getFrameLabel("uncheckEnd") != 0) {
				Reference.gui.PlayFromTo(_mc, "uncheck", "uncheckEnd");
			} else {
				Reference.gui.PlayFromTo(_mc, "uncheck", "check");
			}
		}
	}
	public void Disable() {
		if (_state != State.DISABLE) {
			_state = State.DISABLE;
			Reference.gui.BreakPlay(_mc);
			if (mc.getFrameLabel("disable") != 0) { 
				Reference.gui.PlayFromTo(_mc, "disable", "_END");
			} else {
				_mc.setFrameLabel("uncheck");
			}
		}
	}
	public void Check() {
		if (_state != State.CHECK) {
			_state = State.CHECK;
			Reference.gui.BreakPlay(_mc);
			if (mc.getFrameLabel("checkEnd") != 0) {
				Reference.gui.PlayFromTo(_mc, "check", "checkEnd");
			} else {
				Reference.gui.PlayFromTo(_mc, "check", "down");
			}
		}
	}
	public void FadeIn() {
		if (_state != State.FADEIN) {
			_state = State.FADEIN;
			Reference.gui.BreakPlay(_mc);
			Reference.gui.PlayFromTo(_mc, "fadeIn", "uncheck");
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
	public enum State { UNKNOW, CHECK, UNCKECK, DOWN, UP, DISABLE, FADEIN }
	#endregion
	#region Private methods
	protected void _React(bool val) {
		if (_isReact != val) {
			_isReact = val;
			if (val) {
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
			// Leaving redraws from isCheck, which replaces a pressed look unless a release
			// animation is running.
			_Refresh();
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
			// The toggle calls _Refresh through the setter, before the sound plays and the change
			// callback runs.
			isCheck = !isCheck;
			PlaySound("GUI_CheckBoxClick");
			if (change != null) change(this, (MouseEvent)e);
		}
	}
	void _Refresh() {
		// While the release animation plays, the refresh is skipped, and the completion callback
		// in Up reapplies the check state afterward.
		if (_state != State.UP) {
			if (_isCheck) {
				Check();
			} else {
				Uncheck();
			}
		}
	}
	#endregion
	#region Overrides
	public override void Dispose() {
		base.Dispose();
		_React(false);
	}
	#endregion
}
