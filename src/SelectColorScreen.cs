/*
 * Shows a window of color toggles and records the first color the player picks, closing as soon as
 * a choice exists. Create activates the page with the calling screen and a color to leave out;
 * Init builds the popups prefab, shows only SelectColorWindow, hides toggles matching that color
 * and animates in. Update polls the toggle group each frame, copies the active toggle's circle
 * color into select and starts the hide. The close button hides without a choice, leaving select
 * null. _Close waits for animations, moves out, deactivates the page and returns the GUI state to
 * the caller.
 */
using System;
using System.Collections;
using System.Linq;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using ZenmeNix;
using ZenmeNix.SpriteNumbers;

public class SelectColorScreen : PageGUI
{
    #region ### Public Static Fields ### 

    public static SelectColorScreen Create(string screenCall, Color exceptColor)
    {
        if (Reference.gui != null)
        {
            string pageName = typeof(SelectColorScreen).Name;
            if (!Reference.gui.IsActivatePage(pageName))
            {
                Reference.gui.ActivatePage(pageName);
                Reference.gui.state = pageName;

                SelectColorScreen screen = Reference.gui.GetPage(pageName) as SelectColorScreen;
                screen._screenCall = screenCall;
                screen._exceptColor = exceptColor;
            }

            return Reference.gui.GetPage(pageName) as SelectColorScreen;
        }
        return null;
    }

    /// <summary>
    /// Public and static, so other code can read these two colors without a screen instance.
    /// </summary>
    public static Color[] playerColors = new Color[]
    {
                new Color(0.85490197F, 0.0627451F, 0f),
                new Color(0f, 0.57254905F, 0.94509804F)
    };

    #endregion ### Public Static Fields ###

    private GameObject _popupsContainer = null;
    private GameObject _eventSystem = null;
    private GameObject _currentWindow = null;
    private GEAnim[] _anims = null;
    private string _screenCall;
    private Color _exceptColor;

    private Button _buttonClose;
    private ToggleGroup _toggleGroup;

    private bool _isHide = false;

    /// <summary>
    /// Stays null until a toggle is on; callers read it to learn the chosen color.
    /// </summary>
    public Color? select = null;

    #region ### Callbacks ###

    protected void OnStart()
    {
        Reference.gui.state = this.name;
        this.Init();
    }

    #endregion ### Callbacks ###

    #region ### Init  ###

    private void Init()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + this.name + "_Show");

        GUIAnimSystem.Instance.m_AutoAnimation = false;

        _eventSystem = Helpers.InstantiateFromResources(("EventSystem"), "UGUI");
        _popupsContainer = Helpers.InstantiateFromResources(("GUI_Popups"), "UGUI");

        // Инициализация окон.
        foreach (Transform tr in _popupsContainer.transform.GetChilds().Where(item => item.name != "Camera"))
        {
            if (tr.name == "SelectColorWindow")
            {
                tr.gameObject.SetActive(true);
            }
            else
            {
                tr.gameObject.SetActive(false);
            }
        }
        
		_currentWindow = _popupsContainer.transform.Find("SelectColorWindow").gameObject;
        _anims = _currentWindow.GetComponentsInChildren<GEAnim>();

        _buttonClose = _currentWindow.transform.Find("ButtonClose").GetComponent<Button>();
		_toggleGroup = _currentWindow.transform.Find("Content").GetComponent<ToggleGroup>();

        _buttonClose.onClick.AddListener(_CloseButton_Click_Event);
        _buttonClose.onClick.AddListener(_Button_Click_Event);

        //	Инициализация анимаций.
        foreach (GEAnim anim in _anims)
        {
            anim.Reset();
        }

        // An exceptColor with zero alpha, such as default(Color), turns the filter off.
        if (_exceptColor.a > 0)
        {
            foreach(Transform tr in _toggleGroup.transform.GetChilds())
            {
                Color c = tr.Find("Background/ColorCircle").GetComponent<Image>().color;
                // Colors are compared by the sum of their red, green and blue channels within
                // 0.05, so alpha is ignored and two colors with near-equal sums count as a match.
                // For example an except color of (0.855, 0.063, 0) sums to about 0.918, while a
                // circle of (0, 0.573, 0.945) sums to about 1.518, so that toggle stays.
                if (Mathf.Abs(c.r + c.g + c.b - (_exceptColor.r + _exceptColor.g + _exceptColor.b)) < 0.05f)
                {
                    tr.gameObject.SetActive(false);
                }
            }
        }

        GUIAnimSystem.Instance.MoveIn(_currentWindow.transform, true);
    }

    #endregion ### Init  ###
    
    #region ### Handlers ###

    private void Update()
    {
        if (_toggleGroup.ActiveToggles().Count() > 0)
        {
            // When several toggles are on, the first one the group returns wins.
            select = _toggleGroup.ActiveToggles().First().transform.Find("Background/ColorCircle").GetComponent<Image>().color;
        }

        // The _isHide check makes the click sound and hide happen once, even though select stays
        // set on later frames.
        if ((_isHide == false) && (select != null))
        {
            GUIManager.PlaySound("GUI_ButtonClick");
            _Hide();
        }
    }

    private void _Button_Click_Event()
    {
        GUIManager.PlaySound("GUI_ButtonClick");
    }

    private void _CloseButton_Click_Event()
    {
        _Hide();
    }

    private void _Hide()
    {
        if (_isHide == false)
        {
            _isHide = true;
            StartCoroutine(_Close());
        }
    }

    #endregion ### Handlers ###

    #region ### Core ###

    private IEnumerator _Close()
    {
        while (IsAnimating(this._anims) == true)
        {
            yield return null;
        }
        GUIManager.PlaySoundNotChannel("GUI_" + this.name + "_Hide");
        GUIAnimSystem.Instance.MoveOut(_currentWindow.transform, true);
        while (IsAnimating(this._anims) == true)
        {
            yield return null;
        }
        Reference.gui.DeactivatePage(this.name);
        if ((string.IsNullOrEmpty(_screenCall) == false) && (Reference.gui.IsActivatePage(_screenCall) == true))
        {
            Reference.gui.state = _screenCall;
        }
        yield break;
    }

    #endregion ### Core ###

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Both objects built in Init are destroyed together with the page.
        Destroy(_popupsContainer);
        Destroy(_eventSystem);
    }
}
