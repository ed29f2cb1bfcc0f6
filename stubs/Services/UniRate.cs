// Stand-in for the UniRate plug-in (asks the player to rate the app in the store): the prompt is only written to the log; no store page can open, so nobody rates.
using UnityEngine;

public class UniRate : MonoBehaviour
{
	public delegate void OnUserAttemptToRateDelegate();

	/// <summary>Raised when the player chooses to rate from the prompt (never, as the prompt is only logged).</summary>
	public event OnUserAttemptToRateDelegate OnUserAttemptToRate;

	public string appName = string.Empty;

	const string RatedVersionKey = "UniRateRatedVersion";

	/// <summary>True when the player rated the current version.</summary>
	public bool ratedThisVersion
	{
		get { return PlayerPrefs.GetString(RatedVersionKey, string.Empty) == Application.version; }
	}

	/// <summary>Shows the rate prompt when the network is reachable: here it is written to the log.</summary>
	public void PromptIfNetworkAvailable()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("[UniRate] no network, rate prompt not shown");
			return;
		}
		ShowPrompt();
	}

	public void ShowPrompt()
	{
		Debug.Log("[UniRate] prompt: rate " + (string.IsNullOrEmpty(appName) ? Application.productName : appName) + "? (no answer: no store here)");
	}
}
