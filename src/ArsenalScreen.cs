/*
 * Arsenal page that shows either the full window or a timed side panel, with one ammo button for
 * each ammunition kind the player owns. Create or CreateMini activates the page through
 * Reference.gui and stores the calling page name and a close callback. OnStart then runs Init,
 * which loads the popup prefabs, clones a template button per weapon and broadcasts
 * ARSENAL_PANEL_INIT so the buttons fill themselves in. Closing plays the hide animation,
 * deactivates the page, hands gui state back to the caller if that page is still active, sends
 * ARSENAL_PANEL_CLOSED and runs the callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenmeNix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ArsenalScreen : PageGUI
{
    /// <summary>
    /// Seconds the side panel stays open before it closes itself.
    /// </summary>
    const float _TIME_MAX = 10.0f;
    GameObject _popupsContainer;
    GameObject _eventSystem;
    GameObject _currentWindow;
    GEAnim[] _anims;

    string _screenCall;
    System.Action _closeCallback;

    bool _isMiniPanel;

    Text _timerText;
    float _time;

    /// <summary>
    /// Does nothing when the page is already active, so a second call keeps the first caller's
    /// screenCall and callback.
    /// </summary>
    public static void Create(string screenCall, System.Action closeCallback = null)
    {
        string name = typeof(ArsenalScreen).Name;
        if (Reference.gui.IsActivatePage(name) == false)
        {
            Reference.gui.ActivatePage(name);
            Reference.gui.state = name;

            ArsenalScreen screen = Reference.gui.GetPage(name) as ArsenalScreen;

            // Init reads this flag to pick the window and to decide whether the countdown runs.
            screen._isMiniPanel = false;

            screen._screenCall = screenCall;
            screen._closeCallback = closeCallback;
        }
    }

    /// <summary>
    /// Same as Create except that it sets the mini-panel flag.
    /// </summary>
    public static void CreateMini(string screenCall, System.Action closeCallback = null)
    {
        string name = typeof(ArsenalScreen).Name;
        if (Reference.gui.IsActivatePage(name) == false)
        {
            Reference.gui.ActivatePage(name);
            Reference.gui.state = name;

            ArsenalScreen screen = Reference.gui.GetPage(name) as ArsenalScreen;

            screen._isMiniPanel = true;

            screen._screenCall = screenCall;
            screen._closeCallback = closeCallback;
        }
    }

    protected void OnStart()
    {
        Reference.gui.state = name;

        Init();
    }

    void Update()
    {
        if (isPageCanBeClosed)
        {
            OnCloseWindow();
        }

        if (_isMiniPanel)
        {
            _time -= Time.deltaTime;
            _UpdateTimerText();

            if (_time <= 0.0f)
            {
                // Pushing _time to float.MaxValue keeps the expiry branch from firing again on
                // later frames while the close animation runs.
                _time = float.MaxValue;
                OnCloseWindow();
            }
        }
    }

    void _UpdateTimerText()
    {
        // The value is clamped to 0..59 and rounded up, so 10 shows "0:10", 3.2 shows "0:4" and a
        // negative remainder shows "0:0".
        _timerText.text = "0:" + Mathf.CeilToInt(Mathf.Clamp(_time, 0.0f, 59.0f));
    }

    private void Init()
    {
        Reference.mess.Listen(GameEvent.NOT_ENOUGH_BIOMASS, OnNotEnoughBiomass);

        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");
        GUIAnimSystem.Instance.m_AutoAnimation = false;
        _eventSystem = Helpers.InstantiateFromResources("EventSystem");
        _popupsContainer = Helpers.InstantiateFromResources("GUI_Popups");

        string windowName = (_isMiniPanel) ? "ArsenalSidePanelWindow" : "ArsenalWindow";
        Transform[] childs = _popupsContainer.transform.GetChilds();
        // Every child except Camera is hidden unless its name matches the chosen window, which
        // becomes _currentWindow.
        foreach (Transform item in childs.Where(item => item.name != "Camera"))
        {
            if (item.name == windowName)
            {
                item.gameObject.SetActive(true);
                _currentWindow = item.gameObject;
            }
            else
                item.gameObject.SetActive(false);
        }

        _anims = _currentWindow.GetComponentsInChildren<GEAnim>();

        Transform trfCurrentWindow = _currentWindow.transform;

        Transform trfScrollContent = trfCurrentWindow.Find("ContentPanels/RightPanel/ScrollRect/ScrollContent");
        // Passing true also finds inactive buttons, so the template hidden by an earlier Init is
        // found again.
        ArsenalAmmoButton[] ammoButtons = trfScrollContent.GetComponentsInChildren<ArsenalAmmoButton>(true);
        // The first button is kept as a hidden template and all the others, clones from earlier
        // openings, are destroyed. This needs at least one button under the content.
        ArsenalAmmoButton weaponButtonTemplate = ammoButtons[0];
        foreach (ArsenalAmmoButton ammoButton in ammoButtons)
        {
            if (ammoButton.Equals(weaponButtonTemplate))
            {
                ammoButton.gameObject.SetActive(false);
            }
            else
            {
                Destroy(ammoButton.gameObject);
            }
        }

        StorageProperty.WeaponDetail.Weapon[] haveWeapons = Reference.storage.haveWeapons;
        // Sorts owned weapons by ammunitionIndex, then by displayDamage from high to low, and
        // keeps the first weapon of each ammunitionIndex group. Weapons that share ammunition
        // therefore get one button, for the one with the highest displayDamage. Example: two
        // weapons with index 1 and damage 40 and 60 yield only the 60 one.
        IEnumerable<StorageProperty.WeaponDetail.Weapon> sortedWeapons =
            from i in haveWeapons
            orderby Reference.storage.GetWeaponDetail(i).ammunitionIndex, Reference.storage.GetWeaponDetail(i).displayDamage descending
            group i by Reference.storage.GetWeaponDetail(i).ammunitionIndex
                into itemGroup
                select itemGroup.First();
        foreach (StorageProperty.WeaponDetail.Weapon weapon in sortedWeapons)
        {
            var clone = Instantiate(weaponButtonTemplate.gameObject);
            // weaponType is set before SetActive(true), so the clone's later Setup reads the right
            // weapon.
            clone.GetComponent<ArsenalAmmoButton>().weaponType = weapon;

            clone.transform.SetParent(trfScrollContent, false);
            clone.SetActive(true);
        }

        Button buttonClose = trfCurrentWindow.Find("ButtonClose").GetComponent<Button>();
        buttonClose.onClick.RemoveAllListeners();
        buttonClose.onClick.AddListener(OnCloseWindow);

        foreach (GEAnim item in _anims)
        {
            item.Reset();
        }

        GUIAnimSystem.Instance.MoveIn(_currentWindow.transform);

        // Sent after the clones are active, so the listeners they registered in OnEnable already
        // receive it.
        Reference.mess.Send(GameEvent.ARSENAL_PANEL_INIT);

        if (_isMiniPanel)
        {
            _timerText = trfCurrentWindow.Find("ContentPanels/RightPanel/PanelTimer/Text").GetComponent<Text>();
            _time = _TIME_MAX;
        }
    }

    /// <summary>
    /// Hides the window while the no-biomass screen is up. Both delegates show it again, and the
    /// second one also pauses the level.
    /// </summary>
    void OnNotEnoughBiomass(MessageEvent e)
    {
        _currentWindow.SetActive(false);
        NoBiomassMessageScreen.Create(Reference.gui.TopActivePage, delegate
            {
                _currentWindow.SetActive(true);
            }, null, delegate
            {
                Reference.level.Pause();
                _currentWindow.SetActive(true);
            });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Matches the single subscription made in Init.
        Reference.mess.Remove(GameEvent.NOT_ENOUGH_BIOMASS, OnNotEnoughBiomass);
        Destroy(_popupsContainer);
        Destroy(_eventSystem);
    }

    void OnCloseWindow()
    {
        GUIManager.PlaySound("GUI_ButtonClick");

        // Clicks are ignored while any animation runs, so a close cannot start in the middle of a
        // transition.
        if (IsAnimating(_anims) == false)
        {
            StartCoroutine(Close());
        }
    }

    IEnumerator Close()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Hide");
        GUIAnimSystem.Instance.MoveOut(_currentWindow.transform);

        // Waits for the move-out to finish before the page is deactivated.
        while (IsAnimating(_anims))
        {
            yield return null;
        }

        Reference.gui.DeactivatePage(name);

        if (string.IsNullOrEmpty(_screenCall) == false)
        {
            if (Reference.gui.IsActivatePage(_screenCall))
            {
                Reference.gui.state = _screenCall;
            }
        }

        if (Reference.mess != null)
        {
            Reference.mess.Send(GameEvent.ARSENAL_PANEL_CLOSED);
        }

        if (_closeCallback != null)
        {
            _closeCallback();
        }
    }
}
