/*
 * Bridges Unity to an Android Java class that handles app invites. Invite builds an Invitation,
 * serializes it to JSON and passes it to the class's static invite method, and CheckInvitations
 * calls its checkInvitations method. On Awake the component survives scene loads and registers its
 * own type name as the listener. The private On... methods receive string messages, parse them and
 * raise static events.
 */
using System;
using UnityEngine;

namespace ZenmeNix.AppInvites {
	public sealed class AppInvitesPlugin : MonoBehaviour {
		/// <summary>
		/// Fully qualified Java class name. Every Android call in this component goes through its
		/// static methods.
		/// </summary>
		private const string PLUGIN_CLASS = "ru.zenmenix.appinvites.UnityProxyActivity";

		private static AppInvitesPlugin instance;


		public static event Action<string[]> InvitationsSentEvent;
		public static event Action InvitationsCanceledEvent;
		public static event Action<InvitationResult> InvitationReceivedEvent;


		private string LogPrefix { get { return "[AppInvitesPlugin] "; } }
        private string LogDummyPrefix { get { return LogPrefix + "dummy: "; } }


        public static AppInvitesPlugin Instance {
            get {
                if(instance == null) {
                    // Adding the component runs Awake, which starts the service, so the first
                    // access to Instance also registers the listener.
                    instance = Helpers.CreateGameObject("AppInvitesPlugin", typeof(AppInvitesPlugin)).GetComponent<AppInvitesPlugin>();
                }
                return instance;
            }
        }


        private void Awake() {
            StartService();
        }

        private void StartService() {
			// Keeps the component alive across scene loads so the listener registration stays
			// valid.
			DontDestroyOnLoad(this);
			SetAppInvitesListener(this);
			D.Log(LogPrefix + "Starting service...");
		}


		/// <summary>
		/// Optional fields default to null and the version code to 0, and each one is copied into
		/// the Invitation unchanged.
		/// </summary>
		public void Invite(string title, string message = null, string callToActionText = null, string customImage = null, string deepLink = null, string googleAnalyticsTrackingId = null, int androidMinimumVersionCode = 0) {
			Invitation invitation = new Invitation()
				.SetTitle(title)
				.SetMessage(message)
				.SetCallToActionText(callToActionText)
				.SetDeepLink(deepLink)
				.SetCustomImage(customImage)
				.SetGoogleAnalyticsTrackingId(googleAnalyticsTrackingId)
				.SetAndroidMinimumVersionCode(androidMinimumVersionCode);
			Invite(invitation);
		}


		private void Invite(Invitation invitation) {
			// The using block disposes the Java class reference once the static call returns.
			using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS)) {
				plugin.CallStatic("invite", invitation.ToJson());
			}
		}


		public void CheckInvitations() {
			using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS)) {
				plugin.CallStatic("checkInvitations");
			}
		}


		private void SetAppInvitesListener(MonoBehaviour listener) {
			// Sends the type name, for example "AppInvitesPlugin", rather than a reference to the
			// object.
			string listenerType = listener.GetType().Name;
			using (AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS)) {
				plugin.CallStatic("setListener", listenerType);
			}
		}


		#region Unity message listeners

		private void OnInvitationsSent(string data) {
			Debug.Log(LogPrefix + "OnInvitationsSent: " + data);
			// Ids arrive as one comma-separated string. For example, "a,b" becomes ["a","b"],
			// while an empty string yields a single empty element.
			string[] invitationIds = data.Split(",".ToCharArray());
			if(InvitationsSentEvent != null) {
				InvitationsSentEvent(invitationIds);
			}
		}

		private void OnInvitationsCanceled(string data) {
			Debug.Log(LogPrefix + "OnInvitationsCanceled: " + data);
			if(InvitationsCanceledEvent != null) {
				InvitationsCanceledEvent();
			}
		}

		private void OnInvitationReceived(string data) {
			Debug.Log(LogPrefix + "OnInvitationReceived: " + data);
			// JsonUtility fills InvitationResult fields whose names match the JSON keys. Keys that
			// match nothing are ignored.
			InvitationResult result = JsonUtility.FromJson<InvitationResult>(data);
			if(InvitationReceivedEvent != null) {
				InvitationReceivedEvent(result);
			}
		}

		#endregion
	}
}
