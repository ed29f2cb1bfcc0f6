/*
 * Runs the in-game HUD: the shop, upgrade, restart, pause, music and sound controls, the
 * skill-point badge, score and rank labels, and the booster list. Pause goes through the playback
 * toggle, whose isOn means paused. The Escape key and app suspension reuse that path through
 * SimulatePlaybackButtonClick. Every 15 seconds a repeating call reports the rounded distance and
 * refreshes the daily best, and Update copies session values into the labels each frame.
 * Page-activation messages lock and unlock buttons, and the game-finish message destroys the
 * object.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using ZenmeNix;

public class GameScreenManager : MonoBehaviour
{
	//=========================================
	// Public Members:
	//=========================================
	
	//
	// интерфейсные объекты (кнопки)
	//
    [Tooltip("Ссылка на объект кнопки, открывающей интерфейс апгрейда")]
	public Button upgradeButton;

    [Tooltip("Ссылка на текст, показывающий количество поинтов для апгрейда")]
	[SerializeField] Text upgradePoints;

    [Tooltip("Ссылка на объект кнопки, открывающей интерфейс магазина")]
	public Button shopButton;

	//
	// интерфейсные объекты (индикаторы)
	//
    [Tooltip("Ссылка на текст, показывающий актуальное количество биомассы у игрока")]
    public Text biomassCounter;
    [Tooltip("Ссылка на индикатор, показывающий кол-во заработанного опыта")]
	public Slider expaIndicator;
    [Tooltip("Ссылка на изображение, показывающее аватар игрока")]
    public Image avatar;
    [Tooltip("Ссылка на текст, показывающий имя/никнэйм игрока")]
    public Text nickname;
    [Tooltip("Ссылка на текст, показывающий актуальный уровень клона")]
    public Text currentLevel;
    [Tooltip("Ссылка на текст, показывающий текущую позицию игрока")]
	public Text sessionRank;
    [Tooltip("Ссылка на текст, показывающий cуффикс для текущей позиции игрока")]
    public Text sessionRankSuffix;
    [Tooltip("Ссылка на текст, показывающий текущий уровень набранных очков")]
	public Text score;
    [Tooltip("Ссылка на текст, показывающий лучший сегодняшний результат игрока по набранным очкам")]
    public Text todaysBestScore;
    [Tooltip("Ссылка на текст, показывающий позицию игрока в сегодняшних результатах забегов")]
    public Text todaysBestRank;
    [Tooltip("Ссылка на текст, показывающий cуффикс для позиции игрока")]
    public Text todaysBestRankSuffix;

    [Tooltip("Ссылка на объект, показывающий надпись паузы")]
	public Transform pauseLabel;
    [Tooltip("Ссылка на объект, показывающий магнит")]
	public Transform magnet;
    [Tooltip("Ссылка на объект, показывающий спасти союзника")]
	public Transform revealPlayer2;
    //=========================================

	// items
	//
    [Tooltip("Объект интерфейса, в котором хранится список всех доступных бустеров")]
	public Transform helpersContainer;
	/// <summary>
	/// Template found by PopulateHelpersContainer. It stays hidden and is cloned once for each
	/// eligible booster.
	/// </summary>
	private  GameScreenHelperItem _helperItemSample;
    [Tooltip("Объект интерфейса, в котором хранится эффект частиц собираемой биомассы")]
    public SpawnEffect effectBiomass;

    //
    // Camera
    //
    public Camera camera;

	//====================================
	// Weapon
	//
    [Header("Оружие ↴")]

    [Tooltip("Иконка для случая, когда никакого оружия не выбрано")]
    public Sprite defaultWeaponSprite;

    [Tooltip("Ссылка на кнопку смены оружия")]
    public Button weaponButton;

    [Tooltip("Объект, отвечающий за отображение иконки оружия")]
    public Image weaponIcon;

    [Tooltip("Список объектов, отвечающих за отображение аммуниции")]
    public List<GameScreenAmmoIndicator> ammoList;

    //====================================
	// Pause
    //
    [Header("Панель паузы ↴")]

    [Tooltip("Ссылка на объект с панелью паузы")]
	public Transform pausePanel;
	/// <summary>
	/// Icons under the playback toggle: IconOff is shown while playing and IconOn while paused.
	/// </summary>
	private Transform _pauseState;
	private Transform _playState;
	private GEAnim[] _pausePanelAnims;

    [Tooltip("Ссылка на кнопку паузы")]
	public Toggle playbackButton;
    [Tooltip("Ссылка на кнопку выключения музыки")]
    public Toggle musicButton;
    [Tooltip("Ссылка на кнопку выключения звуков")]
	public Toggle soundButton;
    [Tooltip("Ссылка на кнопку перезапуска уровня")]
    public Button restartButton;

    //====================================
    // Private Members:
    //

    private const string LeaderboardId = "YOUR_LEADERBOARD_ID";

    private Transform _sessionRankPanel;
    private Transform _todaysBestPanel;
    private Transform _upgradePointsPanel;
    /// <summary>
    /// Holds the last skill-point count shown, so the badge is rewritten only when the stored value
    /// changes.
    /// </summary>
    private int _upgradePointsTmp;
    private double _scoreTmp;
    private int _sessionUserRankTmp;
    /// <summary>
    /// True only inside SimulatePlaybackButtonClick, so OnPauseButtonClick ignores the
    /// onValueChanged raised by the programmatic flip.
    /// </summary>
    private bool _isPlaybackSimulated;

    //====================================
    // Common Methods:
    //

    private void Pause()
	{
		// Shows the pause page, records it as the GUI state and pauses the network layer. Play
		// undoes each step and brings the game page back.
		Reference.gui.ActivatePage("PauseScreen");
		Reference.gui.state = "PauseScreen";
		Reference.net.Pause();
	}
	
	private void Play()
	{
		Reference.gui.DeactivatePage("PauseScreen");
		Reference.gui.ActivatePage("GameScreen");
		Reference.gui.state = "GameScreen";
		Reference.net.Play();
	}
	
	void Awake()
	{
		// Runs before OnEnable adds the toggle listeners, so setting isOn here only updates the
		// toggles and does not flip the stored audio settings.
		RefreshSettings();
		
		_pausePanelAnims = pausePanel.GetComponentsInChildren<GEAnim>();
		_pauseState = playbackButton.transform.Find("IconOff");
		_playState = playbackButton.transform.Find("IconOn");

        // The badge is the text's parent. It starts hidden, and Update shows it once there are
        // points above 0.
        _upgradePointsPanel = upgradePoints.transform.parent;
		_upgradePointsPanel.gameObject.SetActive(false);
       
        sessionRank.text = "–––";
        todaysBestRank.text = "–––";
        todaysBestScore.text = "–––";

        sessionRankSuffix.gameObject.SetActive(false);
        todaysBestRankSuffix.gameObject.SetActive(false);

        // Очищение таблицы, т.к. мы начинаем подсчет новой сессии
        SocialStorage.Instance.ClearScoresData();

        if (!IsInvoking("UpdateLocalUserScore"))
        {
            // Reports right away and then every 15 seconds. The check prevents a duplicate
            // schedule on this component.
            InvokeRepeating("UpdateLocalUserScore", 0.0f, 15.0f);
        }

        // Инициализируем кэшированную таблицу рекордов для отображения рефы всех игроков
        ZenmeNix.SocialPlugin.Instance.LoadTopScores(LeaderboardId, GooglePlayGames.BasicApi.LeaderboardCollection.Public, GooglePlayGames.BasicApi.LeaderboardTimeSpan.Daily, Reference.storage.maxTopScores
                                                    , (scores) => { SocialStorage.Instance.PopulateCachedLeaderboard(scores); });
    }

    void Update()
    {
        // Escape toggles pause only while the level is playing and neither the elevator nor the
        // recovery page is active.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Reference.level != null && Reference.level.isPlay && Reference.gui != null
                && !Reference.gui.IsActivatePage("ElevatorControlsScreen") && !Reference.gui.IsActivatePage("RecoveryPersonaScreen"))
            {
                SimulatePlaybackButtonClick();
            }
        }

		if (Reference.storage != null && _upgradePointsTmp != Reference.storage.skillPoint)
		{
			_upgradePointsTmp = Reference.storage.skillPoint;
			// For example, 3 points shows the badge with "3", and dropping to 0 hides it.
			if (_upgradePointsTmp > 0)
			{
				_upgradePointsPanel.gameObject.SetActive(true);
				upgradePoints.text = _upgradePointsTmp.ToString();
			}
			else
			{
				_upgradePointsPanel.gameObject.SetActive(false);
			}
		}

        if (Reference.storage != null)
        {
            _scoreTmp = Reference.storage.distance;
            // Math.Round uses banker's rounding here, so 12.5 shows 12 and 13.5 shows 14.
            score.text = Convert.ToInt32(System.Math.Round(_scoreTmp)).ToString();

            // While the run matches or beats the cached daily score, the best-score label follows
            // the live score.
            if (SocialStorage.Instance.UserScore != null && _scoreTmp >= SocialStorage.Instance.UserScore.value)
            {
                todaysBestScore.text = score.text;
            }
        }

        if (Reference.storage != null)
        {
            _sessionUserRankTmp = SocialStorage.Instance.SessionUserRank;

            if (_sessionUserRankTmp > 0) // т.е. пользователь найден где-то в рейтинге, не важно где, внутри или снаружи
            {
                bool isUserRankInsideTop = SocialStorage.Instance.IsSessionUserRankInsideTop; // true - пользователь найден в границах топа
                // A rank outside the top prints the limit with a plus and hides the ordinal
                // suffix. For example, maxTopScores 100 gives "100+".
                sessionRank.text = isUserRankInsideTop ? _sessionUserRankTmp.ToString() : Reference.storage.maxTopScores + "+";
                sessionRankSuffix.text = Helpers.GetOrdinalPluralSuffix(_sessionUserRankTmp);
                sessionRankSuffix.gameObject.SetActive(isUserRankInsideTop);

                // В рейтинге или не в рейтинге бы сегодня был пользователь, лучший сегодняшний результат бы показывает позицию в сессии,
                // потому что рекорд сессии еще еще не может стать ежедневным рекордом, если у пользователя и так есть ежедневный рекорд
                if (SocialStorage.Instance.UserScore != null && _sessionUserRankTmp <= SocialStorage.Instance.UserScore.rank)
                {
                    // A lower number is a better rank, so a session rank of 3 against a daily rank
                    // of 5 replaces the daily rank label.
                    todaysBestRank.text = sessionRank.text;
                    todaysBestRankSuffix.text = sessionRankSuffix.text;
                    todaysBestRankSuffix.gameObject.SetActive(true);
                }
            }
        }
	}

    private void UpdateLocalUserScore()
    {
        // Nothing happens until storage and achievements exist, so early invocations can be empty.
        if (Reference.storage == null || Reference.achievement == null) return;

        int newScoreValue = Convert.ToInt32(System.Math.Round(Reference.storage.distance));
        Reference.achievement.ReportScore(newScoreValue); // сама проверит если по выбранному идентификатору новый скор выше старого, то автоматически запишется

        // Кешируем ежедневый скор пользователя
        SocialStorage.Instance.ReportDailyScore(newScoreValue);

        // The global, today-scoped result arrives in OnUpdateLocalUserScore, which refreshes the
        // daily best labels.
        SocialPlugin.Instance.LoadLocalUserScore(LeaderboardId, UserScope.Global, TimeScope.Today, OnUpdateLocalUserScore);
    }

    public void SimulatePlaybackButtonClick()
    {
        // Flipping isOn fires onValueChanged, which is ignored here; OnPauseButtonClick is then
        // called directly once.
        _isPlaybackSimulated = true;
        playbackButton.isOn = !playbackButton.isOn;
        _isPlaybackSimulated = false;
        OnPauseButtonClick(playbackButton.isOn);
    }

    private IEnumerator ActivatePauseButton()
	{
	    // Keeps the pause toggle disabled until every pause-panel animation has ended, so taps
	    // made while the panel is moving are ignored.
	    while (PageGUI.IsAnimating(_pausePanelAnims))
	    {
	        yield return null;
	    }

		playbackButton.interactable = true;
	}

    public void PopulateHelpersContainer()
    {
        // The first helper item among all children, inactive ones included, becomes the template.
        // The container must hold at least one GameScreenHelperItem.
        _helperItemSample = helpersContainer.GetComponentsInChildren<GameScreenHelperItem>(true)[0];

        var childs = helpersContainer.GetChilds();
        foreach (var child in childs)
        {
            if (child.Equals(_helperItemSample.transform))
            {
                child.gameObject.SetActive(false);
            }
            else
            {
                // Destroy takes effect at the end of the frame. Every child except the template is
                // removed, and the template is only hidden.
                Destroy(child.gameObject);
            }
        }

        var items = Reference.storage.activeBonus;
        foreach (var item in items)
        {
            // Lists only active, manually activated items that match the mode: network items in
            // network play and single items otherwise.
            if (item.isActive && item.isManualActivate)
            {
                if ((Reference.net.isSelectNetwork && item.isNetworkItem) || (!Reference.net.isSelectNetwork && item.isSingleItem))
                {
                    var bonus = Instantiate(_helperItemSample);
                    bonus.transform.SetParent(helpersContainer, false);
                    // Clones of the hidden template start inactive. Activating one before Populate
                    // lets its Awake fetch the Toggle that Populate uses.
                    bonus.gameObject.SetActive(true);
                    bonus.Populate(item);
                }
            }
        }

    }

    void OnEnable()
	{
        // These are removed in OnDisable. The static ad event is unsubscribed there too, because a
        // static event would otherwise keep this object referenced.
        shopButton.onClick.AddListener(OnShopButtonClick);
        playbackButton.onValueChanged.AddListener(OnPauseButtonClick);
        musicButton.onValueChanged.AddListener(OnMusicButtonClick);
        soundButton.onValueChanged.AddListener(OnSoundButtonClick);
        restartButton.onClick.AddListener(OnRestartButtonClick);

        upgradeButton.onClick.AddListener(OnUpgradeButtonClick);

        revealPlayer2.GetComponent<Button>().onClick.AddListener(OnRecoveryOtherPlayer2ButtonClick);

        if (Reference.mess != null)
        {
            Reference.mess.Listen(GameEvent.PAGE_ACTIVATED, OnPageActivated);
            Reference.mess.Listen(GameEvent.GAME_FINISH, OnGameFinished);
        }

		ZenmeNix.AdsPlugin.AppodealSkippableVideoClosedEvent += OnAppodealSkippableVideoClosed;
    }

	void OnDisable()
	{
        upgradeButton.onClick.RemoveAllListeners();
        shopButton.onClick.RemoveAllListeners();
        musicButton.onValueChanged.RemoveAllListeners();
        soundButton.onValueChanged.RemoveAllListeners();
        restartButton.onClick.RemoveAllListeners();

        revealPlayer2.GetComponent<Button>().onClick.RemoveAllListeners();

        if (Reference.mess != null)
        {
            Reference.mess.TryRemove(GameEvent.PAGE_ACTIVATED, OnPageActivated);
            Reference.mess.TryRemove(GameEvent.GAME_FINISH, OnGameFinished);
        }

		ZenmeNix.AdsPlugin.AppodealSkippableVideoClosedEvent -= OnAppodealSkippableVideoClosed;
	}

	public void OnApplicationPause(bool isAppPaused)
	{
		D.Log("--##-- [GameScreenManager] OnApplicationPause " + isAppPaused);

        // Each branch flips the pause toggle rather than setting it. Suspending the app during
        // play pauses it. Otherwise a set recovery-advert flag triggers one flip and is then
        // cleared, so it acts only once.
        if (isAppPaused && Reference.level.isPlay)
        {
            SimulatePlaybackButtonClick();
        }
        else if (RecoveryPersonaScreen.isRecoveryAdvertActive)
        {
            SimulatePlaybackButtonClick();
            RecoveryPersonaScreen.isRecoveryAdvertActive = false;
        }
	}

    //=========================================
    // Event Handling Methods:
    //=========================================

    private void OnAppodealSkippableVideoClosed(string advertId)
    {
    }

    private void OnUpdateLocalUserScore(ILeaderboard leaderboard, bool success)
    {
        if (success)
        {
            // On success the local score is cached for Update's comparisons. The rank label shows
            // either the rank or maxTopScores followed by "+".
            IScore score = leaderboard.localUserScore;
            if (score != null)
            {
                SocialStorage.Instance.UserScore = score;

                bool isUserRankInsideTop = SocialStorage.Instance.IsUserRankInsideTop; // true - пользователь найден в границах топа
                todaysBestRank.text = isUserRankInsideTop ? score.rank.ToString() : Reference.storage.maxTopScores + "+";
                todaysBestRankSuffix.text = Helpers.GetOrdinalPluralSuffix(score.rank);
                todaysBestRankSuffix.gameObject.SetActive(isUserRankInsideTop);

                todaysBestScore.text = score.value.ToString();
            }
        }
    }

    private void OnPageActivated(MessageEvent e)
	{
		string activePageId = e.GetData<string>();
		if (activePageId == "PauseScreen" || activePageId == "GameScreen")
		{
			upgradeButton.interactable = true;
			shopButton.interactable = true;
			// If the pause animations are still running, ActivatePauseButton enables playback once
			// they end.
			if (!PageGUI.IsAnimating(_pausePanelAnims)) playbackButton.interactable = true;
		}
		else if (activePageId == "RecoveryPersonaScreen")
		{
			// The recovery, restart and elevator pages lock all three buttons, while the shop page
			// locks only upgrade.
			upgradeButton.interactable = false;
			shopButton.interactable = false;
			playbackButton.interactable = false;
		}
		else if (activePageId == "RestartMessageScreen")
		{
			upgradeButton.interactable = false;
			shopButton.interactable = false;
			playbackButton.interactable = false;
		}
        else if (activePageId == "ElevatorControlsScreen")
        {
            upgradeButton.interactable = false;
            shopButton.interactable = false;
            playbackButton.interactable = false;
        }
        else if (activePageId == "ShopScreen")
		{
			upgradeButton.interactable = false;
		}
        else if (activePageId == "FinishScreen")
        {
            // ничего не делаем
        }
    }
	
	private void OnGameFinished(MessageEvent e)
	{
		D.Log("[StartScreenManager] OnGameFinished");
		// Destroying the object also runs OnDisable, which removes the message and button
		// listeners.
		Destroy(gameObject);
	}

	private void OnUpgradeButtonClick()
	{
	}

	private void OnRecoveryOtherPlayer2ButtonClick()
	{
		// The as-cast gives null if the page is not a GameScreen, and the click is then ignored.
		GameScreen gameScreen = Reference.gui.GetPage("GameScreen") as GameScreen;
		if (gameScreen != null)
		{
			gameScreen.OnRecoveryOtherPlayer2ButtonClick();
		}
	}
	
	private void OnShopButtonClick()
	{
		ShopScreen.Create(Reference.gui.TopActivePage);
	}

	private void OnPauseButtonClick(bool isOn)
	{
		if (_isPlaybackSimulated) return;

		// Stays disabled until ActivatePauseButton sees the panel animations finish.
		playbackButton.interactable = false;

		_pauseState.gameObject.SetActive(!isOn);
		_playState.gameObject.SetActive(isOn);

		foreach (GEAnim anim in _pausePanelAnims)
		{
			anim.Reset();
		}
		
		if (isOn)
		{
			GUIAnimSystem.Instance.MoveIn(pausePanel);

			// A label scale with magnitude below 0.1 counts as hidden, so the label moves in only
			// when it is not already shown.
			if (pauseLabel.localScale.magnitude < 0.1f)
			{
				GUIAnimSystem.Instance.MoveIn(pauseLabel);
			}

			Pause();
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(pausePanel);

			// The label moves out when it is visible, or whenever the recovery-advert flag is set.
			if (pauseLabel.localScale.magnitude > 0.1f || RecoveryPersonaScreen.isRecoveryAdvertActive)
			{
				GUIAnimSystem.Instance.MoveOut(pauseLabel);
			}
			
			Play();
		}

		StartCoroutine(ActivatePauseButton());
	}

    public void ShowPauseLabel(bool isShow)
    {
        // Uses the same 0.1 scale threshold as OnPauseButtonClick, so repeated calls with the same
        // value do not replay the animation.
        if (isShow)
        {
            if (pauseLabel.localScale.magnitude < 0.1f)
            {
                GUIAnimSystem.Instance.MoveIn(pauseLabel);
            }
        }
        else
        {
            if (pauseLabel.localScale.magnitude > 0.1f)
            {
                GUIAnimSystem.Instance.MoveOut(pauseLabel);
            }
        }
    }

    private void OnMusicButtonClick(bool isOn)
	{
        AudioGroupDetail group = Reference.sound.GetLocal(AudioOption.MUSIC);
        // Flips the stored flag instead of reading isOn. The toggle matches the setting because
        // RefreshSettings set it to !active.
        group.active = !group.active;
        Reference.sound.Save();
    }

    private void OnSoundButtonClick(bool isOn)
	{
        AudioGroupDetail group = Reference.sound.GetLocal(AudioOption.SFX);
        group.active = !group.active;
        // SFX and GUI sounds share one switch: the GUI group takes the new SFX state.
        Reference.sound.GetLocal(AudioOption.GUI).active = group.active;
        Reference.sound.Save();
    }

	private void OnRestartButtonClick()
	{
        if (!Reference.gui.IsActivatePage("RestartMessageScreen"))
		{
			RestartMessageScreen.Create(Reference.gui.TopActivePage);
		}
    }

    private void OnBeginScreenInit(MessageEvent e)
    {
        RefreshSettings();
    }

    private void RefreshSettings()
    {
        // The toggles show the muted state, so isOn is true when the group is inactive.
        musicButton.isOn = !Reference.sound.GetLocal(AudioOption.MUSIC).active;
        soundButton.isOn = !Reference.sound.GetLocal(AudioOption.SFX).active;
    }
}
