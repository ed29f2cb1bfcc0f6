/*
 * Runs the in-game HUD page: it builds the pause, shop and item buttons, the biomassa counter, the
 * xp bar and a recovery panel, then keeps them in step with storage and level state. OnStart calls
 * Init and then subscribes five game messages, and OnDestroy removes the same five. Collected
 * biomassa is drawn as icons flying to the counter, and their total is held back from the
 * counter's target until each one lands. Update eases the counter, dims buttons the player cannot
 * afford, shows or hides the recovery panel and advances the flight and pulse animations.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.events;
using pumpkin.display;

public class GameScreen : PageGUI {
	/// <summary>
	/// Used both as the gap between item buttons and as the x offset of the flight target from the
	/// counter.
	/// </summary>
	private const float BONUS_SPACE = 50;
	/// <summary>
	/// A flying icon's t grows by deltaTime * 4, so each flight lasts about a quarter of a second.
	/// </summary>
	private const float SPEED_ANIM = 4;
	/// <summary>
	/// Lerp factor per Update: the shown counter closes 30% of the gap to its target each time.
	/// </summary>
	private const float SPEED_COUNTER_ANIM = 0.3f;
	private const float ALPHA_OFF_BUTTON = 0.6f;
	/// <summary>
	/// Pushes the xp bar further left, and _Levelup_Event subtracts it again to place the level-up
	/// window.
	/// </summary>
	private const float XPCOUNTER_SNAP_OFFSET = 100;

	private bool _active;
	private ButtonGUI _shopButton;
	private ButtonGUI _pauseButton;

	private LabelGUI _biomassaCounter;
	private MovieClip _biomassaCounterIcon;
	private MovieClip _magnetIcon;

	private VerticalBarGUI _xpCounter;
	private MovieClip _xpCounterContainer;

	private MovieClip _levelupWindow;

	private MovieClip _recoveryPersona;
	/// <summary>
	/// Guards show and hide so the slow time, the looping sound and the panel animation switch only
	/// once per change.
	/// </summary>
	private bool _recoveryPersonaIsShow;

    private Track _dieAllPeronesTrack;

	/// <summary>
	/// Margin from the right and top edges, shared by every snapped HUD element.
	/// </summary>
	private Vector2 BORDER = new Vector2 (25, 25);
	/// <summary>
	/// The value the counter shows, kept as a float so it can ease toward the stored stock.
	/// </summary>
	private float _biomassa;
	/// <summary>
	/// Last stock seen by Update; starting at -1 makes the first Update set button alphas for any
	/// non-negative stock.
	/// </summary>
	private int _biomassaTemp = -1;

	private List<MultiButtonLabelGUI> _bonusButton = new List<MultiButtonLabelGUI> ();

	private List<AnimDetail> _anims = new List<AnimDetail> ();
	/// <summary>
	/// Counter pulse: t = 1 means idle, a landing icon resets t to 0, and speed 2 makes one pulse
	/// last 0.5 s.
	/// </summary>
	private AnimDetail _biomassaCounterAnim = new AnimDetail {t = 1, speed = 2, start = new Vector2 (1, 1), end = new Vector2 (1.1f, 1.1f)};

	private bool _isTutorialShowHand = false;
	/// <summary>
	/// Total biomassa still in flight, subtracted from the counter's target so it is not counted
	/// before the icons land.
	/// </summary>
	private int _biomassaFlyToCounter;

	/// <summary>
	/// Init runs before the listeners are added, so the counter and bar exist before any message
	/// handler can touch them.
	/// </summary>
	protected void OnStart () {
		Reference.gui.state = "GameScreen";
		SetPagePosition (Vector2.zero);
		SetPageSnap (Side.NONE);

		Init ();

		Reference.mess.Listen (GameEvent.GET_BIOMASSA, _GetBiomassa_Event);
		Reference.mess.Listen (GameEvent.EXPA, _Expa_Event);
		Reference.mess.Listen (GameEvent.LEVELUP, _Levelup_Event);
		Reference.mess.Listen (GameEvent.REFRESH_ITEM_LIST, _RefreshItemList_Event);
		Reference.mess.Listen (GameEvent.EXPA_ANIMATION, _ExpaAnimation_Event);

		Reference.gui.GapInvoke (GapInit);
	}

	private void GapInit () {
		LoadingScreen.Hide ();
		GUIManager.PlaySoundNotChannel ("GUI_"+ name +"_Show", AudioOption.NONE);
	}

	/// <summary>
	/// Removes exactly the listeners added in OnStart; a new Listen there needs a matching Remove
	/// here.
	/// </summary>
	protected override void OnDestroy () {
		base.OnDestroy ();

		Reference.mess.Remove (GameEvent.GET_BIOMASSA, _GetBiomassa_Event);
		Reference.mess.Remove (GameEvent.EXPA, _Expa_Event);
		Reference.mess.Remove (GameEvent.LEVELUP, _Levelup_Event);
		Reference.mess.Remove (GameEvent.REFRESH_ITEM_LIST, _RefreshItemList_Event);
		Reference.mess.Remove (GameEvent.EXPA_ANIMATION, _ExpaAnimation_Event);
	}

	private void Init () {
		//-- Pause Buttonn ----------------------------
		_pauseButton = Add<ButtonGUI> (CreateMC ("PauseButton"));
		SetSnap (_pauseButton.mc, Side.RIGHT, BORDER.x);
		SetSnap (_pauseButton.mc, Side.UP, BORDER.y);
		_pauseButton.click += _Pause_Click_Event;

		//-- Biomassa buttons -------------------------
		int id = 0;
		// A button is made only for items that are active, enabled in game and manually activated,
		// and that suit the mode: network items in a network game, single items otherwise.
		for (int i=0; i<Reference.storage.gameItems.Length; i++) {
			StorageProperty.ItemDetail itemDetail = Reference.storage.gameItems [i];
			if (itemDetail.isActive && itemDetail.isGameEnable && itemDetail.isManualActivate && ((Reference.network.isSelectNetwork && itemDetail.isNetworkItem) || (!Reference.network.isSelectNetwork && itemDetail.isSingleItem)))  {
				MultiButtonLabelGUI multiButton = _CreateMultiButtonLabel (itemDetail);
				_bonusButton.Add (multiButton);
				// id counts only accepted items, so skipped items leave no gap: with width 100 the
				// third button (id 2) snaps at 25 + 150 * 2 = 325 from the left.
				SetSnap (multiButton.mc, Side.LEFT, BORDER.x + (multiButton.mc.width + BONUS_SPACE) * id);
				SetSnap (multiButton.mc, Side.UP, BORDER.y);
				multiButton.click += _Item_Click_Event;
				id++;
			}
		}

		//-- Shop Button ------------------------------
		_shopButton = Add<ButtonGUI> (CreateMC ("ShopButton"));
		_shopButton.click += _Shop_Click_Event;
		// The right-hand row is built outward from the pause button, each offset adding the widths
		// of the elements already placed to its right.
		SetSnap (_shopButton.mc, Side.RIGHT, BORDER.x + _pauseButton.mc.width + _shopButton.mc.width/2);
		SetSnap (_shopButton.mc, Side.UP, BORDER.y);

		//-- Biomassa -------------------------------
		_biomassaCounter = Add<LabelGUI> (CreateMC ("BiomassaCounter"));
		FontManager.Set (_biomassaCounter.labelField, "f48e2");
		_biomassaCounter.label = "00000";
		SetSnap (_biomassaCounter.mc, Side.RIGHT, BORDER.x + _pauseButton.mc.width + _shopButton.mc.width + _biomassaCounter.mc.width/2);
		SetSnap (_biomassaCounter.mc, Side.UP, BORDER.y);

		//-- Expa -------------------------------
		_xpCounter = Add<VerticalBarGUI> ((CreateMC ("XpCounter").getChildByName ("xp") as MovieClip));
		_xpCounterContainer = _xpCounter.mc.parent as MovieClip;
		_xpCounterContainer.stop ();
		SetSnap (_xpCounterContainer, Side.RIGHT, BORDER.x + _pauseButton.mc.width + _shopButton.mc.width + _biomassaCounter.mc.width + _xpCounterContainer.width/2 + XPCOUNTER_SNAP_OFFSET);
		SetSnap (_xpCounterContainer, Side.UP, BORDER.y);
		// Set here and refreshed on every EXPA message.
		_xpCounter.factor = Reference.storage.nextLevelLeft01;

		// Starts the shown value at the stored stock so the first Update does not count up from
		// zero.
		_biomassa = Reference.storage.biomassa;
		_biomassaCounter.label = _biomassa.ToString ();
		_biomassaCounterIcon = _biomassaCounter.mc.getChildByName<MovieClip> ("icon");
		_biomassaCounterIcon.stop ();

		// Shown only while auto-collect is on; _RefreshItemList_Event sets it.
		_magnetIcon = _biomassaCounter.mc.getChildByName<MovieClip> ("magnetIcon");

		// Centred horizontally and hidden until no personas remain after the level starts.
		_recoveryPersona = CreateMC ("RecoveryPersona");
		SetSnap (_recoveryPersona, Side.HORIZONTAL_CENTER, 0);
		_recoveryPersona.stopAll ();
		_recoveryPersona.visible = false;

		var cost = this.GET<TextField> (_recoveryPersona, "container/cost");
		FontManager.Set (cost, "f60e1");

		var recovery = Add<ButtonGUI> (GET (_recoveryPersona, "container/icon/button"));
		recovery.click += _Recovery_Click_Event;

		// Called with no message, so only the magnet icon's visibility is set.
		_RefreshItemList_Event ();

		// Run once here so labels and alphas are correct before the first frame.
		Update ();
	}

	/// <summary>
	/// Builds one item button from an ItemButton clip with a BonusButton clip placed at its "point"
	/// child. The inner clip is named "multiButton" so the paths below resolve, and the button's
	/// name is the item name, which the click handler, Update and RefreshItemState use as the
	/// lookup key.
	/// </summary>
	private MultiButtonLabelGUI _CreateMultiButtonLabel (StorageProperty.ItemDetail detail) {
		MovieClip mc = CreateMC ("UnionScreen.swf", "ItemButton");

		MovieClip mb = CreateMC ("UnionScreen.swf", "BonusButton", false);
		mb.name = "multiButton";
		mb.SetPosition (mc.getChildByName("point").GetPosition ());
		mc.addChild (mb);

		MovieClip icon = mc.getChildByName<MovieClip> ("icon");
		icon.stop ();

		MultiButtonLabelGUI multiButton = Add<MultiButtonLabelGUI> (mc);
		multiButton.name = detail.name;
		multiButton.numButton = detail.icoID;
		FontManager.Set (multiButton.labelField, "f36e1");
		multiButton.label = detail.fullCost.ToString ();

		// The timer stays hidden until RefreshItemState sees a cost factor above 1; both parts are
		// null-checked because the clip may lack them.
		var timer = GET (multiButton.mc, "multiButton/button/timer/timer");
		if (timer != null) timer.visible = false;

		var counter = this.GET<TextField> (multiButton.mc, "multiButton/button/counter/text");
		if (counter != null) {
			FontManager.Set (counter, "f48e0");
			counter.text = detail.amount.ToString ();
		}

		return multiButton;
	}

	/// <summary>
	/// Same toggle as the button: it pauses while playing and resumes otherwise.
	/// </summary>
	public void Pause () {
		_Pause_Click_Event ();
	}

	/// <summary>
	/// The partner paused or resumed the network game: the controls lock while it is paused.
	/// </summary>
	public void OnNetPause (bool isOn) {
		_SetLock (isOn);
	}

	/// <summary>
	/// The other player could not pay for a clone: this player pays its price and the other side
	/// revives for free.
	/// </summary>
	public void OnRecoveryOtherPlayer2ButtonClick () {
		int cost = Reference.storage.GetGameItemDetail ("addClone").fullCost;
		// If the stock is below the clone cost, nothing is paid and nothing is sent.
		if (Reference.storage.biomassa >= cost) {
			Reference.storage.biomassa -= cost;
			Reference.net.RecoveryPlayer2 ();
		}
	}

	private void _Shop_Label_Click_Event (CEvent e) {
		_Shop_Click_Event ();
	}

	/// <summary>
	/// Pauses and covers the HUD first, then opens the shop on a later GapInvoke; the callback
	/// passed to ShopScreen resumes the level.
	/// </summary>
	private void _Shop_Click_Event (ButtonGUI btn = null, MouseEvent e = null) {
		Reference.level.Pause ();
		Reference.gui.DeactivatePage (name);
		LoadingScreen.Show ();
		Reference.gui.GapInvoke (() => {
			ShopScreen.Create (name, () => {
				Reference.level.Play ();
			});
		});
	}
	
	/// <summary>
	/// Pausing also opens PauseScreen; resuming only restarts the level and does not close any
	/// page.
	/// </summary>
	private void _Pause_Click_Event (ButtonGUI btn = null, MouseEvent e = null) {
		if (Reference.level.isPlay) {
			Reference.level.Pause ();
			Reference.gui.ActivatePage ("PauseScreen");
			Reference.gui.state = "PauseScreen";
		} else {
			Reference.level.Play ();
		}
	}

	/// <summary>
	/// The lock follows page activation: item buttons are disabled and the pause button hidden
	/// while the page is inactive.
	/// </summary>
	public override void OnDectivePage () {
		_SetLock (true);
	}

	public override void OnActivePage () {
		_SetLock (false);
	}

	/// <summary>
	/// Item buttons are disabled but stay visible, the pause button is hidden, and the shop button
	/// is left as it is.
	/// </summary>
	private void _SetLock (bool isLock) {
		foreach (MultiButtonLabelGUI button in _bonusButton) {
			button.active = !isLock;
		}

		if (_pauseButton != null) {
			_pauseButton.mc.visible = !isLock;
		}
	}

	/// <summary>
	/// e is null when called from Init; a message carrying an item detail also refreshes that
	/// item's button.
	/// </summary>
	private void _RefreshItemList_Event (MessageEvent e = null) {
		if (_magnetIcon != null) {
			_magnetIcon.visible = Reference.level.isAutoCollectBiomassa;
		}

		if (e != null) {
			StorageProperty.ItemDetail detail = e.GetData<StorageProperty.ItemDetail> ();
			if (detail != null) RefreshItemState (detail);
		}
	}

	private void _Item_Click_Event (MultiButtonLabelGUI btn, MouseEvent e) {
		Reference.level.TryUseManualItem (btn.name);
	}

	/// <summary>
	/// _levelupWindow is assigned only here and never cleared, so only the first LEVELUP builds the
	/// window and later ones do nothing.
	/// </summary>
	private void _Levelup_Event (MessageEvent e = null) {
		if (_levelupWindow == null) {
			_levelupWindow = CreateMC ("LevelupWindow");
			_levelupWindow.name = "levelupWindow";
			// Subtracts the xp offset again, so the window sits beside the bar's container.
			_levelupWindow.x = _xpCounterContainer.x - _xpCounterContainer.width/2 - XPCOUNTER_SNAP_OFFSET;
			_levelupWindow.y = _xpCounterContainer.y + 40;
			FontManager.Set (this.GET<TextField> (_levelupWindow, "levelupWindow/levelupLabel"), "levelupWindow", "f64e1");

			PlayFromTo (_levelupWindow, "_START", "_END", _CompleteShowLevelUp);
		
			this.Add<ButtonGUI> ("levelupWindow/levelupButton", _LevelupButton_Add_Event);
		}
	}

	/// <summary>
	/// Wires the level-up button once Add reports it created and sets its label font.
	/// </summary>
	private void _LevelupButton_Add_Event (ElementGUI e) {
		ButtonGUI btn = e as ButtonGUI;
		btn.click += _LevelupButton_Click_Event;
		FontManager.Set (this.GET<TextField> (btn.mc, "label/label/levelupLabel"), "levelupButton", "f42e0");
	}

	/// <summary>
	/// Follows the same pause, deactivate and load pattern as the shop, and tells UpgradeScreen
	/// which screen to return to.
	/// </summary>
	private void _LevelupButton_Click_Event (ButtonGUI b, MouseEvent e) {
		Reference.level.Pause ();
		Reference.gui.DeactivatePage ("GameScreen");
		UpgradeScreen.prevScreenName = name;
		LoadingScreen.Show ();
		Reference.gui.GapInvoke (() => {
			Reference.gui.ActivatePage ("UpgradeScreen");
			Reference.gui.state = "UpgradeScreen";
		});
	}

	private void _Recovery_Click_Event (ButtonGUI b, MouseEvent e) {
		// A clone can be bought from the panel only while no persona is alive.
		if (Persona.instCounter.Count == 0) {
			Reference.level.TryUseManualItem ("addClone");
		}
	}

	private void _Expa_Event (MessageEvent e) {
		_xpCounter.factor = Reference.storage.nextLevelLeft01;
	}

	/// <summary>
	/// Converts the world pick-up position to screen and then to uniswf coordinates. The target is
	/// just right of the counter at its mid-height, and the clip is turned to face its direction of
	/// travel.
	/// </summary>
	private void _GetBiomassa_Event (MessageEvent e) {
		Vector2 start = _ToUniSwfCoord((Vector2)Reference.camera.WorldToScreenPoint ((Vector3)e["pos"]));
		Vector2 end = new Vector2 (_biomassaCounter.mc.x + BONUS_SPACE, _biomassaCounter.mc.y + _biomassaCounter.mc.height/2);
		int countBiomassa = (int)e["count"];

		MovieClip mc = CreateMC ("BiomassToCounter");
		mc.SetPosition (start);
		mc.rotation = (end - start).Angle2D ();

		_anims.Add (new AnimDetail { 
			countBiomassa = countBiomassa,
			start = start,
			end = end,
			mc = mc,
			speed = SPEED_ANIM,
		});

		_biomassaFlyToCounter += countBiomassa;
	}

	private void _UpdateAnim () {
		// When t passes 1 the icon is removed, its count leaves the in-flight total (raising the
		// counter's target) and the pulse restarts. i-- after RemoveAt keeps the next icon from
		// being skipped.
		for (int i=0; i<_anims.Count; i++) {
			// AnimDetail is a class, so the t written through anim persists in the list.
			AnimDetail anim = _anims [i];
			anim.t += Time.deltaTime * anim.speed;

			if (anim.t > 1) {
				_biomassaFlyToCounter -= anim.countBiomassa;
				anim.mc.parent.removeChild (anim.mc);
				_anims.RemoveAt (i--);
				_biomassaCounterAnim.t = 0;	
			} else {
				anim.mc.SetPosition (Vector2.Lerp (anim.start, anim.end, anim.t));
			}
		}

		if (_biomassaCounterAnim.t < 1) {
			_biomassaCounterAnim.t += _biomassaCounterAnim.speed * Time.deltaTime;
			// The triangle curve scales the label 1 → 1.1 → 1: t = 0.25 gives 1.05, t = 0.5 gives
			// 1.1, and t = 0.75 gives 1.05 again.
			_biomassaCounter.labelScale = Vector2.Lerp (_biomassaCounterAnim.start, _biomassaCounterAnim.end, _PingPong(_biomassaCounterAnim.t));
			if (!_biomassaCounterIcon.isPlaying) {
				PlayFromTo (_biomassaCounterIcon, "_START", "_END");
			}
		}

		// Escape can only pause, never resume, because it requires the level to be playing.
		if (Input.GetKeyDown (KeyCode.Escape) && Reference.level.isPlay) {
			_Pause_Click_Event ();
		}
	}

	private void Update () {
		// Example: shown 100 with target 200 goes 130, 151, 166 on successive Updates; the target
		// leaves out biomassa still in flight.
		_biomassa = Mathf.Lerp (_biomassa, Reference.storage.biomassa - _biomassaFlyToCounter, SPEED_COUNTER_ANIM);
		_biomassaCounter.label = Mathf.RoundToInt (_biomassa).ToString ();

		// Alphas are recomputed only when the stock changes; the full cost is compared with the
		// current stock.
		if (_biomassaTemp != Reference.storage.biomassa) {
			_biomassaTemp = Reference.storage.biomassa;

			foreach (MultiButtonLabelGUI button in _bonusButton) {
				StorageProperty.ItemDetail itemDetail = Reference.storage.GetGameItemDetail (button.name);
				bool isBuy = itemDetail.fullCost <= Reference.storage.biomassa;
				button.mc.alpha = isBuy ? 1f : ALPHA_OFF_BUTTON;
			}
		}

		// The monsters' markers follow the stock of the items shown here and the clones' places.
		foreach (MultiButtonLabelGUI button in _bonusButton) {
			StorageProperty.ItemDetail itemDetail = Reference.storage.GetGameItemDetail (button.name);
			// Every marker is refreshed once per item button, so each Update makes markers ×
			// buttons calls.
			AttackMarker.instCounter.ForEach (marker => marker.Refresh (itemDetail));
		}

		if (Reference.level.isLevelStart) {
			// While no persona is left, each Update queues a check one second later that shows the
			// panel only if still none is left; repeats do nothing because of
			// _recoveryPersonaIsShow.
			if (Persona.instCounter.Count == 0) {
				Invoke (() => {
					if (Persona.instCounter.Count == 0) {
						_ShowRecoveryPersona ();
					}
				}, 1f);
			} else {
				_HideRecoveryPersona ();
			}
		}

		_UpdateAnim ();
	}

	/// <summary>
	/// Losing focus pauses through the same toggle, but only while playing, so it never resumes the
	/// level.
	/// </summary>
	private void OnApplicationPause (bool isPause) {
		if (isPause && Reference.level.isPlay) {
			Pause ();
		}
	}

	/// <summary>
	/// Updates the button named after the item and ignores items without one. The timer frame is
	/// round((1 - complete) * (frames - 1) + 1): with 30 frames, complete 1 gives frame 1, 0 gives
	/// 30 and 0.5 gives 16.
	/// </summary>
	public void RefreshItemState (StorageProperty.ItemDetail itemDetail, float complete = 1f) {
		MultiButtonLabelGUI multiButton = _bonusButton.FirstOrDefault (x=>x.name == itemDetail.name);
		if (multiButton != null) {
			multiButton.label = itemDetail.fullCost.ToString ();

			var timer = multiButton.button.FIND<MovieClip> ("timer/timer");
			if (timer != null) {
				if (itemDetail.costFactor > 1) {
					if (!timer.visible) timer.visible = true;
					timer.gotoAndStop (Mathf.RoundToInt ((1f - complete) * (timer.getTotalFrames () - 1f) + 1f));
				} else {
					timer.visible = false;
				}
			}

			var counter = multiButton.button.FIND<TextField> ("counter/text");
			if (counter != null) {
				counter.text = itemDetail.amount.ToString ();
			}
		}
	}

	/// <summary>
	/// Triangle wave: 0 at t = 0, 1 at t = 0.5 and 0 again at t = 1, clamped to 0..1.
	/// </summary>
	private float _PingPong (float t) {
		return Mathf.Clamp01 ((t<.5f ? t : 1-t)*2);
	}

	private Vector2 _ToUniSwfCoord (Vector2 pos) {
		// Unity screen y counts up from the bottom, so it is flipped before dividing by the GUI
		// scale.
		pos.y = Screen.height - pos.y;

		return pos / Reference.gui.scale;
	}

	private void _ExpaAnimation_Event (MessageEvent e) {
		// A running xp animation is not restarted by further messages.
		if (!_xpCounterContainer.isPlaying) {
			PlayFromTo (_xpCounterContainer, "_START", "_END");
		}
	}

	/// <summary>
	/// Stops any looping track before starting a new one, so only one loop plays. First throws if
	/// storage has no "addClone" item.
	/// </summary>
	private void _ShowRecoveryPersona () {
		if (!_recoveryPersonaIsShow) {
            if (_dieAllPeronesTrack != null) _dieAllPeronesTrack.Stop ();
            Reference.level.SlowTime ();
            _dieAllPeronesTrack = GUIManager.PlaySoundNotChannel ("DieAllPerones", AudioOption.LOOP);
			_recoveryPersonaIsShow = true;
			_recoveryPersona.visible = true;

			GET (_recoveryPersona, "container/icon").play ();

			this.GET<TextField> (_recoveryPersona, "container/cost").text = Reference.storage.gameItems.First (p=> p.name == "addClone").fullCost.ToString ();

			BreakPlay (_recoveryPersona);
			PlayFromTo (_recoveryPersona, "start", "active");
		}
	}

	private void _HideRecoveryPersona () {
		if (_recoveryPersonaIsShow) {
            if (_dieAllPeronesTrack != null) _dieAllPeronesTrack.Stop ();
            Reference.level.UnSlowTime ();
			_recoveryPersonaIsShow = false;
			// The panel stays visible while it plays from active to _END and is hidden only when
			// that finishes.
			_recoveryPersona.visible = true;

			GET (_recoveryPersona, "container/icon").play ();

			BreakPlay (_recoveryPersona);
			PlayFromTo (_recoveryPersona, "active", "_END", p=> {
				_recoveryPersona.visible = false;
			});
		}
	}

	/// <summary>
	/// One-shot flag, consumed the next time the level-up window finishes its show animation.
	/// </summary>
	public void ShowHandToButtonLevelUp () {
		_isTutorialShowHand = true;
	}

	/// <summary>
	/// Places the tutorial hand offset from the window's position by half its width and its full
	/// height, and clears the flag so it appears once.
	/// </summary>
	private void _CompleteShowLevelUp (MovieClip mc) {
		if (_isTutorialShowHand && _levelupWindow != null) {
			_isTutorialShowHand = false;
			var hand = CreateMC ("UnionScreen.swf", "TutorialHand");
			hand.x = _levelupWindow.x + _levelupWindow.width/2;
			hand.y = _levelupWindow.y + _levelupWindow.height;
			hand.play ();
		}
	}

	/// <summary>
	/// Shared by flying icons and the counter pulse; only the fields each use are set.
	/// </summary>
	private class AnimDetail {
		public int countBiomassa;
		public float speed;
		public float t;
		public Vector2 start;
		public Vector2 end;
		public MovieClip mc;
	}
}
