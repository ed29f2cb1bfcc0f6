/*
 * Runs the clone-recovery popup page. Create activates the page and stores the calling page and an
 * optional close callback; OnStart then builds the popup from a resources prefab, shows only its
 * recovery window and wires its buttons. The player can buy a clone with biomass, restore one
 * through a rewarded ad (capped by a static counter), or switch to spectating in network play.
 * Closing plays the hide animation, deactivates the page, hands state back to the caller if that
 * page is still active, and then invokes the callback.
 */
using System;
using System.Collections;
using System.Linq;
using ZenmeNix;
using UnityEngine;
using AdsPlugin = ZenmeNix.AdsPlugin;

public class RecoveryPersonaScreen : PageGUI
{
    #region Constants
    /// <summary>
    /// With a cap of 3 and one ad recovery used, the label reads 2 left and the ad button can still
    /// appear.
    /// </summary>
    const int MAX_ADVERT_RECOVERIES = 3;
    #endregion


    #region Variables

    
    /// <summary>
    /// Static, so the count carries across instances of this screen; it is compared against
    /// MAX_ADVERT_RECOVERIES when the ad button is shown.
    /// </summary>
    public static int timesRecoveryUsedByAdvert;
    public static bool isRecoveryAdvertActive = false;

    GameObject _popupsContainer;
    GameObject _eventSystem;
	RecoveryPersonaScreenManager _manager;
	GameObject _currentWindow;
	GEAnim[] _anims;
	bool _closeCalled;
	string _screenCall;
    Action _closeCallback;
    #endregion
    

    #region Public class methods
    /// <summary>
    /// Does nothing if the page is already active, so a second call keeps the first caller's
    /// screenCall and callback.
    /// </summary>
    public static void Create( string screenCall, Action closeCallback = null)
    {
        string stateName = typeof(RecoveryPersonaScreen).Name;
        if (!Reference.gui.IsActivatePage(stateName))
        {
            Reference.gui.ActivatePage(stateName);
            Reference.gui.state = stateName;

            var page = Reference.gui.GetPage(stateName) as RecoveryPersonaScreen;
            page._screenCall = screenCall;
            page._closeCallback = closeCallback;
        }
    }
	#endregion


	#region Monobehaviours
	protected void OnStart()
	{
		Reference.gui.state = name;
		Init();
	}

	/// <summary>
	/// Starts closing on the first frame where the level no longer needs finishing; _closeCalled
	/// stops the close coroutine from starting every frame.
	/// </summary>
	void Update()
	{
		if (!_closeCalled && !Reference.level.isNeedFinishLevel)
		{
			CloseWindow();
			_closeCalled = true;
		}
	}
	#endregion


	#region Private class methods
	void Init()
	{
		Reference.mess.Listen(GameEvent.NOT_ENOUGH_BIOMASS, OnNotEnoughBiomass);
		Reference.mess.Listen(GameEvent.PAGE_REMOVED, OnPageRemoved);

		GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");

		//emergency animations disable
		GUIAnimSystem.Instance.m_AutoAnimation = false;

		//Create EventSystem object
		_eventSystem = Helpers.InstantiateFromResources("EventSystem", "UGUI");

		_popupsContainer = Helpers.InstantiateFromResources("GUI_Popups", "UGUI");
		Transform[] childs = _popupsContainer.transform.GetChilds();
		// The prefab must contain a child named CloneRecoveryWindow, since _currentWindow is used
		// without a null check below; every other non-camera child is hidden.
		foreach (Transform item in childs.Where(item => item.name != "Camera"))
		{
			if (item.name == "CloneRecoveryWindow")
			{
				item.gameObject.SetActive(true);
				_currentWindow = item.gameObject;
			}
			else item.gameObject.SetActive(false);
		}

		_anims = _currentWindow.GetComponentsInChildren<GEAnim>();

		_manager = _currentWindow.GetComponent<RecoveryPersonaScreenManager>();
        // Shows the addClone item's full biomass cost, the same figure the spectate check compares
        // with stored biomass.
        _manager.biomassLabel.text = Reference.storage.GetGameItemDetail("addClone").fullCost.ToString();        
        _manager.cloneButton.onClick.AddListener(OnCloneButtonClick);
        _manager.spectateButton.onClick.AddListener(OnSpectateButtonClick);        
		
        // The ad option appears only when no network is selected, a rewarded ad is loaded, and
        // uses remain under the cap.
        _manager.advertButton.transform.parent.gameObject.SetActive(!Reference.net.isSelectNetwork && AdsPlugin.Instance.IsAppodealAdLoaded((int)AdsPlugin.AppodealAd.Rewarded) && timesRecoveryUsedByAdvert < MAX_ADVERT_RECOVERIES);
        _manager.timesLeftlabel.gameObject.SetActive(false);
		_manager.timesLeftlabel.text = Localization.Get("timesLeft", MAX_ADVERT_RECOVERIES - timesRecoveryUsedByAdvert);
		_manager.advertButton.onClick.AddListener(OnAdvertButtonClick);
        // Spectate appears only in network play when the clone costs more than the stored biomass,
        // for example a cost of 50 with 30 stored.
        _manager.spectateButton.transform.parent.gameObject.SetActive(Reference.net.isSelectNetwork && Reference.storage.GetGameItemDetail("addClone").fullCost > Reference.storage.biomassa);

        // Animations are reset before MoveIn so the window enters from its starting state.
        foreach (var a in _anims)
		{
			a.Reset();
		}

		GUIAnimSystem.Instance.MoveIn(_currentWindow.transform);
	}

