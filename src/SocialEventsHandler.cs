/*
 * Connects sign-in, app-invite and invitation-tracking events to rewards and analytics. Sent
 * invitations are reported to SocialStorage, and the first report grants a fixed 3000 biomass. A
 * received invitation is stored. Once the social plugin is initialised, Update reports its
 * acceptance a single time, and the acceptance reply's code decides whether a bonus screen offers
 * the reward parsed from the deep link. Each resume from pause starts an invitation check, but the
 * resume that follows that check only clears a flag, so checks do not repeat endlessly.
 */
using ZenmeNix;
using ZenmeNix.AppInvites;
using UnityEngine;

public class SocialEventsHandler : MonoBehaviour
{
	private string LogPrefix
	{
		get { return "[SocialEventsHandler] "; }
	}

	private InvitationResult invitationResult;
	/// <summary>
	/// Set once acceptance of the current invitation has been reported, and cleared whenever a new
	/// invitation arrives.
	/// </summary>
	private bool invitationResultProcessed;
	/// <summary>
	/// True after an invitation check starts; the next resume clears it instead of starting another
	/// check.
	/// </summary>
	private bool pausedByCheckInvitations;

	private int Reward
	{
		get
		{
			var res = 0;
			// Strips the fixed deep-link prefix and parses the remainder as an integer. A link
			// ending in 500 gives 500; anything that does not parse leaves 0.
			int.TryParse(invitationResult.deepLink.Replace("android-app://com.example.clonefactory/offers/invitation-biomass/", string.Empty), out res);
			return res;
		}
	}

	private void ProcessDeepLinkReward()
	{
		var reward = Reward;
		// Zero or a negative value means the link yielded no reward, so nothing is credited.
		if(reward > 0)
		{
			ProcessReward(reward);
			Debug.Log(string.Format("{0}{1} biomass added", LogPrefix, reward));
		}
		else
		{
			Debug.Log(string.Format("{0}deepLink is corrupted, can't parse reward from it", LogPrefix));
		}
	}

	/// <summary>
	/// Reference.storage must exist here, because it is used without a null check before the popup
	/// and analytics.
	/// </summary>
	private void ProcessReward(int reward)
	{
		Reference.storage.biomassa += reward;
		Reference.storage.Save();
		PopupMessagesManager.Create("RewardMessage", reward);

		AnalyticsPlugin.LogEvent("AppInvites", string.Format("User Rewarded With {0} Units Of Biomass", reward), SocialStorage.Instance.UserId, 0);
	}

	private void Update()
	{
		if(SocialPlugin.Init)
		{
			// Polling in Update delays the acceptance report until the plugin is initialised, even
			// when the invitation arrived earlier.
			if(invitationResult != null && invitationResult.hasReferral)
			{
				if(!invitationResultProcessed)
				{
					SocialStorage.Instance.ReportInvitationAcceptance(invitationResult.invitationId);
					invitationResultProcessed = true;
				}
			}
		}
	}

	private void OnEnable()
	{
		Debug.Log(LogPrefix + "OnEnable");
		SocialPlugin.AuthenticationEvent += OnAuthentication;
		AppInvitesPlugin.InvitationsSentEvent += OnInvitationsSent;
		AppInvitesPlugin.InvitationsCanceledEvent += OnInvitationsCanceled;
		AppInvitesPlugin.InvitationReceivedEvent += OnInvitationReceived;
		SocialStorage.InvitationsReportedEvent += OnInvitationsReported;
		SocialStorage.InvitationAcceptedEvent += OnInvitationAccepted;
	}

	private void OnDisable()
	{
		Debug.Log(LogPrefix + "OnDisable");
		SocialPlugin.AuthenticationEvent -= OnAuthentication;
		AppInvitesPlugin.InvitationsSentEvent -= OnInvitationsSent;
		AppInvitesPlugin.InvitationsCanceledEvent -= OnInvitationsCanceled;
		AppInvitesPlugin.InvitationReceivedEvent -= OnInvitationReceived;
		SocialStorage.InvitationsReportedEvent -= OnInvitationsReported;
		SocialStorage.InvitationAcceptedEvent -= OnInvitationAccepted;
	}

