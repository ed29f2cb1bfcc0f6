// Stand-in for the Etcetera plug-in (EtceteraAndroid native alerts, EtceteraAndroidManager events) and the game's EtceteraPlugin wrapper: an alert is answered at once by its positive button, on the next frame.
using System;
using UnityEngine;

public class EtceteraAndroidManager : MonoBehaviour
{
	/// <summary>Raised with the text of the button the player pressed.</summary>
	public static event Action<string> alertButtonClickedEvent;

	internal static void _RaiseButton(string button)
	{
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(button);
	}
}

public static class EtceteraAndroid
{
	/// <summary>Shows a native alert: it is logged and answered with the positive button on the next frame.</summary>
	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log(string.Format("[EtceteraAndroid] alert '{0}': {1} [{2}] [{3}] -> {2}", title, message, positiveButton, negativeButton));
		StandInFrameQueue.Next(() =>
		{
			if (positiveButton != null) EtceteraAndroidManager._RaiseButton(positiveButton);
		});
	}
}

public static class EtceteraPlugin
{
	public static void ShowAlert(string title, string message, string positiveButton, string negativeButton)
	{
		EtceteraAndroid.showAlert(title, message, positiveButton, negativeButton);
	}
}
