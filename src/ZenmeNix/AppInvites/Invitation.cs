/*
 * Holds invitation data with chained setters, each of which assigns one field and returns the same
 * object. ToJson then serializes the fields with JsonUtility for the Java invite call.
 */
using UnityEngine;

namespace ZenmeNix.AppInvites {
	[System.Serializable]
	public class Invitation {
		public string title;
		public string message;
		public string callToActionText;
		public string deepLink;
		public string customImage;
		public string googleAnalyticsTrackingId;
		public int androidMinimumVersionCode;

		public Invitation SetTitle(string title) {
			this.title = title;
			return this;
		}

		public Invitation SetMessage(string message) {
			this.message = message;
			return this;
		}

		public Invitation SetCallToActionText(string callToActionText) {
			this.callToActionText = callToActionText;
			return this;
		}

		public Invitation SetDeepLink(string deepLink) {
			this.deepLink = deepLink;
			return this;
		}

		public Invitation SetCustomImage(string customImage) {
			this.customImage = customImage;
			return this;
		}

		public Invitation SetGoogleAnalyticsTrackingId(string googleAnalyticsTrackingId) {
			this.googleAnalyticsTrackingId = googleAnalyticsTrackingId;
			return this;
		}

		public Invitation SetAndroidMinimumVersionCode(int androidMinimumVersionCode) {
			this.androidMinimumVersionCode = androidMinimumVersionCode;
			return this;
		}

		/// <summary>
		/// Public field names become the JSON keys, so renaming a field changes the payload that is
		/// sent.
		/// </summary>
		public string ToJson() {
			return JsonUtility.ToJson(this);
		}
	}
}