	private void OnApplicationPause (bool paused)
	{
		Debug.Log(string.Format("{0}application paused = {1}, pausedByCheckInvitations = {2}", LogPrefix, paused, pausedByCheckInvitations));

		// For example, a resume starts a check and sets the flag; the check pauses the app, and
		// the resume that follows only clears the flag.
		if(!paused && !pausedByCheckInvitations)
		{
			Debug.Log(LogPrefix + "Check invitations");

			pausedByCheckInvitations = true;
			AppInvitesPlugin.Instance.CheckInvitations();
		}
		else if(!paused && pausedByCheckInvitations)
		{
			pausedByCheckInvitations = false;
		}
	}

	private void OnAuthentication(bool success)
	{
		if(success)
		{
			SocialStorage.Instance.AuthAttempts = 0;
			Debug.Log(LogPrefix + "signed in");
		}
		else
		{				
			SocialStorage.Instance.AuthAttempts++;
			Debug.Log(string.Format("{0}auth attempts = {1}", LogPrefix, SocialStorage.Instance.AuthAttempts));
		}
	}

	private void OnInvitationsSent(string[] ids)
	{
		Debug.Log(LogPrefix + "OnInvitationsSent -> call SocialStorage.Instance.ReportInvitations()");
		SocialStorage.Instance.ReportInvitations(ids);

		AnalyticsPlugin.LogEvent("AppInvites", "Invitations Sent", SocialStorage.Instance.UserId, 0);

		if(Reference.mess != null)
		{
			Reference.mess.Send(GameEvent.INVITATION_SEND);
		}
	}

	private void OnInvitationsCanceled()
	{
		AnalyticsPlugin.LogEvent("AppInvites", "Sending Invitations Canceled By User", SocialStorage.Instance.UserId, 0);
	}

	private void OnInvitationReceived(InvitationResult obj)
	{
		Debug.Log(LogPrefix + "OnInvitationReceived");
		invitationResult = obj;
		invitationResultProcessed = false;
		AnalyticsPlugin.LogEvent("AppInvites", "Invitation Received", SocialStorage.Instance.UserId, 0);
	}

	private void OnInvitationsReported(string[] ids)
	{
		// Если еще ни разу не было пришлашений приз
		if(SocialStorage.Instance.InvitationsReported == 0) {
			// The bonus is granted only while the stored count is still zero; afterwards the count
			// grows by the number of ids reported.
			ProcessReward(3000);
		}

		SocialStorage.Instance.InvitationsReported += ids.Length;

		AnalyticsPlugin.LogEvent("AppInvites", "Invitations Reported", SocialStorage.Instance.UserId, 0);
	}

	private void OnInvitationAccepted(SocialStorage.ParseResponse data)
	{
		// Codes 1 and 4 both open a bonus screen offering the deep-link reward, which is credited
		// through ProcessDeepLinkReward. Codes 2 and 8 only log, and any other code is ignored.
		if(data.code == 1 || data.code == 4)
		{
			RewardBonusScreen.Create(Reference.gui.TopActivePage, Reward, ProcessDeepLinkReward);

			var msg = data.code == 1 ? "Original" : "Clone";
			AnalyticsPlugin.LogEvent("AppInvites", string.Format("Invitation Accepted: {0}", msg), SocialStorage.Instance.UserId, 0);
		}
		else if(data.code == 2)
		{
			var msg = "User Accepted Invitation Previously";
			AnalyticsPlugin.LogEvent("AppInvites", string.Format("Invitation Accepted: {0}", msg), SocialStorage.Instance.UserId, 0);

			Debug.Log(string.Format("{0}this user already accepted invitation previously. Biomass not added", LogPrefix));
		}
		else if(data.code == 8)
		{
			var msg = "User Invites Himself";
			AnalyticsPlugin.LogEvent("AppInvites", string.Format("Invitation Accepted: {0}", msg), SocialStorage.Instance.UserId, 0);
			
			Debug.Log(string.Format("{0}attempt to cheat. Biomass not added", LogPrefix));
		}
	}
}
