/*
 * Runs the multiplayer lobby: when network selection is available it opens the network's default
 * connect screen, adds a player card for each session that connects and removes it on disconnect.
 * Each CardPlayer owns one card clip and its ready button. Pressing the button marks that card
 * ready and sends a NetReady message, and incoming NetReady messages update the card with the
 * sender's id through _OnReadyReceived. OnUpdate loads the game once the ready count matches the
 * connection count. OnDestroy unsubscribes the session and message handlers before unloading the
 * clip library.
 */
using pumpkin.swf;
using pumpkin.display;
using pumpkin.text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MultiplayerWaitScreen : PageGUI {
    /// <summary>
    /// One player's card, built from the library symbol named by type; it keeps the player id and
    /// ready flag and registers its ready button with the owning page so Dispose can remove it
    /// again.
    /// </summary>
    public class CardPlayer {
        bool _isReady;
        string _playerId;
        string _type;
        PageGUI _root;
        MovieClip _self;
        MovieClip _readyPanel;
        ButtonGUI _readyButton;

        /// <summary>
        /// place is the slot index passed to InPlace; the name and level fields are filled only
        /// while the network is ready, otherwise the card keeps the clip's own text.
        /// </summary>
        public CardPlayer (string playerId, string type, PageGUI root, int place) {
            _playerId = playerId;
            _type = type;
            _root = root;
            _self = root.CreateMC ("MultiplayerWaitScreen.swf", type, true);
            _self.stopAll ();
            _readyPanel = _self.getChildByName ("readyPanel") as MovieClip;
            var readyButtonMC = _readyPanel.getChildByName ("readyButton") as MovieClip;
            // Only symbols that contain a readyButton get a clickable button; _readyButton stays
            // null otherwise, and Dispose checks for that.
            if (readyButtonMC != null) {
                _readyButton = root.Add<ButtonGUI> (readyButtonMC);
                FontManager.Set (_readyButton.mc.getChildByName ("label").getChildByName ("label") as TextField, "readyLabel", "f48e1");
                _readyButton.click += _OnClickReady;
            }
            if (Reference.network.isReadyNetwork) {
                ConnectDetail detail = Reference.network.GetConnect (playerId);
                var nameField = _self.getChildByName ("nameLabel") as TextField;
                FontManager.Set (nameField, "f60e1");
                nameField.text = detail.GetParticipant ().DisplayName;
                var levelField = _self.getChildByName ("head").getChildByName ("textLabel") as TextField;
                FontManager.Set (levelField, "descriptionPlayer0", detail.level, "f42e1");
            }
            InPlace (place);
        }

        /// <summary>
        /// Marks this card ready and sends NetReady(true); a screen receiving it applies the value
        /// in _OnReadyReceived to the card whose id matches the sender.
        /// </summary>
        void _OnClickReady (ButtonGUI button, pumpkin.events.MouseEvent e) {
            isReady = true;
            Reference.network.Send (new NetReady (true));
        }

        /// <summary>
        /// Slots 0 to 3 map to fixed screen positions in a two-by-two layout; any other index
        /// leaves the card's position unchanged.
        /// </summary>
        public void InPlace (int place) {
            switch (place) {
            case 0:
                _self.x = 573;
                _self.y = 438;
                break;
            case 1:
                _self.x = 1447;
                _self.y = 457;
                break;
            case 2:
                _self.x = 496;
                _self.y = 912;
                break;
            case 3:
                _self.x = 1447;
                _self.y = 912;
                break;
            }

        }

        /// <summary>
        /// Detaches the card clip from its parent and unregisters the button from the page, so the
        /// card must not be used afterwards.
        /// </summary>
        public void Dispose () {
            _self.parent.removeChild (_self);
            if (_readyButton != null)
                _root.Remove (_readyButton);
        }

        public bool isReady {
            get {
                return _isReady;
            }
            set {
                // Only a real change switches the panel frame, so a repeated NetReady with the
                // same value does nothing.
                if (_isReady != value) {
                    _isReady = value;
                    _readyPanel.setFrameLabel (value ? "ready" : "wait") ;
                    if (value) {
                        var readyLabelField = _readyPanel.getChildByName ("readyLabel") as TextField;
                        if (readyLabelField != null) {
                            FontManager.Set (readyLabelField, "readyLabel2", "f48e1");
                        }
                    }
                }
            }
        }
        public string  playerId {
            get {
                return _playerId;
            }
        }

        /// <summary>
        /// Looked up on every access rather than cached.
        /// </summary>
        public MovieClip mcHead {
            get {
                return _self.getChildByName ("head") as MovieClip;
            }
        }

    }

    private MovieClip _multiplayerWaitScreen;
    private ButtonGUI _backButton;
    private ButtonGUI _socialButton;
    private ButtonGUI _upgradeLabButton;
    private ButtonGUI _plusButton;

    /// <summary>
    /// Cards in join order; the count at join time becomes the new card's slot.
    /// </summary>
    List<CardPlayer> _cardPlayers = new List<CardPlayer> ();
    /// <summary>
    /// Set once the game load is requested so later frames do not call LoadGame again.
    /// </summary>
    bool _isCallStartGame;

    protected void OnStart () {
        Reference.gui.state = "MultiplayerWaitScreen";
        SetPagePosition (Vector2.zero);
        SetPageSnap (PageGUI.Side.NONE);

        _multiplayerWaitScreen = CreateMC ("MultiplayerWaitScreen.swf", "MultiplayerWaitScreen", true);
        _multiplayerWaitScreen.stopAll ();

        // The NetReady listener is registered before Init opens the connect screen, so ready
        // messages from the first sessions reach _OnReadyReceived.
        Reference.network.ListenReceived<NetReady> (_OnReadyReceived);
        Init ();
    }

    void Init () {
        GUIManager.PlaySoundNotChannel ("GUI_" + name + "_Show", AudioOption.NONE);

        // Stretches the background past the screen by 64 units on each side, worked through in
        // _ScaleXY.
        _ScaleXY (GET ("*/background/background"), Reference.gui.uniswfScreen, Vector2.one * -64);
        
        PlayFromTo (_multiplayerWaitScreen, "fadeIn", "main", null);

        _backButton = this.Add<ButtonGUI> (GET ("*/head/backButton"));
        _backButton.click += _BackButton_Click_Event;

        _plusButton = this.Add<ButtonGUI> (GET ("*/head/stateLabel/plusButton"));
        _plusButton.click += _PlusButton_Click_Event;

        _socialButton = this.Add<ButtonGUI> (GET ("*/head/socialButton"));
        _socialButton.click += _SocialButton_Click_Event;

        _upgradeLabButton = this.Add<ButtonGUI> (GET ("*/head/upgradeLabButton"));
        _upgradeLabButton.click += _UpgradeButton_Click_Event;

        FontManager.Set (this.GET<TextField> ("*/head/multiplayerLabel"), "multiplayerLabel", "f72e0");
        FontManager.Set (this.GET<TextField> ("*/head/upgradeLabButton/upgradeLabel/upgradeLabel"), "upgradeLabLabel", "f42e0");
        FontManager.Set (this.GET<TextField> ("*/head/stateLabel/biomassaLabel"), "f64e0");

        _RefreshStateElement ();

        _NetworkStart ();
    }

    /// <summary>
    /// Needs at least two connections and as many ready cards as connections; with 3 connections, 2
    /// ready cards keep waiting and 3 start the game. Storage is saved before the game loads.
    /// </summary>
    void OnUpdate () {
        if (Reference.network.isReadyNetwork && !_isCallStartGame) {
            int count = Reference.network.connects.Length;
            if (count >= 2) {
                int countReady = _cardPlayers.Sum (p => p.isReady ? 1 : 0);
                if (countReady == count) {
                    Reference.storage.Save ();
                    Reference.app.LoadGame ();
                    _isCallStartGame = true;
                }
            }
        }
    }

    void _NetworkStart () {
        if (Reference.network.isSelectNetwork) {
            Reference.network.onSessionConnect += OnNetSession;
            Reference.network.onSessionDisconnect += OnNetDissession;

            Reference.network.ShowConnectDefaultScreen ();
        }
    }

    /// <summary>
    /// The local player's card uses the MasterPlayer symbol and every other player GuestPlayer; the
    /// slot is the current card count, so the third session lands in slot 2.
    /// </summary>
    void OnNetSession (string id) {
        _cardPlayers.Add (
            new CardPlayer (
                id,
                Reference.network.GetSelfId () == id ? "MasterPlayer" : "GuestPlayer",
                this,
                _cardPlayers.Count
            )
        );
        _CardPlayersRefresh ();
    }

    void OnNetDissession (string id) {
        // Cards are disposed before removal so their clips and buttons leave the page, then every
        // card with that id is dropped from the list.
        _cardPlayers.ForEach (
            p => {
                if (p.playerId == id) {
                    p.Dispose ();
                }
            }
        );
        _cardPlayers.RemoveAll (
            p => p.playerId == id
        );
        _CardPlayersRefresh ();
    }

    void _CardPlayersRefresh () {
        var network = Reference.network;
        // Head frames follow cpuTime order, with a missing connection counted as 0, so the card
        // with the lowest cpuTime shows frame 1. Positions are reassigned by list index, so after
        // a leave the remaining cards move up into slots 0, 1 and so on.
        var list = _cardPlayers.OrderBy (p => {
            var c = network.GetConnect (p.playerId);
            return c == null ? 0L : c.cpuTime;
        }).ToArray ();
        for (int ix = 0; ix < list.Length; ix++) {
            list [ix].mcHead.setFrame (ix + 1);
            _cardPlayers [ix].InPlace (ix);
        }
    }

    /// <summary>
    /// A negative padding enlarges the clip: with padding -64, a screen 1920 wide and a clip 1920
    /// wide, x moves by -64 and scaleX becomes (1920 + 128) / 1920, about 1.067.
    /// </summary>
    void _ScaleXY (MovieClip mc, Vector2 size, Vector2 padding) {
        mc.x += padding.x;
        mc.y += padding.y;
        mc.scaleX = (size.x - padding.x * 2f) / mc.width;
        mc.scaleY = (size.y - padding.y * 2f) / mc.height;
    }

    void _UpgradeButton_Click_Event (ButtonGUI btn, pumpkin.events.MouseEvent e) {
    }

    void _PlusButton_Click_Event (ButtonGUI btn, pumpkin.events.MouseEvent e) {
    }

    void _SocialButton_Click_Event (ButtonGUI btn, pumpkin.events.MouseEvent e) {
    }

    /// <summary>
    /// Leaves the lobby for the start menu.
    /// </summary>
    void _BackButton_Click_Event (ButtonGUI btn, pumpkin.events.MouseEvent e) {
        Reference.app.LoadStartMenu ();
    }

    void _RefreshStateElement () {
        var field = this.GET<TextField> ("*/head/stateLabel/biomassaLabel");
        field.text = Reference.storage.biomassa.ToString ();
        // Right-aligns the number against x = 195 by placing the icon to its left; a field 60 wide
        // puts the icon at x = 135.
        GET ("*/head/stateLabel/iconBiomassa").x = 195 - field.width;
    }

    void _OnReadyReceived (string senderId, NetReady data) {
        // Messages from a sender without a card are ignored.
        var player = _cardPlayers.FirstOrDefault (p => p.playerId == senderId);
        if (player != null) {
            player.isReady = data.isReady;
        }
    }

    protected override void OnDestroy () {
        base.OnDestroy ();

        // Handlers are removed only while the network reference still exists.
        if (Reference.network != null) {
            Reference.network.onSessionConnect -= OnNetSession;
            Reference.network.onSessionDisconnect -= OnNetDissession;
            Reference.network.RemoveReceived<NetReady> (_OnReadyReceived);
        }
        UnloadMC ("MultiplayerWaitScreen.swf");
    }
}
