/*
 * Runs the level-up page. Reset copies skill points, biomass, level, the three skills, their cap,
 * the XP and the level costs from storage into fields, and the buttons change only these copies.
 * Save writes most of them back when Continue or Escape is used. Create records the page to return
 * to and an optional callback. Back and Continue deactivate the page, then after a GUI gap
 * reactivate the previous page, run the callback once and resume the level during play. Each
 * change ends in RefreshStateElements, which redraws labels and bars from the fields.
 */
using UnityEngine;





using pumpkin.extend;

using pumpkin.events;

using pumpkin.tweener;

using pumpkin.swf;

using pumpkin.display;

using pumpkin.text;



#pragma warning disable 0618



public class UpgradeScreen : PageGUI

{

	private MovieClip _upgradeScreen;

	static public string prevScreenName;

	/// <summary>
	/// Opens the upgrade page; back returns to screenCall. The callback, when given, runs after
	/// the page it returns to is shown.
	/// </summary>
	public static void Create(string screenCall, System.Action closeCallback = null)
	{
		// These are stored statically because _BtnBack reads them in a deferred call after this
		// page is deactivated.
		prevScreenName = screenCall;
		_closeCallback = closeCallback;
		// The page is activated only when inactive. The state is set either way because OnUpdate
		// enables input only while the state matches the page name.
		if (!Reference.gui.IsActivatePage("UpgradeScreen"))
		{
			Reference.gui.ActivatePage("UpgradeScreen");
		}
		Reference.gui.state = "UpgradeScreen";
	}

	/// <summary>
	/// Held statically until _BtnBack runs it; a second Create before leaving replaces it.
	/// </summary>
	static System.Action _closeCallback;



	#region Game Logic



	private ButtonGUI _btnBack;



	private ButtonGUI _btnPlusBiomassa;



	private ButtonGUI _btnPower;

	private ButtonGUI _btnStamina;

	private ButtonGUI _btnAgility;



	private InvVerticalBarGUI _barPower;

	private InvVerticalBarGUI _barStamina;

	private InvVerticalBarGUI _barAgility;



	private ButtonGUI _btnContinue;



	private ButtonGUI _btnReset;



	private ButtonGUI _btnLevelUp;

	private BarGUI _barXp;



	/// <summary>
	/// Set by any skill spend and cleared by the reset button; it drives the reset button's
	/// visibility.
	/// </summary>
	private bool _isShowResetBtn;



	private int skillPoint;



	private int biomassa;



	private int costBioLevelCurrent;

	private int level;



	private float life;

	private float stamina;

	private float agility;

	private float skillMax;



	private float costExpaLevelCurrent;

	private float expa;

	#endregion



	/// <summary>

	/// .ctor

	/// </summary>

	public UpgradeScreen()

	{

	}



	/// <summary>
	/// The screen height the footer layout fits; below it, Init moves the footer up by the
	/// shortfall.
	/// </summary>
	static readonly float PAGE_HEIGHT_MIN = 1441;



	protected override void OnAwake ()

	{

		base.OnAwake();

	}



	protected void OnStart()

	{

		Reference.gui.state = "UpgradeScreen";

		SetPagePosition(Vector2.zero);

		SetPageSnap(PageGUI.Side.NONE);

		// The anchors passed next are found with GET inside this clip, so it is created first.
		_upgradeScreen = CreateMC("UpgradeScreen.swf", "UpgradeScreen");

		_upgradeScreen.stopAll();



		UIIncubator.Show(this.name, this.anchorIncubator, this.anchorTube);



		// gameplay logic

		Reset();

		// Reset must come before Init, whose final RefreshStateElements reads the copied fields.
		Init();

		Reference.storage.Save();

		// Hides the loading screen and plays the show sound after GapInvoke's delay rather than
		// during setup.
		Reference.gui.GapInvoke(this.GapInit);

	}



	void GapInit()

	{

		LoadingScreen.Hide();

		GUIManager.PlaySoundNotChannel("GUI_" + this.name + "_Show");

	}



	private void Init()

