/*
 * A button with a text label, taken from a direct "label" text child or, failing that, from the
 * "label" text inside a "label" clip.
 */
using pumpkin.display;
using pumpkin.text;

public class ButtonLabelGUI : ButtonGUI {
	private TextField _label;
	
	public ButtonLabelGUI(MovieClip mc, ContainerGUI container) : base(mc, container) {
		_label = this.FIND<DisplayObject>("label") as TextField;
		if (_label == null) _label = this.FIND<TextField>("label/label");
	}
	
	#region Properties
	public string label {
		get { return _label.text; }
		set { _label.text = value; }
	}
	public TextField labelField { get { return _label; } }
	#endregion
}
