/*
 * Info page about cooperative mode with a single close button. Create activates the page through
 * Reference.gui if it is not already active and returns the page either way, or returns null when
 * no gui exists. OnStart then runs Init, which loads the popup prefabs, shows only the
 * CoopModeInfo child and plays its move-in animation. Closing plays the move-out, deactivates the
 * page and hands gui state back to the calling page if it is still active. OnDestroy removes the
 * loaded prefabs.
 */
using System.Collections;
using ZenmeNix;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CoopInfoScreen : PageGUI
{
    GameObject _popupsContainer;
    GameObject _eventSystem;
    GameObject _currentWindow;
    GEAnim[] _anims;

    string _screenCall;
    bool _isHide;

    Button _buttonClose;

    public static CoopInfoScreen Create(string screenCall)
    {
        if (Reference.gui != null)
        {
            string name = typeof(CoopInfoScreen).Name;
            if (Reference.gui.IsActivatePage(name) == false)
            {
                Reference.gui.ActivatePage(name);
                Reference.gui.state = name;

                CoopInfoScreen screen = Reference.gui.GetPage(name) as CoopInfoScreen;

                // Set only on first activation, so later calls keep the original caller.
                screen._screenCall = screenCall;
            }
            // Returned even when the page was already active.
            return Reference.gui.GetPage(name) as CoopInfoScreen;
        }
        return null;
    }

    protected void OnStart()
    {
        Reference.gui.state = name;

        Init();
    }

    void Init()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");
        GUIAnimSystem.Instance.m_AutoAnimation = false;
        _eventSystem = Helpers.InstantiateFromResources("EventSystem");
        _popupsContainer = Helpers.InstantiateFromResources("GUI_Popups");

        Transform[] childs = _popupsContainer.transform.GetChilds();
        foreach (Transform item in childs.Where(item => item.name != "Camera"))
        {
            item.gameObject.SetActive(item.name == "CoopModeInfo");
        }

        _currentWindow = _popupsContainer.transform.Find("CoopModeInfo").gameObject;
        _anims = _currentWindow.GetComponentsInChildren<GEAnim>();

        _buttonClose = _currentWindow.transform.Find("ButtonClose").GetComponent<Button>();
        // The first listener starts hiding the page, and the second plays the click sound.
        _buttonClose.onClick.AddListener(_CloseButton_Click_Event);
        _buttonClose.onClick.AddListener(_Button_Click_Event);

        foreach (GEAnim item in _anims)
        {
            item.Reset();
        }

        GUIAnimSystem.Instance.MoveIn(_currentWindow.transform);
    }

    void Update()
    {
    }

    void _Button_Click_Event()
    {
        GUIManager.PlaySound("GUI_ButtonClick");
    }
    
    void _CloseButton_Click_Event()
    {
        _Hide();
    }

    void _Hide()
    {
        // _isHide is set only when a close actually starts, so the page closes once. Clicks made
        // while animations run are ignored and leave the flag unset.
        if (_isHide == false)
        {
            if (IsAnimating(_anims) == false)
            {
                _isHide = true;
                StartCoroutine(_Close());
            }
        }
    }

    IEnumerator _Close()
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
                // State is handed back only when the caller's page is still active.
                Reference.gui.state = _screenCall;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Destroy(_popupsContainer);
        Destroy(_eventSystem);
    }
}