	{

		PlayFromTo(_upgradeScreen, "fadeIn", "main");



		FontManager.Set(GET<TextField>("*/head/upgrade_point/txt"), "f64e0");

		FontManager.Set(GET<TextField>("*/head/bioLabel"), "f64e0");



		_btnBack = Add<ButtonGUI>(GET("*/head/backButton"));

		_btnBack.click += this.BtnBack_Click_Event;



		FontManager.Set(GET<TextField>("*/head/shopBiomassLabel"), "upgradeLabLabel", "f72e0");

		FontManager.Set(GET<TextField>("*/head/upgrade_point/upgradeLabel"), "upgradePointsLabel", "f32me0");





		_btnPlusBiomassa = Add<ButtonGUI>(GET("*/head/plusBiomassBtn"));

		_btnPlusBiomassa.click += BtnPlusBiomassa_Click_Event;





		// Power Stamina Agility

		GET("*/footer/container/bar/powerLabel").addEventListener(MouseEvent.CLICK, _Click_Power_Event);

		GET("*/footer/container/bar/staminaLabel").addEventListener(MouseEvent.CLICK, _Click_Stamina_Event);

		GET("*/footer/container/bar/agilityLabel").addEventListener(MouseEvent.CLICK, _Click_Agility_Event);

		GET("*/footer/container/bar/power_icon").gotoAndStop("power");

		GET("*/footer/container/bar/stamina_icon").gotoAndStop("stamina");

		GET("*/footer/container/bar/agility_icon").gotoAndStop("agility");

		FontManager.Set(GET<TextField>("*/footer/container/bar/powerLabel/txt"), "powerLabel", "f36e0");

		FontManager.Set(GET<TextField>("*/footer/container/bar/staminaLabel/txt"), "staminaLabel", "f36e0");

		FontManager.Set(GET<TextField>("*/footer/container/bar/agilityLabel/txt"), "agilityLabel", "f36e0");



		_btnPower = Add<ButtonGUI>(GET("*/footer/container/bar/powerBtn"));

		_btnPower.click += BtnPower_Click_Event;

		_btnStamina = Add<ButtonGUI>(GET("*/footer/container/bar/staminaBtn"));

		_btnStamina.click += BtnStamina_Click_Event;

		_btnAgility = Add<ButtonGUI>(GET("*/footer/container/bar/agilityBtn"));

		_btnAgility.click += BtnAgility_Click_Event;



		_barPower = Add<InvVerticalBarGUI>(GET("*/footer/container/bar/power_progbar"));

		_barStamina = Add<InvVerticalBarGUI>(GET("*/footer/container/bar/stamina_progbar"));

		_barAgility = Add<InvVerticalBarGUI>(GET("*/footer/container/bar/agility_progbar"));





		_btnContinue = Add<ButtonGUI>(GET("*/footer/container/continueBtn"));

		_btnContinue.click += BtnContinue_Click_Event;

		FontManager.Set(GET<TextField>("*/footer/container/continueBtn/resumeLabel/txt"), "continueLabel", "f96e0");





		_btnReset = Add<ButtonGUI>(GET("*/footer/container/resetBtn/resetBtn"));

		_btnReset.click += BtnReset_click_Event;

		FontManager.Set(GET<TextField>("*/footer/container/resetBtn/resetBtn/label/txt"), "resetLabel", "f60e0");

		// Hidden until RefreshStateElements applies _isShowResetBtn.
		_btnReset.mc.visible = false;





		_btnLevelUp = Add<ButtonGUI>(GET("*/footer/container/levelupButton"));

		FontManager.Set(GET<TextField>("*/footer/container/levelupButton/container/levelupLabel"), "upgradeBtnLabel", "f60e0");

		FontManager.Set(GET<TextField>("*/footer/container/levelupButton/container/label"), "f60e1");

		_btnLevelUp.click += BtnLevelUp_Click_Event;

		PlayFromTo(GET("*/footer/container"), "_START", "_END");



		FontManager.Set(GET<TextField>("*/footer/container/xpBar/xpLabel"), "xpLabel", "f46e0");

		FontManager.Set(GET<TextField>("*/footer/container/xpBar/xpNumberLabel"), "f46e0");

		_barXp = Add<BarGUI>(GET("*/footer/container/xpBar/bar"));



		// For example, a screen height of 1200 puts the footer at y -241.
		if(Reference.gui.uniswfScreen.y < PAGE_HEIGHT_MIN)

			GET("*/footer/container").y = Reference.gui.uniswfScreen.y - PAGE_HEIGHT_MIN;

		RefreshStateElements();

	}



	

	private void RefreshStateElements() 

