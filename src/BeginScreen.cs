/*
 * Builds the screen shown before a run and keeps it live each frame. OnStart loads BeginScreen.swf
 * and calls Init, which stretches the side columns to the screen height and wires buttons, bars
 * and settings checks. Init also stacks one block per active, shop-enabled game item into a
 * scrollable container. Picking a block puts it into one of three slots and deducts its cost from
 * a page-local balance (_biomassa); the storage balance is written only when the run button
 * succeeds. OnUpdate tracks the cursor, drives drag and fling scrolling through _helperTarget with
 * SmoothDamp, and folds outside changes to the stored balance into the local one.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.utils;
using pumpkin.text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BeginScreen : PageGUI
{
	private const float HEAD1_HEIGHT = 160f;

	private const float HEAD2_HEIGHT = 150f;

	private const float ARROW_HEIGHT = 85f;

	private const float OFFSET_FLASK_Y = -530f;

	private const float CLONE_PADDING = -660f;

	/// <summary>
	/// Total vertical cursor travel, in pixels since the last press, at or above which a release no
	/// longer counts as a click on a block or its info button.
	/// </summary>
	private const float CLICK_THRESHOLD = 20f;

	/// <summary>
	/// Distance each arrow press moves the scroll target, before clamping.
	/// </summary>
	private const float STEP_ARROW = 300f;

	/// <summary>
	/// Cap on selected bonuses; it matches the three slots.
	/// </summary>
	private const int BONUS_MAX = 3;

	private MovieClip _beginScreen;

	/// <summary>
	/// Top, center and bottom pieces of a column, stacked and stretched by _ScaleY3.
	/// </summary>
	private MovieClip[] _left = new MovieClip[3];

	private MovieClip[] _right = new MovieClip[3];

	/// <summary>
	/// Slot holders named slot0 to slot2; a slot with no children counts as empty.
	/// </summary>
	private MovieClip[] _slots = new MovieClip[3];

	private MovieClip _helpers;

	/// <summary>
	/// Height of the whole block list, measured once in Init after every block is added; the scroll
	/// clamp and arrow states use it.
	/// </summary>
	private float _helpers_height;

	private ButtonGUI _homeButton;

	private ButtonGUI _shopButton;

	private ButtonGUI _settingButton;

	private ButtonGUI _upgradeButton;

	private ButtonGUI _runButton;

	private CheckGUI _soundCheck;

	private CheckGUI _musicCheck;

	private ButtonGUI _purchasesButton;

	private ButtonGUI _feedbackButton;

	private MovieClip _subSettingButton;

	private ButtonGUI _arrowUpButton;

	private ButtonGUI _arrowDownButton;

	private List<BlockBonusButtonGUI> _blockHelperGui = new List<BlockBonusButtonGUI>();

	private TextField _levelLabel;

	private TextField _altLevelLabel;

	private BarGUI _expaBar;

	private BarGUI _powerBar;

	private BarGUI _staminaBar;

	private BarGUI _agilityBar;

	private Vector2 _lastPosCursor;

	private Vector2 _deltaPosCursor;

	private bool _isButtonDown;

	/// <summary>
	/// Sum of absolute vertical cursor moves since the press; it decides whether a release is a
	/// click or the end of a drag.
	/// </summary>
	private float _buttonDownDelta;

	/// <summary>
	/// Scroll position the list eases toward; _helperTargetVelocity is SmoothDamp's running
	/// velocity, and _helperSpeed is the fling added on release.
	/// </summary>
	private float _helperTarget;

	private float _helperTargetVelocity;

	private float _helperSpeed;

	/// <summary>
	/// Balance shown on the page, lowered by selections and raised by removals; _storageBiomassa is
	/// the stored value last seen, so OnUpdate can spot outside changes.
	/// </summary>
	private int _biomassa;

	private int _storageBiomassa;

	private bool _isSubSettingOpen;

	private bool _isSettingBackgroundShifted;

	public static readonly Color NEGATIVE_BIMASSA_COLOR = new Color(0.8f, 0.2f, 0f, 1f);

	/// <summary>
	/// Static, so it outlives a page instance; Init clears it.
	/// </summary>
	private static List<SelectDetail> _selectBonus = new List<SelectDetail>();

	public MovieClip anchorIncubator
	{
		get
		{
			return GET("*/left/down/anchorIncubator");
		}
	}

	public override void OnRemovePage()
	{
		UIIncubator.Hide();
	}

	protected void OnStart()
	{
		// A run from this page starts at the first location: what an elevator carried is dropped.
		Reference.storage.ClearLocationParam();
		// On the first start no page is built and the game loads directly.
		if (Reference.storage.isFirstStart)
		{
			FirstStart();
			return;
		}
		Reference.gui.state = "BeginScreen";
		SetPagePosition(Vector2.zero);
		SetPageSnap(PageGUI.Side.NONE);
		_beginScreen = CreateMC("BeginScreen.swf", "BeginScreen");
		_beginScreen.stopAll();
		UIIncubator.Show(name, anchorIncubator, null);
		Init();
		// Seeds the cursor so the first OnUpdate delta is zero rather than a jump from the origin.
		_lastPosCursor = new Vector2(((DisplayObject)Reference.gui.stage).mouseX, ((DisplayObject)Reference.gui.stage).mouseY);
		_deltaPosCursor = Vector2.zero;
		// GapInit hides the loading screen and plays the show sound through
		// Reference.gui.GapInvoke.
		Reference.gui.GapInvoke(GapInit);
	}

	private void FirstStart()
	{
		Reference.gui.DeactivatePage("BeginScreen");
		// The flag is cleared and saved before loading, so the next visit builds the page
		// normally.
		Reference.storage.isFirstStart = false;
		Reference.storage.Save();
		Reference.app.LoadGame();
	}

	private void GapInit()
	{
		LoadingScreen.Hide();
		GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");
	}

	private void Init()
	{
		// Drops selections a previous page instance left in the static list.
		_selectBonus.Clear();
		_left[0] = GET("*/left/up");
		_left[1] = GET("*/left/center");
		_left[2] = GET("*/left/down");
		_right[0] = GET("*/right/up");
		_right[1] = GET("*/right/center");
		_right[2] = GET("*/right/down");
		for (int i = 0; i < _slots.Length; i++)
		{
			_slots[i] = GET("*/right/slot" + i);
		}
		// Hidden during layout; after layout it is shown again only if the right column's pieces
		// end up far enough apart.
		GET("*/right/decoration").visible = false;
		// Example: screen height 1536 gives 1376; with top 300, bottom 400 and paddings -160 and
		// -70, the center piece is scaled to 1376+160+70-300-400 = 906 tall, overlapping its
		// neighbours by 160 and 70.
		_ScaleY3(_left, Reference.gui.uniswfScreen.y - HEAD1_HEIGHT, -160f, -70f);
		_ScaleY3(_right, Reference.gui.uniswfScreen.y - HEAD2_HEIGHT, -160f, -70f);
		// Picks the door frame for the screen height: screen 1536 with a frame-1 height of 500
		// selects frame 4.
		_SetClampY(GET("*/leftDoor"), Reference.gui.uniswfScreen.y);
		_SetClampY(GET("*/rightDoor"), Reference.gui.uniswfScreen.y);
		_homeButton = Add<ButtonGUI>(GET("*/head/homeButton"));
		_shopButton = Add<ButtonGUI>(GET("*/head/plusButton"));
		_settingButton = Add<ButtonGUI>(GET("*/head/settingButton"));
		_levelLabel = GET<TextField>("*/head/levelLabel/levelLabel");
		_altLevelLabel = GET<TextField>("*/left/down/flask/xpPanel/altLevelLabel");
		_upgradeButton = Add<ButtonGUI>(GET("*/left/down/upgradeButton"));
		_soundCheck = Add<CheckGUI>(GET("*/head/subSetting/container/soundButton"));
		_musicCheck = Add<CheckGUI>(GET("*/head/subSetting/container/musicButton"));
		_purchasesButton = Add<ButtonGUI>(GET("*/head/subSetting/container/purchasesButton"));
		_feedbackButton = Add<ButtonGUI>(GET("*/head/subSetting/container/feedbackButton"));
		_subSettingButton = GET("*/head/subSetting");
		_expaBar = Add<BarGUI>(GET("*/left/down/flask/xpPanel/expaBar"));
		_runButton = Add<ButtonGUI>(GET("*/right/down/runButton"));
		_powerBar = Add<BarGUI>(GET("*/left/up/powerBar"));
		_staminaBar = Add<BarGUI>(GET("*/left/up/staminaBar"));
		_agilityBar = Add<BarGUI>(GET("*/left/up/agilityBar"));
		GET("*/left/up/powerBar").addEventListener(MouseEvent.CLICK, _Click_Power_Event);
		GET("*/left/up/staminaBar").addEventListener(MouseEvent.CLICK, _Click_Stamina_Event);
		GET("*/left/up/agilityBar").addEventListener(MouseEvent.CLICK, _Click_Agility_Event);
		_arrowDownButton = Add<ButtonGUI>(GET("*/arrowDown/arrowDown"));
		// Snaps the down arrow to the bottom edge, raised by its own height less 80.
		SetSnap(_arrowDownButton.mc, PageGUI.Side.DOWN, 0f - _arrowDownButton.mc.height + 80f);
		_arrowDownButton.click += _ArrowDown_Event;
		_arrowUpButton = Add<ButtonGUI>(GET("*/head/arrowUp"));
		_arrowUpButton.click += _ArrowUp_Event;
		// Starts empty; _AddHelpersBlock fills it, and only then is its height read into
		// _helpers_height.
		_helpers = GUIManager.NewMC();
		GET("*/helpers").addChild(_helpers);
		GET("*/right/down/part_bio_mass").play();
		GET("*/right/down/barButtonRun").play();
		GET("*/head/iconBiomassa").play();
		// Plays the intro segment once, then _AnimBioLoop keeps replaying loop_start to the end by
		// passing itself as the callback.
		PlayFromTo(GET("*/right/down/bio"), "start", "loop_start", _AnimBioLoop);
		GET("*/right/down/bio/eye").play();
		_AddHelpersBlock(_helpers);
		// Drag scrolling listens on the block container only, so presses elsewhere never start a
		// drag.
		_helpers.addEventListener(MouseEvent.MOUSE_DOWN, _Down_Event);
		_helpers.addEventListener(MouseEvent.MOUSE_UP, _Up_Event);
		_helpers.addEventListener(MouseEvent.MOUSE_MOVE, _Move_Event);
		_helpers.addEventListener(CEvent.ENTER_FRAME, _Frame_Event);
		_homeButton.click += _HomeButton_Click_Event;
		_shopButton.click += _ShopButton_Click_Event;
		_settingButton.click += _SettingButton_Click_Event;
		_upgradeButton.click += _UpgradeButton_Click_Event;
		// Run reacts to button release rather than click.
		_runButton.up += _RunButton_Click_Event;
		_settingButton.click += _SettingButton_Click_Event;
		_soundCheck.change += _SoundCheck_Click_Event;
		_musicCheck.change += _MusicCheck_Click_Event;
		_feedbackButton.click += _FeedbackButton_Click_Event;
		_purchasesButton.click += _PurchasesButton_Click_Event;
		_purchasesButton.mc.visible = false;
		// The page works on a copy; storage is untouched until a run starts.
		_biomassa = Reference.storage.biomassa;
		_storageBiomassa = _biomassa;
		_helpers_height = _helpers.height;
		PlayFromTo(_beginScreen, "fadeIn", "main");
		FontManager.Set(GET<TextField>("*/head/cloneLabel"), "cloneLabel", "f72e0");
		FontManager.Set(GET<TextField>("*/head/helpersLabel"), "helpersLabel", "f72e0");
		FontManager.Set(GET<TextField>("*/left/up/powerBar/powerLabel"), "powerLabel", "f32me0");
		FontManager.Set(GET<TextField>("*/left/up/staminaBar/staminaLabel"), "staminaLabel", "f32me0");
		FontManager.Set(GET<TextField>("*/left/up/agilityBar/agilityLabel"), "agilityLabel", "f32me0");
		FontManager.Set(GET<TextField>("*/left/down/flask/xpPanel/xpLabel"), "xpLabel", "f42e0");
		FontManager.Set(GET<TextField>("*/left/down/upgradeButton/container/upgradeLabel"), "upgradeLabel", "f42e0");
		FontManager.Set(GET<TextField>("*/right/helpersSelector"), "helpersSelector", "f72e1");
		FontManager.Set(GET<TextField>("*/right/down/runButton/runLabel/runLabel"), "runLabel", "f96e0");
		FontManager.Set(GET<TextField>("*/head/biomassaLabel"), "f64e0");
		FontManager.Set(_altLevelLabel, "f42e0");
		// The decoration appears only when the right column's bottom piece sits more than 1000
		// below its top piece.
		GET("*/right/decoration").visible = GET("*/right/down").y - GET("*/right/up").y > 1000f;
		if (Reference.unirate != null)
		{
			// Re-applies settings when the user rates, so the feedback button can hide; OnDestroy
			// removes the handler.
			Reference.unirate.OnUserAttemptToRate += _RefreshSetting;
		}
		_RefreshArrowButtonState();
		_RefreshStateElement();
		_RefreshSetting();
	}

	private void _AnimBioLoop(MovieClip mc)
	{
		PlayFromTo(mc, "loop_start", "_END", _AnimBioLoop);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Reference.unirate != null)
		{
			Reference.unirate.OnUserAttemptToRate -= _RefreshSetting;
		}
		UnloadMC("BeginScreen.swf");
	}

	/// <summary>
	/// When the list fits, both arrows are disabled on frame 1. Otherwise up is active once the
	/// list has scrolled at least one pixel, and down is active while the list is more than one
	/// pixel above its lowest position. FadeIn runs only when an arrow goes from inactive to
	/// active.
	/// </summary>
	private void _RefreshArrowButtonState()
	{
		if (_IsAllPutOnScreen())
		{
			_arrowDownButton.active = false;
			_arrowDownButton.mc.setFrame(1);
			_arrowUpButton.active = false;
			_arrowUpButton.mc.setFrame(1);
		}
		else
		{
			if (_helpers.y <= -1f)
			{
				if (!_arrowUpButton.active)
				{
					_arrowUpButton.active = true;
					_arrowUpButton.FadeIn();
				}
			}
			else
			{
				_arrowUpButton.active = false;
			}
			// Example: list 2000 tall in a 1376 viewport gives a lowest y of -624, so down stays
			// active while y is at least -623.
			if (_helpers.y >= 0f - _helpers_height + (Reference.gui.uniswfScreen.y - HEAD1_HEIGHT) + 1f)
			{
				if (!_arrowDownButton.active)
				{
					_arrowDownButton.active = true;
					_arrowDownButton.FadeIn();
				}
			}
			else
			{
				_arrowDownButton.active = false;
			}
		}
	}

	private void _SetClampY(MovieClip mc, float height)
	{
		// Frame 1's height is the unit; the frame chosen is the screen height divided by that
		// unit, rounded up.
		mc.setFrame(1);
		float num = mc.height;
		mc.setFrame(Mathf.CeilToInt(height / num));
	}

	/// <summary>
	/// Scales the center piece so top, center and bottom plus both paddings fill the height, then
	/// places center and bottom below it with rounded y values; height2Modificator counts as extra
	/// bottom height.
	/// </summary>
	private void _ScaleY3(MovieClip[] mc, float height, float paddingUp, float paddingDown, float height2Modificator = 0f)
	{
		mc[1].scaleY = (height - paddingDown - paddingUp - mc[0].height - (mc[2].height + height2Modificator)) / mc[1].height;
		mc[1].y = Mathf.Round(mc[0].y + mc[0].height + paddingUp);
		mc[2].y = Mathf.Round(mc[1].y + mc[1].height + paddingDown);
	}

	/// <summary>
	/// Shifts the clip by the padding and scales it so it spans the size minus that padding on both
	/// sides.
	/// </summary>
	private void _ScaleXY(MovieClip mc, Vector2 size, Vector2 padding)
	{
		mc.x += padding.x;
		mc.y += padding.y;
		mc.scaleX = (size.x - padding.x * 2f) / mc.width;
		mc.scaleY = (size.y - padding.y * 2f) / mc.height;
	}

	private void _AddHelpersBlock(MovieClip helpers)
	{
		float num = 0f;
		StorageProperty storage = Reference.storage;
		bool isFirstAnimation = true;
		// OrderBy is stable, so items with equal requireLevel keep their storage order.
		foreach (StorageProperty.ItemDetail item in (from p in storage.gameItems
			orderby p.requireLevel
			select p).ToList())
		{
			if (!item.isActive || !item.isShopEnable)
			{
				continue;
			}
			BlockBonusButtonGUI blockBonusButtonGUI = _CreateBlockBonusButton(item);
			helpers.addChild(blockBonusButtonGUI.mc);
			_blockHelperGui.Add(blockBonusButtonGUI);
			blockBonusButtonGUI.clickBlock += _BlockButton_Click_Event;
			blockBonusButtonGUI.clickInfo += _InfoButton_Click_Event;
			// Blocks stack top to bottom, each placed at the running total of the heights before
			// it.
			blockBonusButtonGUI.mc.y = num;
			num += blockBonusButtonGUI.mc.height;
			if (Reference.storage.level >= item.requireLevel)
			{
				// An item unlocked but not yet in endAnimateBonus plays the unlock animation once
				// and is recorded, so later visits jump straight to the unlocked frame.
				if (!Reference.storage.endAnimateBonus.Any((string x) => x == item.name))
				{
					List<string> list = storage.endAnimateBonus.ToList();
					list.Add(item.name);
					storage.endAnimateBonus = list.ToArray();
					PlayFromTo(blockBonusButtonGUI.mc, "unlock", "unlocked");
					if (isFirstAnimation)
					{
						// Scrolls to the first newly unlocked block: at y 900 with height 200 the
						// target is -900+140 = -760, then clamped.
						_helperTarget = _HelperClamp(0f - blockBonusButtonGUI.mc.y + blockBonusButtonGUI.mc.height * 0.7f);
						isFirstAnimation = false;
					}
				}
				else
				{
					blockBonusButtonGUI.mc.gotoAndStop("unlocked");
				}
			}
			else
			{
				blockBonusButtonGUI.mc.gotoAndStop("locked");
			}
		}
	}

	private void _RefreshStateElement()
	{
		StorageProperty storage = Reference.storage;
		TextField textField = GET<TextField>("*/head/biomassaLabel");
		FontManager.Set(_levelLabel, "levelLabel", storage.level, "f56e0");
		// The alternate label shows the next level, one above the stored level.
		_altLevelLabel.text = (storage.level + 1).ToString();
		textField.text = _biomassa.ToString();
		// A negative balance is tinted with NEGATIVE_BIMASSA_COLOR.
		textField.colorTransform = ((_biomassa >= 0) ? Color.white : NEGATIVE_BIMASSA_COLOR);
		_expaBar.factor = storage.nextLevelLeft01;
		_powerBar.factor = storage.life01;
		_staminaBar.factor = storage.stamina01;
		_agilityBar.factor = storage.agility01;
		// Places the icon a fixed x less the label width, so it stays beside the number as the
		// digit count changes.
		GET("*/head/iconBiomassa").x = 1825f - textField.width;
	}

	private void _Frame_Event(CEvent e)
	{
		Vector2 vector = new Vector2(((DisplayObject)Reference.gui.stage).mouseX, ((DisplayObject)Reference.gui.stage).mouseY);
		// Ends a drag when the cursor leaves the list's horizontal span or a fixed vertical band
		// that ends 85 above the screen bottom.
		if (_isButtonDown && (vector.x < _helpers.parent.x || vector.x > _helpers.parent.x + _helpers.width || vector.y < 245f || vector.y > Reference.gui.uniswfScreen.y - 85f))
		{
			_isButtonDown = false;
		}
	}

	private void _Up_Event(CEvent e)
	{
		if (base.root.isActive)
		{
			_isButtonDown = false;
			_lastPosCursor = new Vector2(((DisplayObject)Reference.gui.stage).mouseX, ((DisplayObject)Reference.gui.stage).mouseY);
			// On release the fling speed is added to the target once, clamped, then zeroed.
			_helperTarget = _HelperClamp(_helperTarget + _helperSpeed);
			_deltaPosCursor = Vector2.zero;
			_helperSpeed = 0f;
		}
	}

	private void _Down_Event(CEvent e)
	{
		if (base.root.isActive)
		{
			_isButtonDown = true;
			_lastPosCursor = new Vector2(((DisplayObject)Reference.gui.stage).mouseX, ((DisplayObject)Reference.gui.stage).mouseY);
			_deltaPosCursor = Vector2.zero;
			_helperSpeed = 0f;
			// Resets drag travel, so the click threshold measures only this press.
			_buttonDownDelta = 0f;
		}
	}

	private void _Move_Event(CEvent e)
	{
		if (base.root.isActive && _isButtonDown)
		{
			return;
		}
	}

	private void OnUpdate()
	{
		if (_helpers != null)
		{
			// Biomass spent or added beside this page (the weapon slot) moves the page's balance too.
			if (Reference.storage.biomassa != _storageBiomassa)
			{
				// Applies the difference, not the new value, so a stored change such as a spend
				// outside this page moves the local balance without undoing selections.
				_biomassa += Reference.storage.biomassa - _storageBiomassa;
				_storageBiomassa = Reference.storage.biomassa;
				_RefreshStateElement();
			}
			// The page counts as active only while the GUI state equals its name; other screens
			// change the state.
			base.root.isActive = Reference.gui.state == name;
			Vector2 vector = new Vector2(((DisplayObject)Reference.gui.stage).mouseX, ((DisplayObject)Reference.gui.stage).mouseY);
			_deltaPosCursor = vector - _lastPosCursor;
			_lastPosCursor = vector;
			if (_isButtonDown)
			{
				_buttonDownDelta += Mathf.Abs(_deltaPosCursor.y);
				_helperTarget = _HelperClamp(_helperTarget + _deltaPosCursor.y);
				// Example: a 20 px move in a 0.016 s frame gives 20/0.016*0.3 = 375, which the
				// release adds to the target.
				_helperSpeed = _deltaPosCursor.y / deltaTime * 0.3f;
			}
			// Eases toward the target with a 0.1 s smoothing time and no speed cap.
			_helpers.y = Mathf.SmoothDamp(_helpers.y, _helperTarget, ref _helperTargetVelocity, 0.1f, float.PositiveInfinity, deltaTime);
			if (base.root.isActive)
			{
				_RefreshArrowButtonState();
			}
			else
			{
				// Leaving the active state ends any drag.
				_isButtonDown = false;
			}
			if (base.root.isActive && Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape behaves like the home button.
				_HomeButton_Click_Event(null, null);
			}
		}
	}

	/// <summary>
	/// Limits scrolling to between the viewport height minus the list height and 0; a list that
	/// fits is pinned at 0.
	/// </summary>
	private float _HelperClamp(float y)
	{
		if (_IsAllPutOnScreen())
		{
			return 0f;
		}
		return Mathf.Clamp(y, 0f - _helpers_height + (Reference.gui.uniswfScreen.y - HEAD1_HEIGHT), 0f);
	}

	private bool _IsAllPutOnScreen()
	{
		return !(_helpers_height > Reference.gui.uniswfScreen.y - HEAD1_HEIGHT);
	}

	private void _InfoButton_Click_Event(BlockBonusButtonGUI btn, MouseEvent e)
	{
		// A release after dragging at least CLICK_THRESHOLD is treated as scrolling, not a tap.
		if (!(_buttonDownDelta >= CLICK_THRESHOLD))
		{
			StorageProperty.ItemDetail gameItemDetail = Reference.storage.GetGameItemDetail(btn.nameID);
			HelpersMessageScreen.Create(name, gameItemDetail);
		}
	}

	private void _BlockButton_Click_Event(BlockBonusButtonGUI btn, MouseEvent e)
	{
		// Locked blocks ignore taps.
		if (!(_buttonDownDelta >= CLICK_THRESHOLD) && btn.mc.currentLabel != "locked")
		{
			_Select_Bonus(btn.nameID);
		}
	}

	/// <summary>
	/// Toggles a bonus. A new pick is refused when three are already held or the balance is below
	/// its cost; otherwise it fills the first empty slot, pays the cost and checks the block. An
	/// existing pick is removed through the remove-button path, which refunds it. With no empty
	/// slot nothing changes.
	/// </summary>
	private void _Select_Bonus(string id)
	{
		StorageProperty storage = Reference.storage;
		StorageProperty.ItemDetail detail = storage.GetGameItemDetail(id);
		if (!_selectBonus.Any((SelectDetail p) => p.detail == detail))
		{
			if (_selectBonus.Count >= BONUS_MAX || _biomassa < detail.costEnable)
			{
				return;
			}
			for (int i = 0; i < _slots.Length; i++)
			{
				if (_slots[i].numChildren == 0)
				{
					RemoveButtonGUI removeButtonGUI = _CreateBonusRemoveButton(_slots[i], detail);
					removeButtonGUI.clickRemove += _RemoveBonusButton_Click_Event;
					_biomassa -= detail.costEnable;
					BlockBonusButtonGUI button = _blockHelperGui.First((BlockBonusButtonGUI p) => p.nameID == id);
					_selectBonus.Add(new SelectDetail
					{
						detail = detail,
						button = button,
						removeButton = removeButtonGUI
					});
					button.isCheck = true;
					_RefreshStateElement();
					break;
				}
			}
			return;
		}
		SelectDetail selectDetail = _selectBonus.Find((SelectDetail x) => x.detail == detail);
		if (selectDetail != null)
		{
			_RemoveBonusButton_Click_Event(selectDetail.removeButton, null);
		}
	}

	private void _GetBackBiomassa_Bonus()
	{
	}

	private void _ShowWindow_NotEnoughMana()
	{
		NotBiomassMessageScreen.Create(name, null, null, null);
	}

	private BlockBonusButtonGUI _CreateBlockBonusButton(StorageProperty.ItemDetail detail)
	{
		// A block clip gets a BonusCheck child named multiButton under its ico child.
		MovieClip movieClip = CreateMC("BonusBlock", false);
		MovieClip movieClip2 = CreateMC("UnionScreen.swf", "BonusCheck", false);
		movieClip2.name = "multiButton";
		movieClip.getChildByName<MovieClip>("ico").addChild(movieClip2);
		BlockBonusButtonGUI blockBonusButtonGUI = Add<BlockBonusButtonGUI>(movieClip);
		FontManager.Set(blockBonusButtonGUI.label, detail.name, "f48e0");
		FontManager.Set(blockBonusButtonGUI.costLabel, "f64e0");
		blockBonusButtonGUI.icoID = detail.icoID;
		blockBonusButtonGUI.cost = detail.costEnable;
		blockBonusButtonGUI.nameID = detail.name;
		GET(movieClip, "content/iconBiomassa").play();
		return blockBonusButtonGUI;
	}

	private RemoveButtonGUI _CreateBonusRemoveButton(MovieClip slot, StorageProperty.ItemDetail detail)
	{
		// The check is scaled to 0.85 and moved to child index 0, so it draws beneath the remove
		// clip's other children.
		MovieClip movieClip = CreateMC("BonusRemove", false);
		MovieClip movieClip2 = CreateMC("UnionScreen.swf", "BonusCheck", false);
		movieClip2.name = "multiButton";
		movieClip2.scaleX = 0.85f;
		movieClip2.scaleY = movieClip2.scaleX;
		movieClip.addChild(movieClip2);
		movieClip.setChildIndex(movieClip2, 0);
		RemoveButtonGUI removeButtonGUI = Add<RemoveButtonGUI>(movieClip);
		slot.addChild(removeButtonGUI.mc);
		removeButtonGUI.numButton = detail.icoID;
		removeButtonGUI.nameID = detail.name;
		removeButtonGUI.check.isCheck = true;
		return removeButtonGUI;
	}

	private void _RemoveBonusButton_Click_Event(RemoveButtonGUI btn, MouseEvent e)
	{
		StorageProperty storage = Reference.storage;
		StorageProperty.ItemDetail detail = storage.GetGameItemDetail(btn.nameID);
		// Unchecks the block of each matching record as it is removed.
		_selectBonus.RemoveAll((SelectDetail x) => 
		{
			if (x.detail == detail)
			{
				x.button.isCheck = false;
				return true;
			}
			return false;
		});
		// Refunds the cost and disposes the remove button after unhooking its handler.
		_biomassa += detail.costEnable;
		btn.clickRemove -= _RemoveBonusButton_Click_Event;
		btn.Dispose();
		_RefreshStateElement();
	}

	private void _ArrowUp_Event(ButtonGUI btn, MouseEvent e)
	{
		// Raising the target moves the list down toward its top items; lowering it moves the list
		// up.
		_helperTarget = _HelperClamp(_helperTarget + STEP_ARROW);
	}

	private void _ArrowDown_Event(ButtonGUI btn, MouseEvent e)
	{
		_helperTarget = _HelperClamp(_helperTarget - STEP_ARROW);
	}

	private void _Click_Power_Event(CEvent e)
	{
		if (base.root.isActive)
		{
			GUIManager.PlaySoundNotChannel("GUI_ButtonClick");
			HelpersMessageScreen.Create(name, "powerLabel", "powerDescription", 50);
		}
	}

	private void _Click_Stamina_Event(CEvent e)
	{
		if (base.root.isActive)
		{
			GUIManager.PlaySoundNotChannel("GUI_ButtonClick");
			HelpersMessageScreen.Create(name, "staminaLabel", "staminaDescription", 51);
		}
	}

	private void _Click_Agility_Event(CEvent e)
	{
		if (base.root.isActive)
		{
			GUIManager.PlaySoundNotChannel("GUI_ButtonClick");
			HelpersMessageScreen.Create(name, "agilityLabel", "agilityDescription", 52);
		}
	}

	private void _HomeButton_Click_Event(ButtonGUI btn, MouseEvent e)
	{
		_GetBackBiomassa_Bonus();
		UIIncubator.Hide();
		LoadingScreen.Show();
		// The start menu loads through GapInvoke, after the loading screen is shown.
		Reference.gui.GapInvoke(delegate
		{
			Reference.app.LoadStartMenu();
		});
	}

	private void _ShopButton_Click_Event(ButtonGUI btn, MouseEvent e)
	{
		_GetBackBiomassa_Bonus();
		Reference.gui.DeactivatePage(name);
		LoadingScreen.Show();
		Reference.gui.GapInvoke(delegate
		{
			ShopScreen.Create(name, null);
		});
	}

	private void _SettingButton_Click_Event(ButtonGUI btn, MouseEvent e)
	{
		// Taps during the open or close animation are ignored, so state and animation stay in
		// step.
		if (!_subSettingButton.isPlaying)
		{
			if (_isSubSettingOpen)
			{
				PlayFromTo(_subSettingButton, "open", "closeEnd");
				GUIManager.PlaySoundNotChannel("GUI_" + name + "_Setting_Hide");
			}
			else
			{
				PlayFromTo(_subSettingButton, "closeStart", "open");
				GUIManager.PlaySoundNotChannel("GUI_" + name + "_Setting_Show");
			}
			_isSubSettingOpen = !_isSubSettingOpen;
		}
	}

	private void _UpgradeButton_Click_Event(ButtonGUI btn, MouseEvent e)
	{
		_GetBackBiomassa_Bonus();
		LoadingScreen.Show();
		Reference.gui.GapInvoke(_UpgradeScreenShow);
	}

	private void _UpgradeScreenShow()
	{
		Reference.gui.DeactivatePage(name);
		// Records this page's name in UpgradeScreen.prevScreenName before activating that page and
		// setting the GUI state to it.
		UpgradeScreen.prevScreenName = name;
		Reference.gui.ActivatePage("UpgradeScreen");
		Reference.gui.state = "UpgradeScreen";
	}

	private void _SoundCheck_Click_Event(CheckGUI btn, MouseEvent e)
	{
		AudioGroupDetail local = Reference.sound.GetLocal(AudioOption.SFX);
		local.active = !local.active;
		// One check drives both groups: GUI sound follows the new SFX state.
		Reference.sound.GetLocal(AudioOption.GUI).active = local.active;
		Reference.sound.Save();
		_RefreshSetting();
	}

	private void _MusicCheck_Click_Event(CheckGUI btn, MouseEvent e)
	{
		AudioGroupDetail local = Reference.sound.GetLocal(AudioOption.MUSIC);
		local.active = !local.active;
		Reference.sound.Save();
		_RefreshSetting();
	}

	private void _RestartButton_Click_Event(ButtonGUI btn, MouseEvent e)
	{
		Reference.app.RestartLoadMenu();
	}

	private void _FeedbackButton_Click_Event(ButtonGUI btn, MouseEvent e)
	{
		Reference.unirate.PromptIfNetworkAvailable();
	}

	private void _PurchasesButton_Click_Event(ButtonGUI btn, MouseEvent e)
	{
		_ShopButton_Click_Event(btn, e);
	}

	private void _RefreshSetting()
	{
		_soundCheck.isCheck = Reference.sound.GetLocal(AudioOption.SFX).active;
		_musicCheck.isCheck = Reference.sound.GetLocal(AudioOption.MUSIC).active;
		if (Reference.unirate != null)
		{
			_feedbackButton.mc.visible = !Reference.unirate.ratedThisVersion;
			// The background is moved up 116 once; the flag blocks a repeat, since this runs from
			// several places.
			if (Reference.unirate.ratedThisVersion && !_isSettingBackgroundShifted)
			{
				_isSettingBackgroundShifted = true;
				DisplayObject childByName = _feedbackButton.mc.parent.getChildByName("background");
				childByName.y += -116f;
			}
		}
	}

	private void _RunButton_Click_Event(ButtonGUI btn, MouseEvent e)
	{
		// A negative balance blocks the run and opens the not-enough window instead.
		if (_biomassa >= 0)
		{
			_runButton.mc.updateFrame(e);
			// Commits the selected item details, then the balance; syncing _storageBiomassa keeps
			// OnUpdate from reading the write as an outside change.
			Reference.storage.activeBonus = _selectBonus.Select((SelectDetail p) => p.detail).ToList();
			Reference.storage.biomassa = _biomassa;
			_storageBiomassa = _biomassa;
			Reference.storage.Save();
			Reference.app.LoadGame();
		}
		else
		{
			_ShowWindow_NotEnoughMana();
		}
	}

	/// <summary>
	/// Links a picked item to its block and remove button, so removal can uncheck the one and
	/// dispose the other.
	/// </summary>
	private class SelectDetail
	{
		public StorageProperty.ItemDetail detail;

		public BlockBonusButtonGUI button;

		public RemoveButtonGUI removeButton;
	}
}
