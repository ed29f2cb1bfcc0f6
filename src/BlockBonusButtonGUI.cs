/*
 * A button that owns a tap checkbox, an icon with its own check, and an info sub-button, and
 * splits clicks into two callbacks by whether the pointer lies inside the info button. The isCheck
 * setter keeps all three children in step, and the release and leave handlers reapply that state
 * after each press.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using System;

public class BlockBonusButtonGUI : ButtonGUI {
	public Action<BlockBonusButtonGUI, MouseEvent> clickBlock;
	public Action<BlockBonusButtonGUI, MouseEvent> clickInfo;
	public string nameID;
	TextField _label;
	TextField _cost;
	CheckGUI _tap;
	MultiCheckGUI _multiButton;
	MultiButtonGUI _infoButton;
	
	public BlockBonusButtonGUI(MovieClip mc, ContainerGUI container) : base(mc, container) {
		_label = FIND<TextField>("content/label");
		_cost = FIND<TextField>("content/cost");
		_infoButton = new MultiButtonGUI(FIND<MovieClip>("content/multiButton"), _container);
		_tap = new CheckGUI(FIND<MovieClip>("content/tap"), _container);
		// The tap checkbox and the icon get no mouse input of their own, so their look is driven
		// only through isCheck and _Up.
		_tap.active = false;
		_multiButton = new MultiCheckGUI(FIND<MovieClip>("ico"), _container);
		_multiButton.active = false;
		
		_infoButton.numButton = 1;
		mc.stopAll();
		mc.buttonMode = false;
		
		this.click += _Click;
		this.down += _Down;
		this.up += _Up;
		this.leave += _Up;
	}
	
	#region Interfaces
	public bool isCheck { 
		get { return _tap.isCheck; }
		set {
			_tap.isCheck = value;
			_multiButton.check.isCheck = value;
			_infoButton.numButton = value ? 2 : 1;
		}
	}
	public string text {
		get { return _label.text; }
		set { _label.text = value; }
	}
	public TextField label { get { return _label; } }
	public TextField costLabel { get { return _cost; } }
	public int cost {
		// int.Parse throws if the cost text is not a plain integer.
		get { return int.Parse(_cost.text); }
		set {
			_cost.text = value.ToString();
		}
	}
	public int icoID {
		get { return _multiButton.numButton; }
		set { _multiButton.numButton = value; }
	}
	public CheckGUI check { get { return _multiButton.check; } }
	#endregion
	/////////////////////////////////////////////
	//
	// PRIVATE METHODS
	//
	/////////////////////////////////////////////
	#region Private methods
	void _Click(ButtonGUI b, MouseEvent e) {
		if (_IsButtonInfo(e)) {
			if (clickInfo != null) clickInfo(this, e);
		} else {
			if (clickBlock != null) clickBlock(this, e);
		}
	}
	void _Down(ButtonGUI b, MouseEvent e) {}
	void _Up(ButtonGUI b, MouseEvent e) {
		_infoButton.numButton = isCheck ? 2 : 1;
		if (isCheck) _tap.Check();
		else _tap.Uncheck();
	}
	bool _IsButtonInfo(MouseEvent e) {
		// The pointer's stage coordinates are divided by the stage scale so they are in the same
		// space as the bounds.
		return _infoButton.mc.getBounds(_infoButton.mc.stage).contains(
			e.stageX / _infoButton.mc.stage.scaleX,
			e.stageY / _infoButton.mc.stage.scaleY);
	}
	#endregion
}
