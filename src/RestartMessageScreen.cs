/*
 * Confirmation dialog for restarting, opened through Create with the name of the page that asked
 * for it. The close and cancel buttons and Escape fade the window out and then deactivate it,
 * handing GUI state back to the caller if that page is still active. OK saves storage, shows the
 * loading screen and calls RestartLoadMenu on a later GUI gap.
 */
using pumpkin.display;
using UnityEngine;

public class RestartMessageScreen : PageGUI {
    MovieClip _messageScreen;
    string _screenCall;

    public RestartMessageScreen () : base () {
    }

    /// <summary>
    /// Does nothing when the GUI is missing or the dialog is already active, so the first caller's
    /// name is kept.
    /// </summary>
    public static void Create (string screenCall) {
        if (Reference.gui != null) {
            string menuName = typeof (RestartMessageScreen).Name;
            if (!Reference.gui.IsActivatePage (menuName)) {
                Reference.gui.ActivatePage (menuName);
                Reference.gui.state = menuName;
                var page = Reference.gui.GetPage (menuName) as RestartMessageScreen;
                page._screenCall = screenCall;
            }
        }
    }

    protected void OnStart () {
        Reference.gui.state = name;
        SetPagePosition (Vector2.zero);
        SetPageSnap (PageGUI.Side.NONE);

        _messageScreen = CreateMC ("UnionScreen.swf", "RestartMessageScreen", true);
        _messageScreen.stopAll ();
        _messageScreen.SetPosition (Reference.gui.uniswfScreen / 2f);

        // The window fades in and holds at the fadeOut label until cancel plays the rest.
        PlayFromTo (_messageScreen, "fadeIn", "fadeOut", null);

        // The close and cancel buttons share one handler, so both fade out and return to the
        // caller the same way.
        this.Add<ButtonGUI> (GET ("*/window/closeButton")).click += _ClickCancel_Event;
        this.Add<ButtonGUI> (GET ("*/window/cancelButton")).click += _ClickCancel_Event;
        this.Add<ButtonGUI> (GET ("*/window/okButton")).click += _ClickOk_Event;

        Init ();
    }

    void OnUpdate () {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            _ClickCancel_Event (null,null);
        }
    }

    void Init () {
        GUIManager.PlaySoundNotChannel ("GUI_" + name + "_Show", AudioOption.NONE);

        FontManager.Set (this.GET<pumpkin.text.TextField> ("*/window/content/restartLabel"), "restartHeadLabel", "f48e1");
        FontManager.Set (this.GET<pumpkin.text.TextField> ("*/window/content/restartDescLabel"), "restartDescLabel", "f36e0");
        FontManager.Set (this.GET<pumpkin.text.TextField> ("*/window/content/continueLabel"), "restartContinueLabel", "f36e0");
        FontManager.Set (this.GET<pumpkin.text.TextField> ("*/window/cancelButton/cancelLabel/text"), "restartCancelLabel", "f48e1");
        FontManager.Set (this.GET<pumpkin.text.TextField> ("*/window/okButton/okLabel/text"), "restartOkLabel", "f46e0");
    }

    /// <summary>
    /// Progress is saved first, then the restart call is deferred through GapInvoke and runs after
    /// LoadingScreen.Show has returned.
    /// </summary>
    void _ClickOk_Event (ButtonGUI btn, pumpkin.events.MouseEvent e) {
        Reference.storage.Save ();
        LoadingScreen.Show ();
        GapInvoke (() => {
            Reference.app.RestartLoadMenu();
        });
    }

    void _ClickCancel_Event (ButtonGUI btn, pumpkin.events.MouseEvent e) {
        PlayFromTo (_messageScreen, "fadeOut", "_END", p => _Close ());
    }

    void _Close () {
        GUIManager.PlaySoundNotChannel ("GUI_" + name + "_Hide", AudioOption.NONE);
        Reference.gui.DeactivatePage (name);
        // State returns to the caller only if that page is still open; otherwise it keeps whatever
        // value it holds.
        if (!string.IsNullOrEmpty (_screenCall) && Reference.gui.IsActivatePage (_screenCall)) {
            Reference.gui.state = _screenCall;
        }
    }
}
