/*
 * Runs the two-player co-op lobby. It builds the lobby UI from a prefab, shows the local clone's
 * stats, ammo, colour and weapon, and shows the partner's panel once a non-local player appears in
 * the network player list. OnAwake creates the UI and OnStart caches widgets and wires buttons.
 * After a frame gap, GapInit fills the panels and starts network listening, and _TryStartGame
 * polls until every player is ready. In online mode Update watches the partner's colour, ready
 * flag and weapon for changes. In local Wi-Fi mode Update runs a handshake: each side sends a
 * random room id, and both then reconnect to the larger id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using System;
using ZenmeNix;

public class MultiplayerCoopScreen : PageGUI {

    /// <summary>
    /// Static, so it outlives an instance; OnDestroy only hides it, and the next OnAwake destroys
    /// the leftover before creating a new one.
    /// </summary>
    private static GameObject _guiContainer = null;
    private GameObject _eventSystem = null;
    private Text _biomassLabel;
    private Button _readyButton;
    private Button _quickMatchButton;
    private Button _lanMatchButton;
    private Button _inviteFriendButton;
    private BeginScreenSettingsPanel _settingsMenu;
    private Toggle _settingsButton;
    private Button _upgradeButton;
    private Button _replenishButton;
    private Button _homeButton;
    private Button _shopButton;
    private Button _selectColorButton;
    /// <summary>
    /// Local player's mask colour; OnStart sets it to the first palette entry and _SetPlayerColor
    /// replaces it.
    /// </summary>
    private Color _selectColor;
    private SkeletonAnimation _skeletonAnimation;
    /// <summary>
    /// Set once by the Ready button and never cleared here; it stops weapon changes and idle
    /// animations and hides the Ready button.
    /// </summary>
    private bool _isReady = false;
    /// <summary>
    /// Set by Quick Match or LAN Match; while true, the matchmaking buttons and friend list stay
    /// hidden.
    /// </summary>
    private bool _isButtonSearchGamePress = false;
    private bool _isOtherReady = false;
    private SelectPlayerWifiMessageScreen _selectWifiWindow;
    private SelectColorScreen _selectColorWindow;
    private Transform _friendContainer;
    private Image _imageAvatar;
    private Text _nickname;
    private Text _level;
    private Image _skillHeath;
    private Image _skillFortitude;
    private Image _skillDexterity;
    private Text[] _ammoText;
    private Transform _player2;
    private Image _player2ImageAvatar;
    private Text _player2Nickname;
    private Text _player2Level;
    private Image _player2SkillHeath;
    private Image _player2SkillFortitude;
    private Image _player2SkillDexterity;
    private Text[] _player2AmmoText;
    private SkeletonAnimation _player2SkeletonAnimation;
    /// <summary>
    /// Local Wi-Fi player this device asked to play with; cleared once that player's matching
    /// request has been seen.
    /// </summary>
    private PlayerInfo? _tryToPlayWithPlayer = null;
    /// <summary>
    /// Requests received from other devices, each pairing the sender with the room id it proposed.
    /// </summary>
    private List<PlayerInfoDetail> _tryToPlayOtherToMe = new List<PlayerInfoDetail>();
    /// <summary>
    /// Room id this device proposed; zero means none has been chosen yet, which is why
    /// _SelectLocalPlayer loops until the value is non-zero.
    /// </summary>
    private ulong _roomNameMy = 0;
    private ulong _roomNameOther = 0;
    private bool _tryToFriendRoomConnect = false;
    /// <summary>
    /// One-shot guard, true at start, so the disconnect-and-rejoin step is scheduled only once
    /// after both room ids are known.
    /// </summary>
    private bool _tryToDisconectFromRoom = true;
    private GameObject _buddyTemplate = null;
    /// <summary>
    /// Partner colour last applied to the partner's mask slots. It starts as transparent black, so
    /// the first real colour seen in Update differs from it and forces a refresh.
    /// </summary>
    Color _colorNet2 = new Color (0f, 0f, 0f, 0f);
    private string _weaponSelectName;
    private string _otherWeaponSelectName;

    /// <summary>
    /// Sets the clone cost factor before the skip check, so it applies on every start. When the
    /// begin screen is skipped, no UI is built here and OnStart goes straight to FirstStart.
    /// </summary>
    protected override void OnAwake() {
        base.OnAwake();
        Reference.storage.GetGameItemDetail("addClone").costFactor = Reference.storage.tempBonusAddCloneCostFactor;
        if (AppManager.isSkipBeginScreen) {return;}
        GUIAnimSystem.Instance.m_AutoAnimation = false;
        _eventSystem = Helpers.InstantiateFromResources("EventSystem", "UGUI");
        if (_guiContainer != null) { Destroy(_guiContainer); }
        _guiContainer = Helpers.InstantiateFromResources("GUI_Begin_Coop", "UGUI");
        Reference.storage.ClearLocationParam();
        AwakeInit();
    }

    /// <summary>
    /// Used only on the skip path: restores difficulty, deactivates this page, clears the skip flag
    /// so the next visit shows the lobby, and saves storage.
    /// </summary>
    private void FirstStart() {
        if (AppManager.isSkipBeginScreen) { Reference.level.RestoreDifficult(); }
        Reference.gui.DeactivatePage("MultiplayerCoopScreen");
        AppManager.isSkipBeginScreen = false;
        Reference.storage.Save();
    }

    /// <summary>
    /// Order matters: Init runs _Cache, and only after that can _buddyTemplate be hidden. The rest
    /// of setup waits one frame gap, which GapInit handles.
    /// </summary>
    protected void OnStart() {
        if (AppManager.isSkipBeginScreen) { FirstStart(); return; }
        Reference.gui.state = "MultiplayerCoopScreen";
        Init();
        Reference.objectives.InitObjectives();
        _buddyTemplate.gameObject.SetActive(false);
        _selectColor = SelectColorScreen.playerColors.First();
        Reference.gui.GapInvoke(GapInit);
        Reference.mess.Listen(GameEvent.BIOMASS_PURCHASED, _PurchaseBiomass_Event);
    }

    /// <summary>
    /// Runs after the frame gap. It hides the loading screen, gives the local skeleton the selected
    /// weapon and the partner no weapon, then refreshes the panels and starts network listening.
    /// </summary>
    void GapInit() {
        LoadingScreen.Hide();
        GUIManager.PlaySoundNotChannel("GUI_"+name+"_Show", AudioOption.NONE);
        _skeletonAnimation.skeleton.SetAttachment("weapon", _GetWeaponName(Reference.level.selectedWeapon));
        _player2SkeletonAnimation.skeleton.SetAttachment("weapon", null);
        _RefreshElements();
        _StartNetwork();
    }

    /// <summary>
    /// Random idle loop. Half of the time it plays a look-back on track 0 followed by a looping
    /// breath; otherwise it plays a blink on track 1. It reschedules itself every 2 to 3 seconds
    /// and stops rescheduling once the local player is ready.
    /// </summary>
    private void _EffectSkeletonRotate(SkeletonAnimation skeletonAnimation) {
        if (skeletonAnimation != null && !_isReady) {
            if (UnityEngine.Random.value > 0.5f) {
                skeletonAnimation.state.SetAnimation(0, "wait_look_back", false);
                skeletonAnimation.state.AddAnimation(0, "wait_breath", true, 0.0f);
            }
            else {
                skeletonAnimation.state.SetAnimation(1, "wait_blink", false);
            }
            Reference.gui.Invoke(()=>_EffectSkeletonRotate(skeletonAnimation), 2f+UnityEngine.Random.value);
        }
    }

    /// <summary>
    /// Called from OnAwake, before the widget cache exists, so it looks up the settings toggle and
    /// panel directly and starts with the panel hidden.
    /// </summary>
    void AwakeInit() {
        _settingsMenu = _guiContainer.GetComponentInChildren<BeginScreenSettingsPanel>();
        _settingsButton = _guiContainer.transform.Find("TopPanel/Right/ToggleSettings").GetComponent<Toggle>();
        _settingsButton.isOn = false;
        _settingsMenu.gameObject.SetActive(false);
        _settingsButton.onValueChanged.AddListener(_SettingButton_Click_Event);
    }

    /// <summary>
    /// Resolves every widget by its hierarchy path under the container. A renamed or moved prefab
    /// object makes Find return null, so GetComponent then fails. _RefreshElements calls this again
    /// if the cache is empty.
    /// </summary>
    private void _Cache() {
        _biomassLabel = _guiContainer.transform.Find("TopPanel/Right/Panel/LabelBiomassCount").GetComponent<Text>();
        _readyButton = _guiContainer.transform.Find("MiddlePanel/Player1/BottomPanel/Panel/ButtonReadyBorder/ButtonReady").GetComponent<Button>();
        _quickMatchButton = _guiContainer.transform.Find("MiddlePanel/Player2/RightMenu/ChooseHelpersPanel/PanelOptions/PanelButtons/QuickPlayPanel/BorderQuickPlay/ButtonQuickPlay").GetComponent<Button>();
        _lanMatchButton = _guiContainer.transform.Find("MiddlePanel/Player2/RightMenu/ChooseHelpersPanel/PanelOptions/PanelButtons/PlayWithFriendsPanel/PanelButtons/WiFiPlayPanel/ButtonLanPlay").GetComponent<Button>();
        _inviteFriendButton = _guiContainer.transform.Find("MiddlePanel/Player2/RightMenu/ChooseHelpersPanel/PanelOptions/PanelButtons/PlayWithFriendsPanel/PanelButtons/InviteFriendPanel/ButtonInvite").GetComponent<Button>();
        _selectColorButton = _guiContainer.transform.Find("MiddlePanel/Player1/SkillsPanel/ColorPanel/Color").GetComponent<Button>();
        _upgradeButton = _guiContainer.transform.Find("MiddlePanel/Player1/SkillsPanel/ButtonUpgrade").GetComponent<Button>();
        _replenishButton = _guiContainer.transform.Find("MiddlePanel/Player1/SkillsPanel/PanelAmmo/ButtonReplenish").GetComponent<Button>();
        _shopButton = _guiContainer.transform.Find("TopPanel/Right/Panel/ButtonShop").GetComponent<Button>();
        _homeButton = _guiContainer.transform.Find("TopPanel/Left/ButtonHome").GetComponent<Button>();
        _guiContainer.transform.Find("TopPanel/CoopPanel/ButtonInfo").GetComponent<Button>().onClick.AddListener(_InfoButton_Click_Event);

        _friendContainer = _guiContainer.transform.Find("MiddlePanel/Player2/RightMenu/ChooseHelpersPanel/PanelOptions/PanelButtons/PlayWithFriendsPanel/PanelFriendsOnline/PanelScrollContent");
        _buddyTemplate = _friendContainer.Find("BuddyTemplate").gameObject;

        var reactZone = _guiContainer.transform.Find("MiddlePanel/Player1/IncubatorPanel/ReactZone").GetComponent<EventTrigger>();
        reactZone.AddEventTrigger(_ChangeWeapon_Click_Event, EventTriggerType.PointerClick);

        _imageAvatar = _guiContainer.transform.Find("MiddlePanel/Player1/SkillsPanel/CloneAvatar/AvatarBorder/PanelAvatarMask/ImageAvatar").GetComponent<Image>();
        _skillHeath = _guiContainer.transform.Find ("MiddlePanel/Player1/SkillsPanel/PanelSkills/Skill0/HealthBar/Fill Area/Fill").GetComponent<Image>();
        _skillFortitude = _guiContainer.transform.Find ("MiddlePanel/Player1/SkillsPanel/PanelSkills/Skill1/FortitudeBar/Fill Area/Fill").GetComponent<Image>();
        _skillDexterity = _guiContainer.transform.Find ("MiddlePanel/Player1/SkillsPanel/PanelSkills/Skill2/DexterityBar/Fill Area/Fill").GetComponent<Image>();
        _nickname = _guiContainer.transform.Find ("MiddlePanel/Player1/SkillsPanel/TextNickname").GetComponent<Text> ();
        _level = _guiContainer.transform.Find ("MiddlePanel/Player1/SkillsPanel/TextLevelNumber").GetComponent<Text> ();
        _skeletonAnimation = _guiContainer.transform.Find("MiddlePanel/Player1/IncubatorPanel/SkeletonSprite").GetComponent<SkeletonAnimation>();
        // Three ammo slots, index 0 to 2, matching the PISTOL, SHOTGUN and RIFLE order used in
        // _RefreshElements.
        _ammoText = new Text[3];
        for (int i = 0; i < _ammoText.Length; i++) {
            _ammoText[i] = _guiContainer.transform.Find("MiddlePanel/Player1/SkillsPanel/PanelAmmo/Ammo"+i+"/Text").GetComponent<Text>();
        }

        _player2 = _guiContainer.transform.Find("MiddlePanel/Player2");
        _player2ImageAvatar = _guiContainer.transform.Find("MiddlePanel/Player2/SkillsPanel/CloneAvatar/AvatarBorder/PanelAvatarMask/ImageAvatar").GetComponent<Image>();
        _player2SkillHeath = _guiContainer.transform.Find ("MiddlePanel/Player2/SkillsPanel/PanelSkills/Skill0/HealthBar/Fill Area/Fill").GetComponent<Image>();
        _player2SkillFortitude = _guiContainer.transform.Find ("MiddlePanel/Player2/SkillsPanel/PanelSkills/Skill1/FortitudeBar/Fill Area/Fill").GetComponent<Image>();
        _player2SkillDexterity = _guiContainer.transform.Find ("MiddlePanel/Player2/SkillsPanel/PanelSkills/Skill2/DexterityBar/Fill Area/Fill").GetComponent<Image>();
        _player2Nickname = _guiContainer.transform.Find ("MiddlePanel/Player2/SkillsPanel/TextNickname").GetComponent<Text> ();
        _player2Level = _guiContainer.transform.Find ("MiddlePanel/Player2/SkillsPanel/TextLevelNumber").GetComponent<Text> ();
        _player2SkeletonAnimation = _guiContainer.transform.Find("MiddlePanel/Player2/IncubatorPanel/SkeletonSprite").GetComponent<SkeletonAnimation>();
        _player2AmmoText = new Text[3];
        for (int i = 0; i < _ammoText.Length; i++) {
            _player2AmmoText[i] = _guiContainer.transform.Find("MiddlePanel/Player2/SkillsPanel/PanelAmmo/Ammo"+i+"/Text").GetComponent<Text>();
        }
    }

    /// <summary>
    /// Slides the container in, caches widgets, and fills the nickname and avatar from the social
    /// platform's local user. The avatar is taken only when the texture has a positive size;
    /// without a user name the nickname falls back to a fixed placeholder.
    /// </summary>
    private void Init() {
        GUIAnimSystem.Instance.MoveIn(_guiContainer.transform, false);
        _Cache();
        if (Social.Active != null && Social.Active.localUser != null && !string.IsNullOrEmpty(Social.Active.localUser.userName)) {
            _nickname.text = Social.Active.localUser.userName;
            Texture2D texture = Social.Active.localUser.image;
            if (texture != null && texture.width > 0 && texture.height > 0) {
                _imageAvatar.sprite = Sprite.Create(texture, new Rect(0,0,texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
        else {
            _nickname.text = "Unknow";
        }
        _upgradeButton.onClick.AddListener(_UpgradeButton_Click_Event);
        _replenishButton.onClick.AddListener(_ReplenishButton_Click_Event);
        _homeButton.onClick.AddListener(_HomeButton_Click_Event);
        _shopButton.onClick.AddListener(_ShopButton_Click_Event);
        _readyButton.onClick.AddListener(_Ready_Click_Event);
        _quickMatchButton.onClick.AddListener(_QuickMatch_Click_Event);
        _lanMatchButton.onClick.AddListener(_LanMatch_Click_Event);
        _selectColorButton.onClick.AddListener(_SelectColor_Click_Event);

        // Hides every part of the partner column except its right menu, which holds the
        // matchmaking options. _RefreshElements reverses this once a remote player exists.
        foreach (var item in _player2.GetChilds().Where(p=>p.gameObject.name != "RightMenu")) { item.gameObject.SetActive(false); }
        Reference.mess.Send (GameEvent.BEGIN_MULTI_SCREEN_INIT);

        // Each skeleton's idle loop starts independently after 1 to 2 seconds, so the two clones
        // do not animate in sync.
        Reference.gui.Invoke (() => _EffectSkeletonRotate(_skeletonAnimation), 1f+UnityEngine.Random.value);
        Reference.gui.Invoke (() => _EffectSkeletonRotate(_player2SkeletonAnimation), 1f+UnityEngine.Random.value);
    }

    /// <summary>
    /// Tapping the incubator cycles to the next weapon, but only before Ready is pressed.
    /// </summary>
    void _ChangeWeapon_Click_Event() {
        if (!_isReady) {
            Reference.level.SelectNextWeapon();
            _RefreshWeapon();
            GUIManager.PlaySound("GUI_MultiplayerCoopScreen_ChangeWeapon", AudioOption.NONE);
        }
    }

    /// <summary>
    /// Acts only when the weapon name has changed since the last call. It picks a draw animation: a
    /// name containing "pistol" gives pistol, any other name gives rifle, and no weapon gives
    /// nothing. For example, a name containing "pistol" plays weapon_set_pistol on track 2 and then
    /// loops hold_pistol. The partner's attachment is reapplied on every call, whether or not the
    /// local weapon changed.
    /// </summary>
    void _RefreshWeapon() {
        var weaponName = _GetWeaponName(Reference.level.selectedWeapon);
        if(_weaponSelectName != weaponName){
            _weaponSelectName = weaponName;
            var l = Reference.net.players.FirstOrDefault(p=>p.isLocal);
            if(l.photonPlayer != null) l.weapon = weaponName;

            var data = "pistol";
            if(weaponName != null) {
                if(weaponName.IndexOf("pistol") != -1) data = "pistol"; else data = "rifle";
            }else data = "nothing";

            _skeletonAnimation.state.SetAnimation(
                trackIndex: 2,
                animationName: "weapon_set_"+data,
                loop: false
            );
            if(weaponName != null) {
                _skeletonAnimation.state.AddAnimation(
                    trackIndex: 2,
                    animationName: "hold_"+data,
                    loop: true,
                    delay: 0
                );
            }

            // Handlers are removed before being added so that repeated weapon changes never stack
            // duplicate subscriptions.
            _skeletonAnimation.state.Event -= _SkeletonAnimation_State_Event;
            _skeletonAnimation.state.Complete -= _SkeletonAnimation_state_Complete;

            _skeletonAnimation.state.Event += _SkeletonAnimation_State_Event;
            if(weaponName == null) _skeletonAnimation.state.Complete += _SkeletonAnimation_state_Complete;
        }
        _player2SkeletonAnimation.skeleton.SetAttachment("weapon", _otherWeaponSelectName);
    }

    /// <summary>
    /// Removes itself when an animation on track 2 completes; it is subscribed only when the weapon
    /// is cleared.
    /// </summary>
    void _SkeletonAnimation_state_Complete (Spine.AnimationState state, int trackIndex, int loopCount) {
        if(trackIndex == 2) _skeletonAnimation.state.Complete -= _SkeletonAnimation_state_Complete;
    }

    /// <summary>
    /// The attachment is swapped only when the animation fires its WeaponSet event, so the new
    /// weapon appears in the hand mid-motion. The handler then removes itself, making it one-shot
    /// per change.
    /// </summary>
    void _SkeletonAnimation_State_Event (Spine.AnimationState state, int trackIndex, Spine.Event e) {
        if(e.Data.Name == "WeaponSet") {
            _skeletonAnimation.skeleton.SetAttachment("weapon", _GetWeaponName(Reference.level.selectedWeapon));
            _skeletonAnimation.state.Event -= _SkeletonAnimation_State_Event;
        }
    }

    /// <summary>
    /// Returns null for NOTHING, which removes the attachment; otherwise returns the persona weapon
    /// name with an "_hd" suffix, as used by the skeleton's attachments.
    /// </summary>
    private string _GetWeaponName(StorageProperty.WeaponDetail.Weapon weapon) {
        return weapon != StorageProperty.WeaponDetail.Weapon.NOTHING?Persona.GetWeaponName(Reference.level.selectedWeapon) + "_hd":null;
    }

    /// <summary>
    /// Hides the lobby and shows loading, then after a frame gap deactivates this page and opens
    /// the upgrade screen with this page's name.
    /// </summary>
    void _UpgradeButton_Click_Event() {
        GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);
        LoadingScreen.Show();
        _guiContainer.SetActive(false);
        Reference.gui.GapInvoke(_UpgradeScreenShow);
    }

    void _UpgradeScreenShow() {
        Reference.gui.DeactivatePage(name);
        UpgradeScreen.Create(name, null);
    }

    void _ReplenishButton_Click_Event() {
        ArsenalScreen.Create(Reference.gui.TopActivePage, null);
    }

    /// <summary>
    /// Shows loading first, then loads the start menu after a frame gap.
    /// </summary>
    void _HomeButton_Click_Event() {
        GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);
        LoadingScreen.Show();
        Reference.gui.GapInvoke(delegate {
            Reference.app.LoadStartMenu();
        });
    }

    void _InfoButton_Click_Event() {
        CoopInfoScreen.Create(name);
    }

    /// <summary>
    /// One-shot: the first toggle change opens the settings panel and removes all listeners, so
    /// later toggles do not call this again.
    /// </summary>
    void _SettingButton_Click_Event(bool isOn) {
        _settingsMenu.gameObject.SetActive(true);
        _settingsButton.onValueChanged.RemoveAllListeners();
    }

    void _PurchaseBiomass_Event(MessageEvent e) { _RefreshElements();}

    /// <summary>
    /// Rebuilds every visible value from storage and the network player list, and is safe to call
    /// repeatedly. It is called on purchases, colour changes, connections, ready changes and
    /// partner changes.
    /// </summary>
    void _RefreshElements() {
        if(_readyButton == null) _Cache();
        // When ready, track 0 switches to a looping "ready" unless it already plays it, and track
        // 1 is cleared so an idle blink cannot overlap. Nothing happens if track 0 has no current
        // entry.
        if (_isReady) {
            var state = _skeletonAnimation.state.GetCurrent(0);
            if(state != null) {
                if(state.Animation == null || state.Animation.Name != "ready") {
                    _skeletonAnimation.state.ClearTrack(1);
                    _skeletonAnimation.state.SetAnimation(0, "ready", true);
                }
            }
        }

        if (_isOtherReady) {
            var state = _player2SkeletonAnimation.state.GetCurrent(0);
            if(state != null) {
                if(state.Animation == null || state.Animation.Name != "ready") {
                    _player2SkeletonAnimation.state.ClearTrack(1);
                    _player2SkeletonAnimation.state.SetAnimation(0, "ready", true);
                }
            }
        }

        // Matchmaking options stay visible only while no connection is in progress and no search
        // has been started.
        var canMatch = !Reference.net.isConnecting && !_isButtonSearchGamePress;
        _quickMatchButton.gameObject.SetActive(canMatch);
        _lanMatchButton.gameObject.SetActive(canMatch);
        _inviteFriendButton.gameObject.SetActive(canMatch);
        _friendContainer.gameObject.SetActive(canMatch);

        if(_isReady) {
            _readyButton.gameObject.SetActive(false);
        }
        else {
            // If the network's local entry is missing, this defaults to not ready, so the button
            // stays visible.
            _readyButton.gameObject.SetActive(!(Reference.net.local?.isReady).GetValueOrDefault());
        }

        _biomassLabel.text = Reference.storage.biomassa.ToString();
        _level.text = Localization.Get("levelLabel2", Reference.storage.level);
        _skillHeath.fillAmount = Reference.storage.life01;
        _skillFortitude.fillAmount = Reference.storage.stamina01;
        _skillDexterity.fillAmount = Reference.storage.agility01;

        var weapons = new[] {StorageProperty.WeaponDetail.Weapon.PISTOL, StorageProperty.WeaponDetail.Weapon.SHOTGUN, StorageProperty.WeaponDetail.Weapon.RIFLE};
        for (int i = 0; i < _ammoText.Length; i++) {
            // Unowned weapons show "-"; a partner's negative ammo count shows "--" below.
            if(Reference.storage.GetHaveWeapons(weapons[i])) {
                _ammoText[i].text = Reference.storage.GetWeaponAmmunition(weapons[i]).ToString();
            }
            else {
                _ammoText[i].text = "-";
            }
        }

        // The first non-local player is treated as the partner. Their stats, avatar and colour
        // fill the second column, and the matchmaking menu is hidden.
        if(Reference.net.players.Any(p=>!p.isLocal)) {
            var other = Reference.net.players.First(p=>!p.isLocal);
            foreach (var item in _player2.GetChilds().Where(p=>p.gameObject.name != "RightMenu")) { item.gameObject.SetActive(true); }            
            _player2.Find("RightMenu").gameObject.SetActive(false);
            // The avatar is replaced only when the partner's image has a positive size; otherwise
            // the previous sprite stays.
            if (other.image != null && other.image.width > 0 && other.image.height > 0) {
                _player2ImageAvatar.sprite = other.sprite;
            }

            _player2Nickname.text = other.nickname;
            _player2Level.text = Localization.Get("levelLabel2", other.level);

            _player2SkillHeath.fillAmount = other.life01;
            _player2SkillFortitude.fillAmount = other.stamina01;
            _player2SkillDexterity.fillAmount = other.agility01;

            for (int i = 0; i < weapons.Length; i++) {
                int ammo = other.GetAmmo(weapons[i]);
                if(ammo >= 0) {
                    _player2AmmoText[i].text = ammo.ToString();
                }
                else {
                    _player2AmmoText[i].text = "--";
                }
            }

            var pistolSlot = _player2SkeletonAnimation.skeleton.FindSlot("mask_base_hd");
            var rifleSlot = _player2SkeletonAnimation.skeleton.FindSlot("mask_tail_hd");

            var slots = new[] {pistolSlot, rifleSlot};
            // Storing the colour lets Update detect the next change by comparing against this
            // value.
            _colorNet2 = other.color;
            for (int i = 0; i < slots.Length; i++) {
                slots[i].SetColor(_colorNet2);
            }
        }

        // The two mask slots are recoloured on every refresh, so a change to _selectColor appears
        // at the next refresh.
        var pistolSlot_l = _skeletonAnimation.skeleton.FindSlot("mask_base_hd");
        var rifleSlot_l = _skeletonAnimation.skeleton.FindSlot("mask_tail_hd");
        var slots_l = new[] {pistolSlot_l, rifleSlot_l};
        for (int i = 0; i < slots_l.Length; i++) {
            slots_l[i].SetColor(_selectColor);
        }

        _RefreshWeapon();
    }

    void _ShopButton_Click_Event() {
        GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);
        Reference.gui.GapInvoke(delegate {
            ShopScreen.Create(name, null, false, 0);
        });
    }

    /// <summary>
    /// Polls per frame instead of using callbacks. The colour window's selection is applied every
    /// frame while set, and the network mode decides which branch runs. When Time.deltaTime is 0,
    /// for example when Time.timeScale is 0, both skeletons are advanced by unscaled time so they
    /// keep animating.
    /// </summary>
    void Update () {
        if (_selectColorWindow != null && _selectColorWindow.select != null) {_SetPlayerColor(_selectColorWindow.select.Value);}
        if (Reference.net.isModeLocal) {
            // Handshake match: a request from the player we picked means both sides chose each
            // other, and their proposed room becomes _roomNameOther.
            if (_tryToPlayWithPlayer != null && _tryToPlayOtherToMe.Any(p=>p.player.id==_tryToPlayWithPlayer.Value.id)) {
                Debug.Log("<color=#0ff0f0>[NETWORK] </color>_ActivateSelectedPlayer");
                _roomNameOther = _tryToPlayOtherToMe.First(p=>p.player.id==_tryToPlayWithPlayer.Value.id).room;
                _tryToPlayWithPlayer = null;
                _tryToPlayOtherToMe.Clear();
            }

            // Once both ids are known, the disconnect is delayed by half a second; the guard makes
            // sure it is scheduled only once.
            if (_tryToDisconectFromRoom && _roomNameMy != 0 && _roomNameOther != 0) {
                _tryToDisconectFromRoom = false;
                Reference.gui.Invoke(_Disconnect, 0.5f);
            }

            if (_selectWifiWindow != null) {
                // A new pick is accepted only when no room id exists yet and no request is
                // pending.
                if (_roomNameMy == 0 && _tryToPlayWithPlayer == null && _selectWifiWindow.select != null) {
                    _SelectLocalPlayer(_selectWifiWindow.select.Value);
                }
            }
        }
        else {
            var player = Reference.net.players.FirstOrDefault(p=>!p.isLocal);
            if(player.photonPlayer != null) {
                // Online mode compares the partner's colour, ready flag and weapon with the last
                // values seen, and redraws only when one differs.
                if(player.color != _colorNet2) _RefreshElements();
                if(player.isReady != _isOtherReady) {
                    _isOtherReady = player.isReady;
                    _RefreshElements();
                }
                if(_otherWeaponSelectName != player.weapon) {
                    _otherWeaponSelectName = player.weapon;
                    _RefreshWeapon();
                }
            }
        }

        // Set by _Disconnect. The rejoin waits until the peer reports Disconnected or PeerCreated.
        // Both devices pick the larger id, so they agree on the name: with ids 17 and 42, both
        // connect to room "42".
        if (_tryToFriendRoomConnect) {
            if (PhotonNetwork.networkingPeer.State == ClientState.Disconnected || PhotonNetwork.networkingPeer.State == ClientState.PeerCreated) {
                var roomName = (_roomNameMy>_roomNameOther?_roomNameMy:_roomNameOther).ToString();
                Debug.Log("<color=#0ff0f0>[NETWORK] </color>Coop connect: "+roomName);
                _tryToFriendRoomConnect = false;
                Reference.net.Connect(roomName);
            }
        }

        if (Time.deltaTime == 0 && _skeletonAnimation != null && _player2SkeletonAnimation != null) {
            _skeletonAnimation.Update(Time.unscaledDeltaTime);
            _player2SkeletonAnimation.Update(Time.unscaledDeltaTime);
        }
    }

    /// <summary>
    /// Writes the colour to the network's local player entry when one exists, updates the button
    /// swatch and redraws the masks.
    /// </summary>
    void _SetPlayerColor(Color color) {
        if (Reference.net.local != null) {
            var p = Reference.net.local.Value;
            p.color = color;
        }
        _selectColor = color;
        _selectColorButton.transform.Find("Background/ColorCircle").GetComponent<Image>().color = color;
        _RefreshElements();
    }

    /// <summary>
    /// Arms the rejoin flag before disconnecting, so Update's reconnect check runs once the peer
    /// state allows it.
    /// </summary>
    void _Disconnect(){
        Debug.Log("<color=#0ff0f0>[NETWORK] </color>net.Disconnect()");
        _tryToFriendRoomConnect = true;
        Reference.net.Disconnect();
    }

    /// <summary>
    /// Cancels any pending disconnect, hides the shared container instead of destroying it,
    /// destroys this page's event system, and removes every event and network subscription made in
    /// OnStart and _StartNetwork.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        if(Reference.gui != null && Reference.gui.IsInvoke(_Disconnect)) Reference.gui.CancelInvoke(_Disconnect);
        if (_guiContainer != null) {_guiContainer.SetActive(false);}
        Destroy(_eventSystem);
        if (Reference.mess.IsListen(GameEvent.BIOMASS_PURCHASED, _PurchaseBiomass_Event)) {
            Reference.mess.Remove(GameEvent.BIOMASS_PURCHASED, _PurchaseBiomass_Event);
        }
        if (Reference.net != null) {
            Reference.net.onConnect -= OnConnect;
            Reference.net.onLocalConnet -= OnLocalConnect;
            Reference.net.onLocalDisconnet -= OnLocalDisconnect;
            Reference.net.onDisconnect -= OnDisconnect;
            Reference.net.Remove("_TryToPlayWithPlayer", _TryToPlayWithPlayer);
        }
    }

    /// <summary>
    /// Registers the handler for incoming play requests and the four connection events, then starts
    /// the ready poll.
    /// </summary>
    private void _StartNetwork() {
        Reference.net.Listen("_TryToPlayWithPlayer", _TryToPlayWithPlayer);
        Reference.net.onConnect += OnConnect;
        Reference.net.onLocalConnet += OnLocalConnect;
        Reference.net.onLocalDisconnet += OnLocalDisconnect;
        Reference.net.onDisconnect += OnDisconnect;
        _TryStartGame();
    }

    /// <summary>
    /// Re-checks every 0.1 seconds until the network is ready and has at least two players, all
    /// marked ready. It then begins the game and stops rescheduling.
    /// </summary>
    private void _TryStartGame() {
        if(Reference.net.isReady && Reference.net.players.Count >= 2) {
            if(Reference.net.players.All(p=>p.isReady)) {
                Reference.net.BeginGame();
                return;
            }
        }
        Invoke(_TryStartGame, 0.1f);
    }

    /// <summary>
    /// On the local connection, a ready flag set before connecting is kept (either source counts)
    /// and the chosen colour is pushed to the new entry.
    /// </summary>
    private void OnConnect(PlayerInfo player) {
        if(player.isLocal) {
            player.isReady = _isReady || player.isReady;
            _SetPlayerColor(_selectColor);
        }
        _RefreshElements();
    }

    /// <summary>
    /// Clones the hidden template into the friend list and fills nickname, level and avatar.
    /// Clicking the card passes its player to _OnFriendButtonClick.
    /// </summary>
    private void _CreateFriend(PlayerInfo player) {
        var card = GameObject.Instantiate(_buddyTemplate).transform;
        card.SetParent(_friendContainer);
        card.localScale = Vector3.one;
        card.localPosition = Vector3.zero;
        card.Find("NicknameText").GetComponent<Text>().text = player.nickname;
        card.Find("AvatarBorder/LevelPanel/TextLevelNumber").GetComponent<Text>().text = player.level.ToString();
        card.Find("AvatarBorder/PanelAvatarMask/ImageAvatar").GetComponent<Image>().sprite = player.sprite;
        card.GetComponent<Button>().onClick.AddListener(()=>_OnFriendButtonClick(player));
        card.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds Wi-Fi players to the selection window, skipping this device's own entry; nothing is
    /// added while the window is closed or the local player is unknown.
    /// </summary>
    private void OnLocalConnect(PlayerInfo player) {
        if (_selectWifiWindow != null) {
            if (Reference.net.local != null) {
                if (player.id != Reference.net.local.Value.id) {
                    _selectWifiWindow.CreateItem(player);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors OnLocalConnect, removing the departed player from the selection window.
    /// </summary>
    private void OnLocalDisconnect(PlayerInfo player) {
        if (_selectWifiWindow != null) {
            if (Reference.net.local != null) {
                if (player.id != Reference.net.local.Value.id) {
                    _selectWifiWindow.RemoveItem(player);
                }
            }
        }
    }

    private void _OnFriendButtonClick(PlayerInfo player){
        if (_tryToPlayWithPlayer == null) {
            _FriendClear();
        }
    }

    /// <summary>
    /// Destroys every friend card but keeps the template for later cloning.
    /// </summary>
    private void _FriendClear() {
        foreach (var friendTemplate in _friendContainer.GetChilds().Where(p=>p.gameObject != _buddyTemplate)) {Destroy(friendTemplate.gameObject);}
    }

    private void OnDisconnect(PlayerInfo player) {
    }

    /// <summary>
    /// Records the pick, draws a non-zero random room id, and sends this device's id plus the room
    /// id as 8 bytes to the other players.
    /// </summary>
    private void _SelectLocalPlayer(PlayerInfo player) {
        _tryToPlayWithPlayer = player;
        while (_roomNameMy == 0) { _roomNameMy = Reference.net.GetLongRandom(); }
        Debug.Log("<color=#0ff0f0>[NETWORK] </color>App.net.GetLongRandom: "+_roomNameMy.ToString());
        Reference.net.SendOther("_TryToPlayWithPlayer", true, Reference.net.local.Value.id, BitConverter.GetBytes(_roomNameMy));
    }

    /// <summary>
    /// Receiving side of _SelectLocalPlayer: args[0] is the sender id and args[1] holds the room id
    /// bytes. Requests from ids not in the player list are ignored, and Update consumes the ones
    /// that are kept.
    /// </summary>
    private void _TryToPlayWithPlayer(object[] args) {
        int id = (int)args[0];
        ulong roomMy = BitConverter.ToUInt64((byte[])args[1],0);

        if (Reference.net.players.Any (p => p.id == id)) {
            _tryToPlayOtherToMe.Add(new PlayerInfoDetail{player = Reference.net.players.First(p=>p.id==id), room = roomMy});
        }
    }

    private struct PlayerInfoDetail {
        public PlayerInfo player;
        public ulong room;
    }

    /// <summary>
    /// Starts online co-op matchmaking for two players and hides the search buttons.
    /// </summary>
    void _QuickMatch_Click_Event() {
        Reference.net.Connect(GameType.COOPERATIVE, 2, null);
        _isButtonSearchGamePress = true;
        _RefreshElements ();
    }

    /// <summary>
    /// Starts local co-op discovery and opens the Wi-Fi player list; Update reads the list's
    /// selection.
    /// </summary>
    void _LanMatch_Click_Event() {
        Reference.net.PreLocalConnect(GameType.COOPERATIVE, 32);
        _isButtonSearchGamePress = true;
        _RefreshElements ();
        _selectWifiWindow = SelectPlayerWifiMessageScreen.Create(name);
    }

    private void _SelectColor_Click_Event() {
        GUIManager.PlaySound("GUI_ButtonClick", AudioOption.NONE);
        // Opens the colour picker only if none is open; Update applies its selection.
        if (_selectColorWindow == null) { _selectColorWindow = SelectColorScreen.Create(name, _colorNet2); }
    }

    /// <summary>
    /// Marks ready locally and on the network's local entry when one exists. It hides the upgrade
    /// and replenish buttons, and the refresh switches the clone to the ready animation.
    /// </summary>
    private void _Ready_Click_Event() {
        _isReady = true;
        if (Reference.net.local != null) {
            var p = Reference.net.local.Value;
            p.isReady = true;
        }
        _upgradeButton.gameObject.SetActive(false);
        _replenishButton.gameObject.SetActive(false);
        _RefreshElements();
    }
}
