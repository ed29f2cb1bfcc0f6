using UnityEngine;

/// <summary>
/// Value type for one reminder, holding its id, its delay in seconds from now, and its title,
/// subtitle and ticker texts.
/// </summary>
public struct LocalNotificationDetail
{
	public int id;
	public long secondsFromNow;
	public string title;
	public string subtitle;
	public string ticker;

	public LocalNotificationDetail (int id, long secondsFromNow, string title, string subtitle, string ticker)
	{
		this.id = id;
		this.secondsFromNow = secondsFromNow;
		this.title = title;
		this.subtitle = subtitle;
		this.ticker = ticker;
	}
}
