/*
 * Binds a checkbox clip and a description text field. Frame 2 of the check child means complete
 * and frame 1 not, so any frame other than 2 reads as incomplete.
 */
using UnityEngine;


using pumpkin.display;

using pumpkin.text;



public class TargetCheckGUI : ElementGUI 

{

	//instance

	private MovieClip _mcCheckComplite;

	private TextField _descriptionLabel;



	public TargetCheckGUI(MovieClip mc, ContainerGUI container) : base(mc, container)

	{

		_mcCheckComplite = mc.getChildByName<MovieClip>("check");		

		_descriptionLabel = mc.getChildByName<TextField>("desc");

		// Stops the clips so that the frame set later stays shown.
		mc.stopAll();

	}



	public bool isComplite 

	{

		get {

			return _mcCheckComplite.currentFrame == 2;

		}

		set {

			_mcCheckComplite.setFrame(value ? 2 : 1);

		}

	}



	public string description 

	{

		get {

			return _descriptionLabel.text;

		}

		set {

			_descriptionLabel.text = value;

		}

	}

}