	{

		GET<TextField>("*/head/upgrade_point/txt").text = skillPoint.ToString();

		GET<TextField>("*/head/bioLabel").text = biomassa.ToString();





		// The level is shown plus one. costBioLevelCurrent is already an int, so the rounding
		// leaves it unchanged.
		GET<TextField>("*/footer/container/levelupButton/container/label").text = Mathf.RoundToInt(costBioLevelCurrent).ToString();

		GET<TextField>("*/footer/container/xpBar/xpNumberLabel").text = (level + 1).ToString();

		// The bars take fractions: life 3 with skillMax 10 gives 0.3.
		_barXp.factor = expa / costExpaLevelCurrent;



		_barPower.factor = life / skillMax;

		_barStamina.factor = stamina / skillMax;

		_barAgility.factor = agility / skillMax;



		// Places the biomass icon at 1825 minus the label width, so it shifts left as the number
		// grows wider.
		GET("*/head/iconBiomassa").x = 1825 - GET<TextField>("*/head/bioLabel").width;

		_btnReset.mc.visible = _isShowResetBtn;

		SetSkillBtnsActive(skillPoint > 0);

	}



	#region Click

	private void _Click_Power_Event(CEvent e)

	{

		// root.isActive is refreshed each OnUpdate, so label clicks do nothing while another page
		// holds the GUI state.
		if(root.isActive) {

			GUIManager.PlaySoundNotChannel("GUI_ButtonClick");

			HelpersMessageScreen.Create(this.name, "powerLabel", "powerDescription", (int)Reference.Ref.Key.PowerSkillInfo);

		}

	}



	private void _Click_Stamina_Event(CEvent e)

	{

		if(root.isActive) {

			GUIManager.PlaySoundNotChannel("GUI_ButtonClick");

			HelpersMessageScreen.Create(name, "staminaLabel", "staminaDescription", (int)Reference.Ref.Key.StaminaSkillInfo);

		}

	}



	private void _Click_Agility_Event(CEvent e)

	{

		if(root.isActive) {

			GUIManager.PlaySoundNotChannel("GUI_ButtonClick");

			HelpersMessageScreen.Create(this.name, "agilityLabel", "agilityDescription", (int)Reference.Ref.Key.AgilitySkillInfo);

		}

	}



	private void BtnBack_Click_Event(ButtonGUI btn, MouseEvent e)

	{

		LoadingScreen.Show();

		Reference.gui.DeactivatePage(name);

		// Back skips Save, so spends and level-ups made here are not written to storage. The
		// deferred call runs after the page is deactivated.
		Reference.gui.GapInvoke(()=>{ this._BtnBack(prevScreenName); });

	}



	private void _BtnBack(string prevScreen)

	{

		Reference.gui.ActivatePage(prevScreen);

		Reference.gui.state = prevScreen;

		// The callback is cleared before it runs, so a nested close cannot call it twice. It runs
		// after the previous page is active again.
		if (_closeCallback != null) { System.Action callback = _closeCallback; _closeCallback = null; callback(); }

		// Gameplay resumes only when the app is in its GAME state.
		if(Reference.app.stateGame == AppManager.StateGame.GAME) {

			Reference.level.Play();

		}

	}



	private void BtnPower_Click_Event(ButtonGUI btn, MouseEvent e)

	{

		// Only the cap is checked here, not skillPoint; RefreshStateElements sets these buttons
		// inactive once points reach zero or the skill reaches skillMax.
		if(life < skillMax) {

			life ++;

			skillPoint --;

			_isShowResetBtn = true;

			RefreshStateElements();

		}

	}



	private void BtnStamina_Click_Event(ButtonGUI btn, MouseEvent e)

	{

		if(stamina < skillMax) {

			stamina ++;

			skillPoint --;

			_isShowResetBtn = true;

			RefreshStateElements();

		}

	}



	private void BtnAgility_Click_Event(ButtonGUI btn, MouseEvent e)

	{

		if(agility < skillMax) {

			agility ++;

			skillPoint --;

			_isShowResetBtn = true;

			RefreshStateElements();

		}

	}



	private void BtnReset_click_Event(ButtonGUI btn, MouseEvent e)

	{

		Reset();

		_isShowResetBtn = false;

		RefreshStateElements();

	}



	private void BtnLevelUp_Click_Event(ButtonGUI btn, MouseEvent e)

	{

		// Example: biomass 500 and a cost of 300 leave 200. expa is then filled to the XP cost, so
		// LevelUp succeeds here, leaving expa 0 and adding one skill point and one level. The
		// biomass cost is then read for the new level.
		if(biomassa >= costBioLevelCurrent) {

			biomassa -= costBioLevelCurrent;

			expa = costExpaLevelCurrent;

			LevelUp();

			costBioLevelCurrent = Reference.storage.GetCostBioLevel(level);

			RefreshStateElements();

		} else {

			NotBiomassMessageScreen.Create(name);

		}

	}



