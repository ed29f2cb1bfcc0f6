/*
 * Holds the recovery window's buttons and labels, set in the Inspector and read by
 * RecoveryPersonaScreen when it wires the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecoveryPersonaScreenManager : MonoBehaviour
{
	[Header("Add clone")]
	public Button cloneButton;
	public Text biomassLabel;

	[Header("Watch advert")]
	public Button advertButton;
	public Text timesLeftlabel;

    [Header("Network")]
    public Button spectateButton;
}
