/*
 * Binds description, biomass and progress text fields plus a progress bar to one clip. progress is
 * a fraction and progressFactor is the total count.
 */
using UnityEngine;


using pumpkin.display;

using pumpkin.text;



public class TargetLabelGUI : ElementGUI 

{

	//instance

	private TextField _descriptionLabel;

	private TextField _biomassaLabel;

	private TextField _progressLabel;



	private float _progress;

	private float _progressFactor;



	private BarGUI _progressBar;



	public TargetLabelGUI(MovieClip mc, ContainerGUI container) : base(mc, container)

	{

		_descriptionLabel = mc.getChildByName<TextField>("descLabel");

		_biomassaLabel = mc.getChildByName<TextField>("bioLabel");

		_progressLabel = mc.getChildByName<TextField>("proLabel");



		_progressBar = new BarGUI(mc.getChildByName<MovieClip>("progressbar"), _container);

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



	public string biomassa 

	{

		get {

			return _biomassaLabel.text;

		}

		set {

			_biomassaLabel.text = value;

		}

	}



	public float progress 

	{

		get {

			return _progress;

		}

		set {

			_progress = value;

			_Refresh();

		}

	}





	public float progressFactor 

	{

		get {

			return _progressFactor;

		}

		set {

			_progressFactor = value;

			_Refresh();

		}

	}



	public bool visible 

	{

		get {

			return mc.visible;

		}

		set {

			mc.visible = value;

		}

	}



	private void _Refresh()

	{

		// Both setters call this, so the label and bar stay in step whichever is set last.
		// Progress 0.5 with factor 7 shows "3/7", and before the factor is set the label reads
		// "0/0".
		_progressLabel.text = Mathf.FloorToInt(_progress * _progressFactor) + "/" + Mathf.FloorToInt(_progressFactor);



		// The bar takes the raw fraction, not the scaled count.
		_progressBar.factor = _progress;

	}

}
