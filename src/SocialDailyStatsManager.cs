/*
 * Holds references for the daily-stats panel and relays its four animation phases (in and out,
 * each with start and finish) as static events. Each private handler logs first and then raises
 * its event only when a listener is attached. Because the events are static, subscribers are
 * shared across all instances and stay attached until they unsubscribe themselves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SocialDailyStatsManager : MonoBehaviour
{
	public GameObject effectBiomass;
	public Button closeButton;
	public Transform loadingIndicator;
	public Transform rowLegendContainer;
	public Transform rowStatsContainer;
	public Transform rowRewardsContainer;

	public static event Action SocialDailyStatsInAnimStartedEvent;
	public static event Action SocialDailyStatsInAnimFinishedEvent;

	public static event Action SocialDailyStatsOutAnimStartedEvent;
	public static event Action SocialDailyStatsOutAnimFinishedEvent;

	private void OnSocialDailyStatsInAnimStarted()
	{
		D.Log("=== OnSocialDailyStatsInAnimStarted ===");
		if (SocialDailyStatsInAnimStartedEvent != null) SocialDailyStatsInAnimStartedEvent();
	}

	private void OnSocialDailyStatsInAnimFinished()
	{
		D.Log("=== OnSocialDailyStatsInAnimFinished ===");
		if (SocialDailyStatsInAnimFinishedEvent != null) SocialDailyStatsInAnimFinishedEvent();
	}

	private void OnSocialDailyStatsOutAnimStarted()
	{
		D.Log("=== OnSocialDailyStatsOutAnimStarted ===");
		if (SocialDailyStatsOutAnimStartedEvent != null) SocialDailyStatsOutAnimStartedEvent();
	}

	private void OnSocialDailyStatsOutAnimFinished()
	{
		D.Log("=== OnSocialDailyStatsOutAnimFinished ===");
		if (SocialDailyStatsOutAnimFinishedEvent != null) SocialDailyStatsOutAnimFinishedEvent();
	}
}
