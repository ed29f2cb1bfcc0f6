/*
 * Shows a message page over a calling page. It is opened through Create, which activates the page
 * once and hands it the caller's page name and optional callbacks. A click anywhere on the
 * message, or Escape, plays the fade-out and then closes. Closing returns GUI state to the caller
 * if that page is still active and runs the close callback. The shop button instead runs its own
 * callback, closes this page and the caller, and opens the shop with the caller's name.
 */
using pumpkin.display;
using UnityEngine;

public class NotBiomassMessageScreen : PageGUI {
	MovieClip _messageScreen;
	ButtonLabelGUI _shopButton;
	string _screenCall;
	System.Action _closeCallback;
    System.Action _btnCallback;
    System.Action _btnCallbackShop;

	public NotBiomassMessageScreen () : base () {
	}

	/// <summary>
	/// Does nothing when the GUI is missing or the page is already active, so a second call keeps
	/// the first call's caller and callbacks.
	/// </summary>
	public static void Create (string screenCall, System.Action closeCallback = null, System.Action btnCallback = null, System.Action btnCallbackShop = null) {
		if (Reference.gui != null) {
			string menuName = typeof (NotBiomassMessageScreen).Name;
			if (!Reference.gui.IsActivatePage (menuName)) {
				Reference.gui.ActivatePage (menuName);
				Reference.gui.state = menuName;
				var page = Reference.gui.GetPage (menuName) as NotBiomassMessageScreen;
				page._screenCall = screenCall;
				page._closeCallback = closeCallback;
                page._btnCallback = btnCallback;
                page._btnCallbackShop = btnCallbackShop;
            }
		}
	}

	protected void OnStart () {
		Reference.gui.state = name;
		SetPagePosition (Vector2.zero);
		SetPageSnap (PageGUI.Side.NONE);

		_messageScreen = CreateMC ("UnionScreen.swf", "NotBiomassMessageScreen", true);
        _messageScreen.stopAll ();
        _messageScreen.SetPosition (Reference.gui.uniswfScreen / 2f);

        // The listener covers the whole message clip, so a click anywhere on it starts closing,
        // not only the close button.
        _messageScreen.addEventListener (pumpkin.events.MouseEvent.CLICK, _Click_Event);

        // Plays the clip from fadeIn up to the fadeOut label and stops there until a click plays
        // the rest.
        PlayFromTo (_messageScreen, "fadeIn", "fadeOut", null);

        Init ();
	}

    void Update () {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            _Click_Event (null);
        }
    }

    void _Click_Event (pumpkin.events.CEvent e) {
        PlayFromTo (_messageScreen, "fadeOut", "_END", x => _Close ());
    }

    /// <summary>
    /// GUI state is handed back only if the caller page is still open, then the close callback runs
    /// last.
    /// </summary>
    void _Close () {
        GUIManager.PlaySoundNotChannel ("GUI_" + name + "_Hide", AudioOption.NONE);
        Reference.gui.DeactivatePage (name);
        if (!string.IsNullOrEmpty (_screenCall) && Reference.gui.IsActivatePage (_screenCall)) {
            Reference.gui.state = _screenCall;
        }
        if (_closeCallback !=  null)
            _closeCallback ();
    }

	void Init () {
		GUIManager.PlaySoundNotChannel ("GUI_" + name + "_Show", AudioOption.NONE);

		this.Add<ButtonGUI> (GET ("*/window/closeButton"));
		_shopButton = this.Add<ButtonLabelGUI> (GET ("*/window/shopBiomass"));
		_shopButton.click += _ShopButton_Click_Event;

		FontManager.Set (this.GET<pumpkin.text.TextField> ("*/window/headLabel"), "notBiomassHeadLabel", "f48e1");
		FontManager.Set (_shopButton.labelField, "shopBiomassButtonLabel", "f40e0");
	}

	void _ShopButton_Click_Event (ButtonGUI btn, pumpkin.events.MouseEvent e) {
         if (_btnCallback != null)
             _btnCallback();

        // This page and the caller are both deactivated before the shop opens; the shop gets the
        // caller's name and the shop callback and is skipped when no caller name was given.
        Reference.gui.DeactivatePage (name);
		Reference.gui.DeactivatePage (_screenCall);
		if (!string.IsNullOrEmpty (_screenCall)) {
			ShopScreen.Create (_screenCall, _btnCallbackShop);
		}
	}
}