	void OnSpectateButtonClick()
    {
        GUIManager.PlaySound("GUI_ButtonClick");
        if (Reference.net.isSelectNetwork)
        {
            Reference.net.isSpectateMode = true;
        }
	}

	void OnCloneButtonClick()
	{
		GUIManager.PlaySound("GUI_ButtonClick");
		// A clone is bought only when no persona instance exists; false marks the purchase as not
		// ad-funded, unlike the advert path.
		if (Persona.instCounter.Count == 0) Reference.level.TryUseManualItem("addClone", false);
    }

	void OnAdvertButtonClick()
	{
		GUIManager.PlaySound("GUI_ButtonClick");
        if (Persona.instCounter.Count == 0 && Reference.level.isAppodealActive)
        {
            AdsPlugin.Instance.ShowAppodealAd((int)AdsPlugin.AppodealAd.Rewarded, "CloneRecoveryAdvert", Reference.level.useAppodealFloorPrice);
            Reference.level.TryUseManualItem("addClone", true);
        }

		// Counted on every click, whatever the branch above did.
		timesRecoveryUsedByAdvert++;
        isRecoveryAdvertActive = true;
    }

	void OnNotEnoughBiomass(MessageEvent e)
	{
		// The level stays paused while the no-biomass message is shown; both callbacks resume play
		// and show the recovery window again.
		Reference.level.Pause();
		NoBiomassMessageScreen.Create(Reference.gui.TopActivePage, () =>
		{
			Reference.level.Play();
			_currentWindow.SetActive(true);
		}, null, () =>
		{
			Reference.level.Play();
			_currentWindow.SetActive(true);
		});
	}

	void OnPageRemoved(MessageEvent e)
	{
		string pageName = e.GetData<string>();
		if (pageName == typeof(GameScreen).Name)
		{
			// When the game screen is removed, this popup closes too; the window is first moved
			// 5000 local units up.
			_currentWindow.transform.localPosition = new Vector3( _currentWindow.transform.localPosition.x,  _currentWindow.transform.localPosition.y + 5000, _currentWindow.transform.localPosition.z);
			CloseWindow();
		}
	}
	#endregion


	/// <summary>
	/// Removes the message listeners added in Init, then destroys the spawned popup container and
	/// EventSystem.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Reference.mess.Remove(GameEvent.NOT_ENOUGH_BIOMASS, OnNotEnoughBiomass);
		Reference.mess.Remove(GameEvent.PAGE_REMOVED, OnPageRemoved);
		_manager.cloneButton.onClick.RemoveAllListeners();
		_manager.advertButton.onClick.RemoveAllListeners();
		Destroy(_popupsContainer);
		Destroy(_eventSystem);
	}


	#region Methods
	void CloseWindow()
	{
		 StartCoroutine(Close());
	}

	/// <summary>
	/// Waits until no GEAnim is animating, so the hide animation plays fully before the page is
	/// deactivated.
	/// </summary>
	IEnumerator Close()
	{
		GUIManager.PlaySoundNotChannel("GUI_" + name + "_Hide");
		GUIAnimSystem.Instance.MoveOut(_currentWindow.transform);

		while (IsAnimating(_anims)) yield return null;

		Reference.gui.DeactivatePage(name);
		if (!string.IsNullOrEmpty(_screenCall) && Reference.gui.IsActivatePage(_screenCall)) Reference.gui.state = _screenCall;
        if (_closeCallback != null) _closeCallback();
	}
	#endregion
}
