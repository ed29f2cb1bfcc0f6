/*
 * Drives the invite-friends offer panel. The invite button opens the app-invite dialog, but while
 * no invitations have been reported it first goes through a terms screen. The "offer for you"
 * panel shows only while the reported invitation count is zero, and it hides when the shared
 * invitations-reported event fires. Listeners are attached in OnEnable and detached in OnDisable,
 * so the component reacts only while it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using AnalyticsPlugin = ZenmeNix.AnalyticsPlugin;
using AppInvitesPlugin = ZenmeNix.AppInvites.AppInvitesPlugin;

public class InviteFriendsOffer : MonoBehaviour
{
    [SerializeField]
    private Transform panelOfferYou;

    [SerializeField]
    private Transform panelOfferFriends;

    [SerializeField]
    private Button inviteButton;

    private void OpenInvitationDialog()
    {
        AnalyticsPlugin.LogEvent("AppInvites", "Invitation Dialog Opened", SocialStorage.Instance.UserId);
        // The tracking code is null when no analytics tracker is set, and the invite call receives
        // that null as is.
        string trackingCode = AnalyticsPlugin.GoogleAnalytics != null ? AnalyticsPlugin.GoogleAnalytics.androidTrackingCode : null;

        AppInvitesPlugin.Instance.Invite(
            Localization.Get("invitePeople"),
            Localization.Get("defaultInvitationMessage"),
            null,
            null,
            "android-app://ru.zenmenix.clonefactory/offers/invitation-biomass/" + 500,
            trackingCode,
            0
        );
    }

    void OnEnable()
    {
        inviteButton.onClick.AddListener(OnInviteButtonClick);
        SocialStorage.InvitationsReportedEvent += OnInvitationsReported;

        panelOfferYou.gameObject.SetActive(SocialStorage.Instance.InvitationsReported == 0);
    }

    void OnDisable()
    {
        // RemoveAllListeners clears every click handler on the button, not only
        // OnInviteButtonClick.
        inviteButton.onClick.RemoveAllListeners();
        SocialStorage.InvitationsReportedEvent -= OnInvitationsReported;
    }

    private void OnInviteButtonClick()
    {
        // First-time inviters get the terms screen, which receives OpenInvitationDialog as its
        // continuation; later invites open the dialog directly.
        if (SocialStorage.Instance.InvitationsReported == 0)
        {
            InviteTermsScreen.Create(Reference.gui.TopActivePage, OpenInvitationDialog);
        }
        else
        {
            OpenInvitationDialog();
        }
    }

    private void OnInvitationsReported(string[] ids)
    {
        panelOfferYou.gameObject.SetActive(false);
    }

}
