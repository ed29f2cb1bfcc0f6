/*
 * Holds a received invitation that JsonUtility fills by matching field names. ToString formats all
 * four fields for logging.
 */
using System;

namespace ZenmeNix.AppInvites {
	[Serializable]
	public class InvitationResult {
		public bool hasReferral;
		public string deepLink;
		public string invitationId;
		public bool isOpenedFromPlayStore;

		public override string ToString() {
			return string.Format("hasRefferal={0}, deepLink={1}, invitationId={2}, isOpenedFromPlayStore={3}", hasReferral, deepLink, invitationId, isOpenedFromPlayStore);
		}
	}
}
