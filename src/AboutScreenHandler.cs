/*
 * Unity menu behaviour that opens external pages, using URL strings read from Labels, when its
 * buttons are pressed, and loads the "Start" scene on back press or Escape.
 */
using UnityEngine;

public class AboutScreenHandler : MonoBehaviour {

	public AboutScreenHandler() {
	}
	
	public void EulaButtonPress() {
		Application.OpenURL(Labels.linkEula);
	}
	
	public void TosButtonPress() {
		Application.OpenURL(Labels.linkTos);
	}
	
	public void PolicyButtonPress() {
		Application.OpenURL(Labels.linkPolicy);
	}
	
	public void RateButtonPress() {
		Application.OpenURL(Labels.linkRate);
	}
	
	public void SiteButtonPress() {
		Application.OpenURL(Labels.linkSite);
	}

	public void BackButtonPress() {
		Application.LoadLevel("Start");
	}

	void Update () {
		// GetKeyDown is true only on the frame the key goes down, so holding Escape triggers one
		// scene load rather than one per frame.
		if(Input.GetKeyDown(KeyCode.Escape)){
			BackButtonPress();
		}
	}
}
