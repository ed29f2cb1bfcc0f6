/*
 * A popup page where the player picks an elevator destination. Create activates the page and
 * stores the page to return to and a close callback. OnStart then runs Init, which builds the
 * popups prefab, shows only SelectLevelWindow and broadcasts ELEVATOR_PANEL_INIT so each
 * ElevatorButton sets itself up. Each announced choice reaches OnElevatorButtonChosen, which sets
 * the static ContinueThisLevel and LevelToGo and switches the bottom panel between a continue
 * button and a paid move. Closing animates out, destroys what Init created, gives the GUI state
 * back to the caller and then runs the callback.
 */
using ZenmeNix;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ElevatorControlsScreen : PageGUI
{
    /// <summary>
    /// The advert button shows only when this static flag is true and an ad is loaded.
    /// </summary>
    public static bool isFeeAdvertButtonActive = false;
    private GameObject _feeLabel;
    private GameObject _feeBiomassButton;
    private Text _feeBiomassButtonLabel;
    private GameObject _feeAdvertButton;
    private Text levelFloorNumberLabel;
    private GameObject _popupsContainer;
    private GameObject _eventSystem;
    private GameObject _currentWindow;

    public static bool ContinueThisLevel { get; private set; }
    public static string LevelToGo { get; private set; }

    private GEAnim[] _anims;

    private string _screenCall;
    private Action _closeCallback;
    /// <summary>
    /// This count is static, so it carries across openings of the screen; it rises only on paid
    /// moves outside no-fee zones.
    /// </summary>
    public static int timesElevatorUsedByFee;
    private int _feeFullCost;
    private readonly int _feeBaseCost = 200;

    public static void Create(string screenCall, Action closeCallback = null)
    {
        string pageName = typeof(ElevatorControlsScreen).Name;

        // If the page is already open, nothing happens, and the stored caller and callback are
        // kept.
        if (!Reference.gui.IsActivatePage(pageName))
        {
            Reference.gui.ActivatePage(pageName);
            Reference.gui.state = pageName;

            ElevatorControlsScreen ecs = Reference.gui.GetPage(pageName) as ElevatorControlsScreen;
            ecs._screenCall = screenCall;
            ecs._closeCallback = closeCallback;
        }
    }

    protected void OnStart()
    {
        Reference.gui.state = this.name;
        Init();
    }

    void Update()
    {
        // When the inherited close request is set, it is treated as staying on the current level.
        if (isPageCanBeClosed)
        {
            ContinueThisLevel = true;
            OnCloseWindow();
        }
    }

    private void Init()
    {
        // Init runs on every opening and Close never unsubscribes, so this check stops the handler
        // from being registered twice.
        if (!Reference.mess.IsListen(GameEvent.ELEVATOR_BUTTON_CHOSEN, OnElevatorButtonChosen))
            Reference.mess.Listen(GameEvent.ELEVATOR_BUTTON_CHOSEN, OnElevatorButtonChosen);

        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");
        GUIAnimSystem.Instance.m_AutoAnimation = false;
        _eventSystem = Helpers.InstantiateFromResources("EventSystem", "UGUI");
        _popupsContainer = Helpers.InstantiateFromResources("GUI_Popups", "UGUI");
        Transform[] objes = _popupsContainer.transform.GetChilds();
        // The Camera child is left as it is in the prefab; of the other children, only
        // SelectLevelWindow stays active.
        foreach (Transform t in objes.Where(item => item.name != "Camera"))
        {
            if (t.name == "SelectLevelWindow")
            {
                t.gameObject.SetActive(true);
                _currentWindow = t.gameObject;
            }
            else
                t.gameObject.SetActive(false);
        }

        // If the prefab has no SelectLevelWindow, _currentWindow is null and these lookups throw.
        _anims = _currentWindow.GetComponentsInChildren<GEAnim>();

        Transform _winTransform = _currentWindow.transform;
        _feeLabel = _winTransform.Find("BottomPanelMove/LabelTransportFee").gameObject;
        _feeBiomassButton = _winTransform.Find("BottomPanelMove/ButtonMove").gameObject;
        _feeBiomassButtonLabel = _feeBiomassButton.GetComponentInChildren<Text>();
        _feeAdvertButton = _winTransform.Find("BottomPanelMove/ButtonMoveAd").gameObject;
        levelFloorNumberLabel = _winTransform.Find("PanelCurrentLevel/Panel/Text").GetComponent<Text>();

        Button _closeButton = _winTransform.Find("ButtonClose").GetComponent<Button>();
        _closeButton.onClick.RemoveAllListeners();
        _closeButton.onClick.AddListener(() =>
        {
            ContinueThisLevel = true;
            OnCloseWindow();
        });

        _feeAdvertButton.GetComponent<Button>().onClick.RemoveAllListeners();
        _feeAdvertButton.GetComponent<Button>().onClick.AddListener(OnFeeAdvertButtonClick);

        // The animations are reset before MoveIn so they start from their initial state.
        foreach (GEAnim anim in _anims)
            anim.Reset();

        GUIAnimSystem.Instance.MoveIn(_currentWindow.transform);

        // This is sent last, once the chosen-button listener and the fee widgets are in place,
        // because the buttons answer it with ELEVATOR_BUTTON_CHOSEN.
        Reference.mess.Send(GameEvent.ELEVATOR_PANEL_INIT);
    }

    private IEnumerator Close()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Hide");
        GUIAnimSystem.Instance.MoveOut(_currentWindow.transform);

        // The popup objects are destroyed only after the move-out animation has finished.
        while (IsAnimating(_anims))
            yield return null;

        Destroy(_popupsContainer);
        Destroy(_eventSystem);

        Reference.gui.DeactivatePage(name);

        // The GUI state goes back to the caller only if that page is still active.
        if (!string.IsNullOrEmpty(_screenCall) && Reference.gui.IsActivatePage(_screenCall))
            Reference.gui.state = _screenCall;

        if (_closeCallback != null)
            _closeCallback();
    }

    private void OnElevatorButtonChosen(MessageEvent e)
    {
        ContinueThisLevel = Application.loadedLevelName == e.GetData<ElevatorButton>().levelToGo;

        if (ContinueThisLevel)
        {
            LevelToGo = string.Empty;
            levelFloorNumberLabel.text = e.GetData<ElevatorButton>().levelFloorNumber.text;

            _feeLabel.SetActive(false);

            _feeBiomassButton.SetActive(true);
            // The two grandchildren of the button switch between the continue look and the
            // paid-move look.
            _feeBiomassButton.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            _feeBiomassButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
            _feeBiomassButtonLabel.text = Localization.Get("runFurther");
            _feeAdvertButton.SetActive(false);

            Button button = _feeBiomassButton.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            // Listeners are cleared first, so switching between choices leaves the move button
            // with one handler.
            button.onClick.AddListener(OnCloseWindow);
        }
        else
        {
            LevelToGo = e.GetData<ElevatorButton>().levelToGo;

            _feeLabel.SetActive(true);
            _feeBiomassButton.SetActive(true);
            _feeBiomassButton.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            _feeBiomassButton.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);

            if (Reference.level.isNoFeeZone)
            {
                _feeLabel.SetActive(false);
                _feeFullCost = 0;
                _feeBiomassButtonLabel.text = Localization.Get("elevatorGo");
                _feeAdvertButton.SetActive(false);
            }
            else
            {
                // For example, after two earlier paid uses the fee is 200 * (2 + 1) = 600.
                _feeFullCost = _feeBaseCost * (timesElevatorUsedByFee + 1);
                _feeBiomassButtonLabel.text = string.Empty + _feeFullCost;
                _feeAdvertButton.SetActive(AdsPlugin.Instance.IsAppodealAdLoaded(128) && isFeeAdvertButtonActive);
            }

            Button button = _feeBiomassButton.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnFeeBiomassButtonClick);
        }
    }

    private void OnCloseWindow()
    {
        GUIManager.PlaySound("GUI_ButtonClick");

        // Clicks during an animation are ignored, so only one Close coroutine runs.
        if (!IsAnimating(_anims))
            StartCoroutine(Close());
    }

    private void OnFeeBiomassButtonClick()
    {
        // In a no-fee zone the cost is 0, so this check always passes.
        if (_feeFullCost <= Reference.storage.biomassa)
        {
            Reference.storage.biomassa -= _feeFullCost;
            if (!Reference.level.isNoFeeZone)
                timesElevatorUsedByFee++;

            OnCloseWindow();
        }
        else
        {
            // The window is hidden and the level paused while the message is up. The close
            // callback and the shop callback resume play and show the window again; the buy-button
            // callback does nothing.
            _currentWindow.SetActive(false);
            Reference.level.Pause();

            NoBiomassMessageScreen.Create
            (
                "GameScreen",
                () => {
                    Reference.level.Play();
                    _currentWindow.SetActive(true);
                },
                ()=> { },
                () => {
                    Reference.level.Play();
                    _currentWindow.SetActive(true);
                }
            );
        }
    }

    private void OnFeeAdvertButtonClick()
    {
        // The ad is shown only when Appodeal is active, but the window closes either way and
        // LevelToGo stays set.
        if (Reference.level.isAppodealActive)
            AdsPlugin.Instance.ShowAppodealAd(128, "ElevatorFeeAdvert", Reference.level.useAppodealFloorPrice);
        
        OnCloseWindow();
    }

    private void OnFeeAdvertWatchComplete()
    {
        OnCloseWindow();
    }

    void OnApplicationPause(bool isPaused)
    {
        // On resume, PauseScreen is removed, the state goes back to GameScreen and the level
        // plays.
        if (!isPaused)
        {
            Reference.gui.DeactivatePage("PauseScreen");
            Reference.gui.state = "GameScreen";
            Reference.level.Play();
        }
    }
}
