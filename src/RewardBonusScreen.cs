/*
 * Pops up a window that shows a biomass reward amount and closes when the window is clicked.
 * Create activates the page and stores the caller, the amount and an optional callback. OnStart
 * then builds the popups prefab, leaves only RewardBonusWindow visible and animates it in. A
 * click, or the page's isPageCanBeClosed flag, leads to OnCloseWindow, which starts Close only
 * when no animation is running. Close animates out, deactivates the page, destroys the built
 * objects, hands the GUI state back to the caller and then runs the callback.
 */
using System;
using System.Collections;
using System.Linq;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using ZenmeNix;
using ZenmeNix.SpriteNumbers;

public class RewardBonusScreen : PageGUI
{
    #region ### Public Static Fields ### 

    /// <summary>
    /// Has no null check on Reference.gui and returns nothing; calling it while the page is already
    /// active does nothing, so the new reward and callback are dropped.
    /// </summary>
    public static void Create(string screenCall, int reward, Action closeCallback = null)
    {
        string pageName = typeof(RewardBonusScreen).Name;
        if (!Reference.gui.IsActivatePage(pageName))
        {
            Reference.gui.ActivatePage(pageName);
            Reference.gui.state = pageName;

            RewardBonusScreen screen = Reference.gui.GetPage(pageName) as RewardBonusScreen;
            screen._screenCall = screenCall;
            screen._reward = reward;
            screen._closeCallback = closeCallback;
        }
    }

    #endregion ### Public Static Fields ###
    
    private GameObject _popupsContainer = null;
    private GameObject _eventSystem = null;
    private GameObject _currentWindow = null;
    private GEAnim[] _anims = null;
    private string _screenCall;
    private int _reward;
    private Action _closeCallback;

    #region ### Callbacks ###

    protected void OnStart()
    {
        Reference.gui.state = this.name;
        this.Init();
    }

    private void Update()
    {
        // Checked every frame; while the flag is true, OnCloseWindow is called each frame and
        // relies on its own animation check.
        if (isPageCanBeClosed == true)
        {
            OnCloseWindow();
        }
    }

    #endregion ### Callbacks ###

    #region ### END GAME  ###

    private void Init()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + this.name + "_Show");

        GUIAnimSystem.Instance.m_AutoAnimation = false;

        _eventSystem = Helpers.InstantiateFromResources(("EventSystem"), "UGUI");
        _popupsContainer = Helpers.InstantiateFromResources(("GUI_Popups"), "UGUI");

        // Инициализация окон.
        foreach (Transform tr in _popupsContainer.transform.GetChilds().Where(item => item.name != "Camera"))
        {
            if (tr.name == "RewardBonusWindow")
            {
                tr.gameObject.SetActive(true);
                _currentWindow = tr.gameObject;
            }
            else
            {
                tr.gameObject.SetActive(false);
            }
        }
        
        _anims = _currentWindow.GetComponentsInChildren<GEAnim>();

        //	Регистрация кнопок.
        Transform trButtons = _currentWindow.transform;

        trButtons.Find("PanelBorder/PanelBiomassCount/LabelBiomassCount").GetComponent<Text>().text = _reward.ToString();

        // A click anywhere on the window asks it to close.
        _currentWindow.GetComponent<EventTrigger>().AddEventTrigger(OnCloseWindow, EventTriggerType.PointerClick, true);

        //	Инициализация анимаций.
        foreach (GEAnim anim in _anims)
        {
            anim.Reset();
        }
        GUIAnimSystem.Instance.MoveIn(_currentWindow.transform, true);
    }

    private void OnCloseWindow()
    {
        GUIManager.PlaySound("GUI_ButtonClick");

        // Clicks while the window is animating only play the sound.
        if (IsAnimating(this._anims) == false)
        {
            StartCoroutine(Close());
        }
    }

    private IEnumerator Close()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + this.name + "_Hide");

        GUIAnimSystem.Instance.MoveOut(_currentWindow.transform, true);
		
		while(IsAnimating(this._anims) == true)
		{
			yield return null;
		}

        Reference.gui.DeactivatePage(this.name);

        if (_popupsContainer != null)
        {
            Destroy(_popupsContainer);
            _popupsContainer = null;
            Destroy(_eventSystem);
        }
        
        if ((string.IsNullOrEmpty(_screenCall) == false) && (Reference.gui.IsActivatePage(_screenCall) == true))
        {
            Reference.gui.state = _screenCall;
        }

        // The callback runs last, after the page is deactivated, the built objects destroyed and
        // the state restored.
        if (_closeCallback != null)
        {
            _closeCallback();
        }

        yield break;
    }

    #endregion ### END GAME ###
}
