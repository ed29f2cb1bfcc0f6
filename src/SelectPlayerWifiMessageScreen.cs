/*
 * Lists players as toggle rows and returns the one chosen when the connect button is pressed.
 * Create activates the page; Init builds the popups prefab, shows only the WiFiPlayers window,
 * hides the row template and wires the close and connect buttons. Other code fills and trims the
 * list through CreateItem and RemoveItem, which keep _elements in step with the row objects.
 * Pressing connect with a row toggled on stores its player in select and closes; closing without a
 * choice leaves select null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using ZenmeNix;
using ZenmeNix.SpriteNumbers;

public class SelectPlayerWifiMessageScreen : PageGUI
{
    /// <summary>
    /// Keeps a row object next to the player it was built for, so the connect handler can map the
    /// toggled row back to a PlayerInfo.
    /// </summary>
    public struct ElementDetail
    {
        public GameObject go;
        public PlayerInfo player;
    }

    #region ### Public Static Fields ###

    public static SelectPlayerWifiMessageScreen Create(string screenCall)
    {
        if (Reference.gui != null)
        {
            string pageName = typeof(SelectPlayerWifiMessageScreen).Name;
            if (!Reference.gui.IsActivatePage(pageName))
            {
                Reference.gui.ActivatePage(pageName);
                Reference.gui.state = pageName;

                SelectPlayerWifiMessageScreen screen = Reference.gui.GetPage(pageName) as SelectPlayerWifiMessageScreen;
                screen._screenCall = screenCall;
            }

            return Reference.gui.GetPage(pageName) as SelectPlayerWifiMessageScreen;
        }
        return null;
    }

    #endregion ### Public Static Fields ###

    /// <summary>
    /// Nullable, so PlayerInfo is a value type; null means no player was confirmed.
    /// </summary>
    public PlayerInfo?      select = null;

    private GameObject      _popupsContainer = null;
    private GameObject      _eventSystem = null;
    private GameObject      _currentWindow = null;
    private Button          _buttonClose;
    private Button          _buttonOk;
    private Transform       _scrollContainer;
    private GameObject      _buddyTemplate;
    private GEAnim[]        _anims = null;
    private string          _screenCall;

    private List<ElementDetail> _elements = new List<ElementDetail>();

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
            // Only the WiFiPlayers child stays active; Camera is left untouched.
            tr.gameObject.SetActive(tr.name == "WiFiPlayers");
        }

        _currentWindow = _popupsContainer.transform.Find("WiFiPlayers").gameObject;
        _buttonClose = _currentWindow.transform.Find("ButtonClose").GetComponent<Button>();
        _buttonOk = _currentWindow.transform.Find("BottomPanel/ButtonConnect").GetComponent<Button>();
        _scrollContainer = _currentWindow.transform.Find("ScrollPanel/ScrollContent");
        _buddyTemplate = _scrollContainer.Find("BuddyTemplate").gameObject;
        // The template stays inactive and is only cloned, so it never shows as a row itself.
        _buddyTemplate.gameObject.SetActive(false);

        // Closing and connecting are driven by pointer-click triggers, while the onClick listeners
        // below only play the click sound.
        _buttonClose.GetComponent<EventTrigger>().AddEventTrigger(_CancelButton_Click_Event, EventTriggerType.PointerClick, true);
        _buttonOk.GetComponent<EventTrigger>().AddEventTrigger(_OkButton_Click_Event, EventTriggerType.PointerClick, true);

        _buttonClose.onClick.AddListener(_Button_Click_Event);
        _buttonOk.onClick.AddListener(_Button_Click_Event);

        _anims = _currentWindow.GetComponentsInChildren<GEAnim>();

        //	Инициализация анимаций.
        foreach (GEAnim anim in _anims)
        {
            anim.Reset();
        }
        GUIAnimSystem.Instance.MoveIn(_currentWindow.transform, true);
    }

    #endregion ### Init  ###

    #region ### Handlers ###
    
    private void _Button_Click_Event()
    {
        GUIManager.PlaySound("GUI_ButtonClick");
    }

    private void _OkButton_Click_Event()
    {
        // ElementDetail is a struct, so FirstOrDefault yields a default value with a null go when
        // no toggle is on; then nothing happens and the window stays open.
        ElementDetail isOn = _elements.FirstOrDefault(p => p.go.GetComponent<Toggle>().isOn == true);
        if (isOn.go != null)
        {
            select = isOn.player;
            _Hide();
        }
    }

    private void _CancelButton_Click_Event()
    {
        _Hide();
    }

    #endregion ### Handlers ###

    #region ### Core ###

    private void _Hide()
    {
        // A close requested while the window is still animating is ignored, not queued.
        if (IsAnimating(this._anims) == false)
        {
            StartCoroutine(_Close());
        }
    }
    
    public void RemoveItem(PlayerInfo player)
    {
        // Matches by id only; when found, every list entry with that id is removed and the matched
        // row object destroyed. An unknown id does nothing.
        ElementDetail item = _elements.FirstOrDefault(p => p.player.id == player.id);
        if (item.go != null)
        {
            _elements.RemoveAll(p => p.player.id == player.id);
            Destroy(item.go);
        }
    }

    public void CreateItem(PlayerInfo player)
    {
        // Adding the first row resets the scroll content's local position to zero.
        if (_elements.Count == 0)
        {
            _scrollContainer.localPosition = Vector3.zero;
        }

        // Ids are not checked here, so adding the same player twice gives two rows.
        Transform tr = Instantiate(_buddyTemplate).transform;
        tr.SetParent(_scrollContainer);
        tr.localScale = Vector3.one;
        tr.localPosition = Vector3.zero;

        tr.Find("NicknameText").GetComponent<Text>().text = player.nickname;
        tr.Find("AvatarBorder/LevelPanel/TextLevelNumber").GetComponent<Text>().text = player.level.ToString();
        tr.Find("AvatarBorder/PanelAvatarMask/ImageAvatar").GetComponent<Image>().sprite = player.sprite;
        // The listener only plays a sound; which row is on is read from the toggles when connect
        // is pressed.
        tr.GetComponent<Toggle>().onValueChanged.AddListener(isOn => _OnItemButtonClick(player, isOn));
        tr.gameObject.SetActive(true);

        _elements.Add(new ElementDetail() { go = tr.gameObject, player = player });
    }

    private void _OnItemButtonClick(PlayerInfo player, bool isOn)
    {
        GUIManager.PlaySound("GUI_ButtonClick");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(_popupsContainer);
        Destroy(_eventSystem);
    }

    private IEnumerator _Close()
    {
        // The move-out starts at once here, since _Hide has already refused to start while an
        // animation runs.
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
    }

    #endregion ### Core ###
}
