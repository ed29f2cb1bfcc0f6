/*
 * A message popup, opened by ElevatorControlsScreen when biomass is short of the fee, with a close
 * button and a shop button. Create stores three callbacks. The close callback runs after the
 * animated close, btnCallback runs as soon as the shop is chosen, and btnCallbackShop is handed on
 * to ShopScreen. Closing animates out and destroys the popup objects; choosing the shop swaps
 * pages at once.
 */
using ZenmeNix;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NoBiomassMessageScreen : PageGUI
{
    private GameObject _popupsContainer;
    private GameObject _eventSystem;
    private GameObject _currentWindow;
    private Button _buttonClose;
    private Button _buttonPurchase;

    private GEAnim[] _anims;
    private string _screenCall;
    private Action _closeCallback;
    private Action _btnCallback;
    private Action _btnCallbackShop;

    public static void Create(string screenCall, Action closeCallback = null, Action btnCallback = null, Action btnCallbackShop = null)
    {
        // Without a GUI manager, Create does nothing and no callback ever runs.
        if (Reference.gui != null)
        {
            string pageName = typeof(NoBiomassMessageScreen).Name;

            if (!Reference.gui.IsActivatePage(pageName))
            {
                Reference.gui.ActivatePage(pageName);
                Reference.gui.state = pageName;

                NoBiomassMessageScreen nbms = Reference.gui.GetPage(pageName) as NoBiomassMessageScreen;
                nbms._screenCall = screenCall;
                nbms._closeCallback = closeCallback;
                nbms._btnCallback = btnCallback;
                nbms._btnCallbackShop = btnCallbackShop;
            }
        }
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
            if (t.name == "NoBiomassWindow")
                t.gameObject.SetActive(true);
            else
                t.gameObject.SetActive(false);
        }

        // The window is found by its hierarchy path through GameObject.Find, which sees only
        // active objects, so it must be activated in the loop first.
        _currentWindow = GameObject.Find("GUI_Popups/NoBiomassWindow");
        _anims = _currentWindow.GetComponentsInChildren<GEAnim>();

        _buttonClose = GameObject.Find("GUI_Popups/NoBiomassWindow/ButtonClose").GetComponent<Button>();
        _buttonPurchase = GameObject.Find("GUI_Popups/NoBiomassWindow/ButtonBorder/ButtonPurchase").GetComponent<Button>();

        // The EventTrigger PointerClick entries carry the actions, while onClick only plays the
        // click sound, so one click fires both.
        _buttonClose.GetComponent<EventTrigger>().AddEventTrigger(_CloseButton_Click_Event, EventTriggerType.PointerClick);
        _buttonPurchase.GetComponent<EventTrigger>().AddEventTrigger(_ShopButton_Click_Event, EventTriggerType.PointerClick);

        _buttonClose.onClick.AddListener(_Button_Click_Event);
        _buttonPurchase.onClick.AddListener(_Button_Click_Event);

        foreach (GEAnim anim in _anims)
            anim.Reset();

        GUIAnimSystem.Instance.MoveIn(_currentWindow.transform);
    }

    protected void OnStart()
    {
        Reference.gui.state = this.name;
        Init();
    }

    void Update()
    {
        // A close request from outside takes the same path as the close button, so the close
        // callback runs.
        if (isPageCanBeClosed)
            _CloseButton_Click_Event();
    }

    private IEnumerator _Close()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Hide");
        GUIAnimSystem.Instance.MoveOut(_currentWindow.transform);

        while (IsAnimating(_anims))
            yield return null;

        Destroy(_popupsContainer);
        Destroy(_eventSystem);

        Reference.gui.DeactivatePage(name);

        if (!string.IsNullOrEmpty(_screenCall) && Reference.gui.IsActivatePage(_screenCall))
            Reference.gui.state = _screenCall;

        if (_closeCallback != null)
            _closeCallback();
    }

    private void _Button_Click_Event()
    {
        GUIManager.PlaySound("GUI_ButtonClick");
    }

    private void _CloseButton_Click_Event()
    {
        // Clicks during an animation are ignored, so only one _Close coroutine runs.
        if (!IsAnimating(_anims))
            StartCoroutine(_Close());
    }

    private void _ShopButton_Click_Event()
    {
        // btnCallback runs before the page is deactivated.
        if (_btnCallback != null)
            _btnCallback();

        // The shop path hides the window and deactivates the page at once, with no move-out
        // animation, and it does not run _closeCallback.
        _currentWindow.SetActive(false);
        Reference.gui.DeactivatePage(name);

        // ShopScreen opens only when a caller page name was given, and it receives whether
        // GameScreen is active.
        if (!string.IsNullOrEmpty(_screenCall))
            ShopScreen.Create(_screenCall, _btnCallbackShop, Reference.gui.IsActivatePage("GameScreen"));
    }
}
