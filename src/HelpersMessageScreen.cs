/*
 * Shows a modal message page with a head, a description and an icon frame. The static Create opens
 * the page only when it is not already active and writes the caller's screen and texts into the
 * page instance, which Init later reads. Clicking the clip or pressing Escape plays the fade-out
 * and then closes the page, returns the GUI state to the calling screen if that screen is still
 * active, and runs the optional callback.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

public class HelpersMessageScreen : PageGUI {
	private MovieClip _messageScreen;
	private string _screenCall;
	private string _description;
	private string _head;
	private int _ico;
	private bool _isLocalizeHead = true;
	private bool _isLocalizeDescription = true;
	private Action _closeCallback;

	public static void Create (string screenCall, StorageProperty.ItemDetail showItem) {
		// The item's name serves as the head key.
		Create (screenCall, showItem.name, showItem.description, showItem.icoID);
	}

	public static void Create (string screenCall, string head, string description, int ico) {
		if (Reference.gui != null) {
			string name = typeof(HelpersMessageScreen).Name;
			// While the page is already open, further calls are ignored and the content is not
			// replaced.
			if (!Reference.gui.IsActivatePage (name)) {
				Reference.gui.ActivatePage (name);
				Reference.gui.state = name;
				HelpersMessageScreen helpersMessage = (Reference.gui.GetPage (name) as HelpersMessageScreen);
				helpersMessage._screenCall = screenCall;
				helpersMessage._ico = ico;
				helpersMessage._head = head;
				helpersMessage._description = description;
			}
		}
	}

	public static void Create (string screenCall, string head, string description, Sprite ico) {
		Create (screenCall, head, description, ico, true, true, null);
	}

	/// <summary>
	/// Head and description are localization keys unless their flag is false, then they are shown
	/// as given; closeCallback runs when the message closes.
	/// </summary>
	public static void Create (string screenCall, string head, string description, Sprite ico, bool isLocalizeHead, bool isLocalizeDescription, Action closeCallback) {
		// isNew is read before Create, because afterwards the page is always active; the flags and
		// callback are set only when this call opened it.
		bool isNew = Reference.gui != null && !Reference.gui.IsActivatePage (typeof(HelpersMessageScreen).Name);
		Create (screenCall, head, description, 0);
		if (isNew) {
			HelpersMessageScreen helpersMessage = (Reference.gui.GetPage (typeof(HelpersMessageScreen).Name) as HelpersMessageScreen);
			helpersMessage._isLocalizeHead = isLocalizeHead;
			helpersMessage._isLocalizeDescription = isLocalizeDescription;
			helpersMessage._closeCallback = closeCallback;
		}
	}

	protected void OnStart () {
		Reference.gui.state = name;

		SetPagePosition (Vector2.zero);
		SetPageSnap (Side.NONE);

		_messageScreen = CreateMC ("UnionScreen.swf", "HelpersMessageScreen");
		_messageScreen.stopAll ();
		_messageScreen.SetPosition (Reference.gui.uniswfScreen/2);
		_messageScreen.addEventListener (MouseEvent.CLICK, _Click_Event);

		PlayFromTo (_messageScreen, "fadeIn", "fadeOut");
		Init ();
	}

	private void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			_Click_Event ();
		}
	}

	/// <summary>
	/// e is null when called from the Escape key.
	/// </summary>
	private void _Click_Event (CEvent e = null) {
		PlayFromTo (_messageScreen, "fadeOut", "_END", p=> {
			_Close ();
		});
	}

	private void _Close () {
		GUIManager.PlaySoundNotChannel ("GUI_" + name + "_Hide", AudioOption.NONE);
		Reference.gui.DeactivatePage (name);
		// The GUI state returns to the caller only if one was given and it is still active.
		if (!string.IsNullOrEmpty (_screenCall) && Reference.gui.IsActivatePage (_screenCall)) {
			Reference.gui.state = _screenCall;
		}
		if (_closeCallback != null) {
			_closeCallback ();
		}
	}
	
	private void Init () {
		GUIManager.PlaySoundNotChannel ("GUI_" + name + "_Show", AudioOption.NONE);

		this.Add<ButtonGUI>(GET ("*/window/closeButton"));
		var h = this.GET<TextField> ("*/window/nameLabel");
		// When a text is not localized, the font is set with no key and the raw text is written
		// next; either way the head ends up lower case.
		FontManager.Set (h, _isLocalizeHead ? _head : null, "f36e0");
		if (!_isLocalizeHead) h.text = _head;
		h.text = h.text.ToLower ();
		var d = this.GET<TextField> ("*/window/descriptionLabel");
		FontManager.Set (d, _isLocalizeDescription ? _description : null, "f42e1");
		if (!_isLocalizeDescription) d.text = _description;
		var icon = GET ("*/window/ico");
		icon.gotoAndStop (_ico);
		icon.stopAll ();
	}
}
