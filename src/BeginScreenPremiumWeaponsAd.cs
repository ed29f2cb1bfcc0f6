/*
 * Any click on the ad plays the button sound and deactivates the ad object itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BeginScreenPremiumWeaponsAd : MonoBehaviour, IPointerClickHandler
{
	public Button shopButton;
	
	public void OnPointerClick (PointerEventData eventData)
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick");

		gameObject.SetActive(false);
	}
}
