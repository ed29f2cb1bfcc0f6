/*
 * Shows the update-required popup as a GUI page. Create activates the page once and returns it, or
 * returns null when there is no GUI. OnStart then spawns the popup prefab, shows only the update
 * window, wires its buttons and plays the enter animation. "Not now" shows the loading screen and
 * loads the start menu. Close plays the hide animation, deactivates the page and returns state to
 * the calling page if it is still active.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using ZenmeNix;
using UnityEngine.UI;
using UnityEngine.Events;


public class UpgradeRequiredScreen : PageGUI
{
	#region Variables
	GameObject _popupsContainer;
	GameObject _eventSystem;
	GameObject _currentWindow;
	GEAnim[] _anims;
	string _screenCall;
	Button _buttonClose;

	bool _isHide;
	#endregion


	#region Public class methods
	public static UpgradeRequiredScreen Create(string screenCall)
	{
		if (Reference.gui != null)
		{
			string stateName = typeof(UpgradeRequiredScreen).Name;
			if (!Reference.gui.IsActivatePage(stateName))
			{
				Reference.gui.ActivatePage(stateName);
				Reference.gui.state = stateName;

				var page = Reference.gui.GetPage(stateName) as UpgradeRequiredScreen;
				page._screenCall = screenCall;
			}

			// Returns the page even when it was already active; in that case the earlier
			// screenCall is kept.
			return Reference.gui.GetPage(stateName) as UpgradeRequiredScreen;
		}

		return null;
	}	
	#endregion


	#region Monobehaviours
	protected void OnStart()
	{
		Reference.gui.state = name;
		Init();
	}
	#endregion


	#region Private class methods
	void Init()
	{
		GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");

		//emergency animations disable
		GUIAnimSystem.Instance.m_AutoAnimation = false;

		//Create EventSystem object
		_eventSystem = Helpers.InstantiateFromResources("EventSystem", "UGUI");

		_popupsContainer = Helpers.InstantiateFromResources("GUI_Popups", "UGUI");
		Transform[] childs = _popupsContainer.transform.GetChilds();
		foreach (Transform item in childs.Where(item => item.name != "Camera"))
		{
			// Only UpdateRequiredWindow stays visible; the Find calls below require that window
			// and its button paths to exist.
			item.gameObject.SetActive(item.name == "UpdateRequiredWindow");
		}
		
		_currentWindow = _popupsContainer.transform.Find("UpdateRequiredWindow").gameObject;

		_buttonClose = _currentWindow.transform.Find("ButtonClose").GetComponent<Button>();
		var buttonUpdate = _currentWindow.transform.Find("Buttons/ButtonUpdate").GetComponent<Button>();
		var buttonNotNow = _currentWindow.transform.Find("Buttons/ButtonNotNow").GetComponent<Button>();

		_buttonClose.onClick.AddListener(_CloseButton_Click_Event);
		buttonUpdate.onClick.AddListener(_UpgradeButton_Click_Event);
		buttonNotNow.onClick.AddListener(_NotnowButton_Click_Event);

		// Each button gets two listeners, its own action followed by the click sound.
		_buttonClose.onClick.AddListener(_Button_Click_Event);
		buttonUpdate.onClick.AddListener(_Button_Click_Event);
		buttonNotNow.onClick.AddListener(_Button_Click_Event);

		_anims = _currentWindow.GetComponentsInChildren<GEAnim>();

		foreach (var a in _anims)
		{
			a.Reset();
		}

		GUIAnimSystem.Instance.MoveIn(_currentWindow.transform);
	}

	void _UpgradeButton_Click_Event()
	{
	}

	void _NotnowButton_Click_Event()
	{
		LoadingScreen.Show();
		// The loading screen is shown before the start menu load is handed to GapInvoke.
		Reference.gui.GapInvoke(() =>
		{
			Reference.app.LoadStartMenu();
		});
	}

	void _CloseButton_Click_Event()
	{
		_Hide();
	}
	
	void _Button_Click_Event()
	{
		GUIManager.PlaySound("GUI_ButtonClick");
	}

	void _Hide()
	{
		// _isHide lets the close sequence run only once, so taps after it starts are ignored.
		if (_isHide) return;

		// While the window is still animating in, the tap is ignored and a later tap can close it.
		if (IsAnimating(_anims)) return;

		_isHide = true;

		StartCoroutine(_Close());
	}

	/// <summary>
	/// Waits until all GEAnim animations finish before deactivating the page.
	/// </summary>
	IEnumerator _Close()
	{
		GUIManager.PlaySoundNotChannel("GUI_" + name + "_Hide");
		GUIAnimSystem.Instance.MoveOut(_currentWindow.transform);

		while (IsAnimating(_anims)) yield return null;

		Reference.gui.DeactivatePage(name);
		if (!string.IsNullOrEmpty(_screenCall) && Reference.gui.IsActivatePage(_screenCall)) Reference.gui.state = _screenCall;
	}
	
	/// <summary>
	/// Destroying the container also removes the window, its buttons and their listeners.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();		
		Destroy(_popupsContainer);
		Destroy(_eventSystem);
	}
	#endregion	
}
