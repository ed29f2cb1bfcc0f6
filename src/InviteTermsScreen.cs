/*
 * A popup that shows invite terms with a close button and an accept button. Create activates the
 * page once and stores the caller page and two callbacks. OnStart runs Init, which builds the
 * popups prefab and shows only the InviteTerms window. Both buttons lead to the same animated
 * Close coroutine and differ only in which callback runs at the end.
 */
using ZenmeNix;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InviteTermsScreen : PageGUI
{
    private GameObject _popupsContainer;
    private GameObject _eventSystem;
    private GameObject _currentWindow;
    private Button _closeButton;
    private Button _acceptButton;

    private GEAnim[] _anims;
    private string _screenCall;
    private Action _acceptCallback;
    private Action _closeCallback;

    public static void Create(string screenCall, Action acceptCallback = null, Action closeCallback = null)
    {
        string pageName = typeof(InviteTermsScreen).Name;

        // If the page is already active, the new callbacks are dropped and the first ones are
        // kept.
        if (!Reference.gui.IsActivatePage(pageName))
        {
            Reference.gui.ActivatePage(pageName);
            Reference.gui.state = pageName;

            InviteTermsScreen itscript = Reference.gui.GetPage(pageName) as InviteTermsScreen;
            itscript._screenCall = screenCall;
            itscript._acceptCallback = acceptCallback;
            itscript._closeCallback = closeCallback;
        }
    }

    protected void OnStart()
    {
        Reference.gui.state = this.name;
        Init();
    }

    void Update()
    {
        // A close request from outside counts as declining, so closeCallback runs and
        // acceptCallback does not.
        if (isPageCanBeClosed)
            OnCloseWindow();
    }

    private void Init()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");
        GUIAnimSystem.Instance.m_AutoAnimation = false;
        _eventSystem = Helpers.InstantiateFromResources("EventSystem", "UGUI");
        _popupsContainer = Helpers.InstantiateFromResources("GUI_Popups", "UGUI");
        Transform[] objes = _popupsContainer.transform.GetChilds();
        foreach (Transform t in objes.Where(item => item.name != "Camera"))
        {
            if (t.name == "InviteTerms")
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
        // The listeners are cleared first, so each button ends up with exactly one handler.
        _closeButton.onClick.RemoveAllListeners();
        _closeButton.onClick.AddListener(OnCloseWindow);

        _acceptButton = _widowTransform.Find("ButtonInvite").GetComponent<Button>();
        _acceptButton.onClick.RemoveAllListeners();
        _acceptButton.onClick.AddListener(OnAccept);

        foreach (GEAnim anim in _anims)
            anim.Reset();

        GUIAnimSystem.Instance.MoveIn(_currentWindow.transform);
    }

    private void OnCloseWindow()
    {
        GUIManager.PlaySound("GUI_ButtonClick");

        // Clicks during an animation are ignored, so close and accept can't both start Close.
        if (!IsAnimating(_anims))
            StartCoroutine(Close(_closeCallback));
    }

    private void OnAccept()
    {
        GUIManager.PlaySound("GUI_ButtonClick");

        if (!IsAnimating(_anims))
            StartCoroutine(Close(_acceptCallback));
    }

    private IEnumerator Close(Action callback)
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Hide");
        GUIAnimSystem.Instance.MoveOut(_currentWindow.transform);

        // Teardown waits until the move-out animation ends.
        while (IsAnimating(_anims))
            yield return null;

        Destroy(_popupsContainer);
        Destroy(_eventSystem);

        Reference.gui.DeactivatePage(name);

        if (!string.IsNullOrEmpty(_screenCall) && Reference.gui.IsActivatePage(_screenCall))
            Reference.gui.state = _screenCall;

        // The callback runs after the page is deactivated and the state restored, so it can safely
        // open another page.
        if (callback != null)
            callback();
    }
}