	private bool LevelUp()

	{

		// The one-unit allowance lets a total just short of the cost level up: expa 99.5 against a
		// cost of 100 passes and leaves -0.5.
		if(expa >= costExpaLevelCurrent - 1){

			expa -= costExpaLevelCurrent;

			skillPoint ++;

			level++;

			return true;

		}

		return false;

	}

	private void OnUpdate()

	{

		// Recomputed each frame from the GUI state, so moving the state to another page disables
		// this page's input.
		root.isActive = Reference.gui.state == name;



		if(root.isActive && UnityEngine.Input.GetKeyDown(KeyCode.Escape)) {

			// Escape behaves like Continue, including Save.
			BtnContinue_Click_Event(null, null);

		}

	}



	private void BtnContinue_Click_Event(ButtonGUI btn, MouseEvent e)

	{

		// Unlike Back, Continue saves the edited copies before leaving.
		Save();



		LoadingScreen.Show();

		Reference.gui.DeactivatePage(name);

		Reference.gui.GapInvoke(()=>{ this._BtnBack(prevScreenName); });

	}



	private void BtnPlusBiomassa_Click_Event(ButtonGUI btn, MouseEvent e)

	{

		// Leaves for the shop without Save, passing this page's name as the return target.
		Reference.gui.DeactivatePage(name);

		ShopScreen.Create(name);

	}

	#endregion



	protected override void OnDestroy()

	{

		base.OnDestroy();



		// Unloads the page's swf after the base cleanup.
		UnloadMC("UpgradeScreen.swf");

	}



	//override

	public override void OnRemovePage()

	{

		// Hides the incubator shown in OnStart.
		UIIncubator.Hide();

	}







	#region _Utils_Function

	private void ScaleXY(MovieClip mc, Vector2 size, Vector2 padding)

	{

		mc.x += padding.x;

		mc.y += padding.y;

		// Shifts the clip by padding and scales it to size minus padding on both sides: size x
		// 200, padding 10 and width 90 give scaleX 2.
		mc.scaleX = (size.x - padding.x * 2) / mc.width;

		mc.scaleY = (size.y - padding.y * 2) / mc.height;

	}



	private void SetSkillBtnsActive(bool val)

	{

		// A skill button is active only when points remain and that skill is below skillMax.
		_btnPower.active = life < skillMax && val;

		_btnStamina.active = stamina < skillMax && val;

		_btnAgility.active = agility < skillMax && val;

	}

	#endregion



	#region Save / Reset



	private void Save()

	{

		// Writes points, biomass, level and skills, but not expa or the level costs. It then
		// persists storage and reports the skill and level values as achievement progress.
		Reference.storage.skillPoint = skillPoint;

		Reference.storage.biomassa = biomassa;



		Reference.storage.level = level;

		Reference.storage.life = life;

		Reference.storage.stamina = stamina;

		Reference.storage.agility = agility;



		Reference.storage.Save();



		Reference.achievement.SetAchievement("achievementSuperHealth", Reference.storage.life);



		Reference.achievement.SetAchievement("achievementSuperFortitude", Reference.storage.stamina);



		Reference.achievement.SetAchievement("achievementSuperDexterity", Reference.storage.agility);



		//Achievement

		Reference.achievement.SetAchievement("groupLevelUp", Reference.storage.level);

	}



	private void Reset()

	{

		// Overwrites every field edited on the page, undoing spends and level-ups since the last
		// Save.
		skillPoint = Reference.storage.skillPoint;

		biomassa = Reference.storage.biomassa;

		costBioLevelCurrent = Reference.storage.costBioLevelCurrent;



		level = Reference.storage.level;

		life = Reference.storage.life;

		stamina = Reference.storage.stamina;

		agility = Reference.storage.agility;

		skillMax = Reference.storage.skillMax;



		costExpaLevelCurrent = Reference.storage.costExpaLevelCurrent;

		expa = Reference.storage.expa;

	}



	#endregion



	/// <summary>
	/// Looked up on each access; OnStart passes both anchors to UIIncubator.Show.
	/// </summary>
	public MovieClip anchorIncubator {

		get {

			return GET("*/footer/container/anchorIncubator");

		}

	}



	public MovieClip anchorTube {

		get {

			return GET("*/footer/container/anchorTube");

		}

	}

}
