/*
 * Runs the end-of-game results screen as a chain of animation steps. Start sets up the labels and
 * buttons and moves the pipes and the results panel in. When the results animation finishes, the
 * professor moves in, a looping counter sound starts, and a message reports that the results are
 * shown. Biomass indicators report back through two messages: once as many inits as indicators
 * arrive, the loop sound stops, and once as many drains arrive, the bonus panel moves in, counts
 * up to the bonus and can be tapped away.
 */
using System;
using System.Collections.Generic;
using ZenmeNix;
using ValtaNor.GUIPackage;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FinishScreenManager : MonoBehaviour 
{
	private Transform _transform;
	private GEAnim[] _anims;

	/// <summary>
	/// The looping counter sound, kept so it can be stopped once the indicators have initialised.
	/// </summary>
	private Track _counterTrack;
	/// <summary>
	/// Both counters only ever rise, and each is compared with indicators.Count for equality, so
	/// each threshold action runs once per screen instance.
	/// </summary>
	private int _indicatorsInitedCounter;
	private int _indicatorsDrainedCounter;

	/// <summary>
	/// Public so that the DOTween getter and setter can animate it; on each tween update its value
	/// is copied into bonusPanelValue.
	/// </summary>
	[HideInInspector]
	public int currentBonusPanelValue;

	public GEAnim pipesAnim;
	public GEAnim gameResultsAnim;

	public GEAnim bonusPanelAnim;

	public GEAnim professorAnim;
	public SkeletonAnimation professorSkeleton;

	public FinishIncubator incubator;

	[SerializeField]
	public List<FinishScreenResultIndicator> indicators;
	public Sprite[] bonusIcons;

	public Image bonusPanelIcon;
	public Text bonusPanelValue;

	public Text niceTryLabel;
	public Button continueButton;
	public Button achievementsButton;
	public Button leaderboardButton;

	private void Start() 
	{
		this.SetupUI();
	}

	private void SetupUI() 
	{
		this.professorSkeleton.state.SetAnimation(0, "animation", true);

		// Shows tryGame minus one; for example, tryGame 5 shows 4.
		this.niceTryLabel.text = Localization.Get("nicetryLabel", Reference.storage.tryGame - 1);
		this.bonusPanelValue.text = "0";

		this.continueButton.onClick.AddListener(this.OnContinueButtonClick);
		this.achievementsButton.onClick.AddListener(this.OnAchievementsButtonClick);
		this.leaderboardButton.onClick.AddListener(this.OnLeaderboardButtonClick);
		
		// Animations on this screen are started explicitly by the step handlers below.
		GUIAnimSystem.Instance.m_AutoAnimation = false;
		this.pipesAnim.MoveIn( eGUIMove.Self );
		this.gameResultsAnim.MoveIn( eGUIMove.Self );
	}

	private void Update() 
	{
		if (Input.GetKeyDown( KeyCode.Escape ) && Reference.gui.TopActivePage == "FinishScreen") 
		{
			this.OnContinueButtonClick();
		}

		// Advanced by unscaled time, so the professor keeps animating even when Time.timeScale is
		// zero.
		this.professorSkeleton.Update( Time.unscaledDeltaTime );
	}

	private void OnEnable()
	{
		// The indicator messages are handled only while this component is enabled.
		if (Reference.mess != null) 
		{
			Reference.mess.Listen( GameEvent.BIOMASS_INDICATOR_INITED, OnIndicatorInited);
			Reference.mess.Listen( GameEvent.BIOMASS_INDICATOR_DRAINED, OnIndicatorDrained);
		}
	}

	private void OnDisable() 
	{
		if (Reference.mess != null) 
		{
			Reference.mess.TryRemove( GameEvent.BIOMASS_INDICATOR_INITED, OnIndicatorInited);
			Reference.mess.TryRemove( GameEvent.BIOMASS_INDICATOR_DRAINED, OnIndicatorDrained);
		}
	}


	private void OnContinueButtonClick() 
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);		

		LoadingScreen.Show();
		// The reload runs through GapInvoke after the loading screen is shown.
		Reference.gui.GapInvoke(() => {
			Reference.app.RestartLoadMenuAndStartLocation();
		});
	}

	private void OnAchievementsButtonClick() 
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);

		// Until the social service is initialised, a tap only starts the service; the achievements
		// UI opens on a later tap.
		if ( !ZenmeNix.SocialPlugin.Init ) 
		{
			ZenmeNix.SocialPlugin.Instance.StartService( false, false);
		} else 
		{
			ZenmeNix.SocialPlugin.Instance.ShowAchievementsUI();
		}
	}

	private void OnLeaderboardButtonClick() 
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);

		// Same rule as achievements: the first tap only starts the service.
		if ( !ZenmeNix.SocialPlugin.Init ) 
		{
			ZenmeNix.SocialPlugin.Instance.StartService( false, false);
		} else 
		{
			ZenmeNix.SocialPlugin.Instance.ShowLeaderboardUI();
		}
	}

	private void OnGameResultsMoveInAnimFinished() 
	{
		Debug.Log("---- OnGameResultsMoveInAnimFinished ----");

		this.professorAnim.MoveIn( eGUIMove.Self );

		GUIManager.PlaySoundNotChannel("GUI_Finish_BioCounter", AudioOption.NONE);
		this._counterTrack = GUIManager.PlaySoundNotChannel("GUI_Finish_Counter", AudioOption.LOOP);

		Reference.mess.Send( GameEvent.GAME_RESULTS_SHOW_ANIM_FINISHED );
	}

	private void OnProfessorMoveInAnimFinished() 
	{
		// The professor moves back out, with a laugh sound, as soon as its move in completes.
		GUIManager.PlaySoundNotChannel("GUI_Finish_ProfessorHaha", AudioOption.NONE);

		this.professorAnim.MoveOut( eGUIMove.Self );
	}

	private void OnProfessorMoveOutAnimFinished() 
	{
		
	}

	private void OnBonusPanelMoveInAnimStarted() 
	{
		GUIManager.PlaySound("GUI_Finish_Bonus", AudioOption.NONE);

		// The bonus divided by 1000 selects the icon, clamped to 0 through Length - 1 so that
		// larger bonuses reuse the last icon.
		this.bonusPanelIcon.sprite = bonusIcons[ Mathf.Clamp( Mathf.CeilToInt( FinishScreen.bonus / 1000 ), 0, bonusIcons.Length - 1 ) ];

		// Counts the shown value from its current value, 0 after SetupUI, up to the bonus over 2
		// seconds. SetUpdate(true) makes the tween ignore Time.timeScale.
		DOTween.To( () => this.currentBonusPanelValue, x => this.currentBonusPanelValue = x, FinishScreen.bonus, 2f).OnUpdate ( () => {
			this.bonusPanelValue.text = this.currentBonusPanelValue.ToString();
		}).SetUpdate( true );
	}

	private void OnBonusPanelMoveInAnimFinished() 
	{
		// The close trigger is added only after the panel has fully moved in, so a tap during the
		// move in does nothing.
		this.bonusPanelAnim.GetComponent<EventTrigger>().AddEventTrigger( this.OnBonusPanelClick, EventTriggerType.PointerDown );
	}

	private void OnBonusPanelClick() 
	{
		GUIManager.PlaySoundNotChannel("GUI_Finish_CloseBonus", AudioOption.NONE);

		this.bonusPanelAnim.MoveOut( eGUIMove.SelfAndChildren );
	}

	private void OnIndicatorInited( MessageEvent e )
	{
		this._indicatorsInitedCounter++;
		// Stops the loop sound once every indicator has initialised.
		if ( this._indicatorsInitedCounter == this.indicators.Count ) 
		{
			this._counterTrack.Stop();
		}
	}

	private void OnIndicatorDrained( MessageEvent e )
	{
		Debug.Log("_indicatorsDrainedCounter = " + _indicatorsDrainedCounter);
		this._indicatorsDrainedCounter++;
		// The bonus panel appears only after every indicator has drained.
		if ( this._indicatorsDrainedCounter == this.indicators.Count ) 
		{
			this.bonusPanelAnim.MoveIn( eGUIMove.SelfAndChildren );
		}
	}
}
