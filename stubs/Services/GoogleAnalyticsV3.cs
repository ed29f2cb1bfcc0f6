// Stand-in for the Google Analytics V3 plug-in's GoogleAnalyticsV3 component: every hit is written to the log (Debug.Log), nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	/// <summary>
	/// The tracking code is never read here, while the real component sends its hits to the
	/// analytics property that code names.
	/// </summary>
	public string androidTrackingCode;
	public string bundleIdentifier;
	public string bundleVersion;

	void _Hit(string text)
	{
		Debug.Log("[GoogleAnalyticsV3] " + text);
	}

	public void StartSession()
	{
		_Hit(string.Format("StartSession ({0} {1})", bundleIdentifier, bundleVersion));
	}

	public void StopSession()
	{
		_Hit("StopSession");
	}

	public void LogScreen(string title)
	{
		_Hit("LogScreen: " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		_Hit(string.Format("LogEvent: category = {0}, action = {1}, label = {2}, value = {3}", eventCategory, eventAction, eventLabel, value));
	}

	public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode)
	{
		_Hit(string.Format("LogItem: transID = {0}, name = {1}, sku = {2}, category = {3}, price = {4}, quantity = {5}, currency = {6}", transID, name, sku, category, price, quantity, currencyCode));
	}

	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
	{
		_Hit(string.Format("LogTransaction: transID = {0}, affiliation = {1}, revenue = {2}, tax = {3}, shipping = {4}, currency = {5}", transID, affiliation, revenue, tax, shipping, currencyCode));
	}
}
