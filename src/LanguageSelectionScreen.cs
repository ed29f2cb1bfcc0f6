/*
 * A popup that hosts the language buttons. Create activates it once, storing the caller page and a
 * close callback, and OnStart builds the popups prefab with only SelectLanguageWindow visible.
 * This screen does not run a GEAnim coroutine to close. It fades the window out through
 * AnimationFadeInOut and tears down in Close when the fade completes.
 */
using ZenmeNix;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelectionScreen : PageGUI
{
    private GameObject _guiContainer;
    private GameObject _eventSystem;
    private GameObject _currentWindow;
    private Button _closeButton;

    private GEAnim[] _anims;
    private string _screenCall;
    private Action _closeCallback;

    public static void Create(string screenCall, Action closeCallback = null)
    {
        string pageName = typeof(LanguageSelectionScreen).Name;

        if (!Reference.gui.IsActivatePage(pageName))
        {
            Reference.gui.ActivatePage(pageName);
            Reference.gui.state = pageName;

            LanguageSelectionScreen lss = Reference.gui.GetPage(pageName) as LanguageSelectionScreen;
            lss._screenCall = screenCall;
            lss._closeCallback = closeCallback;
        }
    }

    protected void OnStart()
    {
        Reference.gui.state = this.name;
        Init();
    }

    void Update()
    {
        if (isPageCanBeClosed)
            OnCloseWindow();
    }

    private void Init()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");
        GUIAnimSystem.Instance.m_AutoAnimation = false;
        _eventSystem = Helpers.InstantiateFromResources("EventSystem", "UGUI");
        _guiContainer = Helpers.InstantiateFromResources("GUI_Popups", "UGUI");
        Transform[] objes = _guiContainer.transform.GetChilds();
        // The Camera child is left alone, and of the other children only SelectLanguageWindow
        // stays active.
        foreach (Transform t in objes.Where(item => item.name != "Camera"))
        {
            if (t.name == "SelectLanguageWindow")
            {
                t.gameObject.SetActive(true);
                _currentWindow = t.gameObject;
            }
            else
                t.gameObject.SetActive(false);
        }

        _anims = _currentWindow.GetComponentsInChildren<GEAnim>();

        Transform _widowTransform = _currentWindow.transform;

        _closeButton = _widowTransform.Find("ButtonClose").GetComponent<Button>();
        _closeButton.onClick.RemoveAllListeners();
        _closeButton.onClick.AddListener(OnCloseWindow);

        GUIAnimSystem.Instance.MoveIn(_currentWindow.transform);
    }

    private void OnCloseWindow()
    {
        GUIManager.PlaySound("GUI_ButtonClick");
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Hide");

        // Close is passed as the fade's completion callback, so teardown and the caller's callback
        // wait until the fade ends.
        _currentWindow.GetComponent<AnimationFadeInOut>().FadeOut(Close);
    }

    private void Close()
    {
        // The page is deactivated before its objects are destroyed, and the null checks let Close
        // run even if they are already gone.
        Reference.gui.DeactivatePage(name);

        if (_guiContainer != null)
            Destroy(_guiContainer);
        if (_eventSystem != null)
            Destroy(_eventSystem);

        // The state goes back to the caller only if that page is still active, and then the close
        // callback runs.
        if (!string.IsNullOrEmpty(_screenCall) && Reference.gui.IsActivatePage(_screenCall))
            Reference.gui.state = _screenCall;

        if (_closeCallback != null)
            _closeCallback();
    }
}
