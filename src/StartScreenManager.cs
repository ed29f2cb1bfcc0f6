/*
 * Drives the start screen. Awake caches references and parks the camera at y 10000. Start waits
 * for the end of the first frame, then SetupUI wires the buttons, returns the camera to y 0, plays
 * the move-in animation and applies a language. Starting a game shows the loading screen, and
 * LoadMenu waits for _isScreenFadedOut, set by OnOutAnimFinished, before loading the menu. Update
 * quits on Escape while this page is on top, and opens the daily stats page once no child
 * animation is running.
 */
using System.Collections;
using System.Linq;
using ZenmeNix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class StartScreenManager : MonoBehaviour
{
	public Camera camera;
	public Button singlePlayerButton, multiPlayerButton, aboutButton;
	public Button languageButton;
	public Button storyButton, leaderboardButton, achievementsButton, dailyStatsButton;
	private Transform _transform;
	private GEAnim[] _anims;
	private Image _languageIco;
    private GEAnim _leaderboardButtonAnim;
    private GEAnim _achievementButtonAnim;

    private bool _isScreenFadedOut;


	private void Awake()
	{
		_transform = transform;
		_anims = _transform.GetComponentsInChildren<GEAnim>();
		_languageIco = languageButton.transform.Find("ImageFlag").GetComponent<Image>();
        _leaderboardButtonAnim = leaderboardButton.GetComponent<GEAnim>();
        _achievementButtonAnim = achievementsButton.GetComponent<GEAnim>();
		// The camera stays here until SetupUI sets y back to 0 after the first frame.
		camera.transform.localPosition = camera.transform.localPosition.SetY(10000);

		_isScreenFadedOut = false;
	}

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		SetupUI();
		
        // Passes the instance's own stored DailyBonusDate back to the fetch.
        SocialStorage.Instance.FetchDailyBonusDate(SocialStorage.Instance.DailyBonusDate);
	}

	private void SetupUI()
	{
		// The About and start buttons act on PointerDown. The other menu buttons play the click
		// sound on PointerDown but act only on PointerClick, which needs the press and release on
		// the same object.
		aboutButton.GetComponent<EventTrigger>().AddEventTrigger(OnAboutButtonClick,
				EventTriggerType.PointerDown);

		singlePlayerButton.GetComponent<EventTrigger>().AddEventTrigger(() => OnStartGameButtonsClick(false),
				EventTriggerType.PointerDown);

		multiPlayerButton.GetComponent<EventTrigger>().AddEventTrigger(() => OnStartGameButtonsClick(true),
				EventTriggerType.PointerDown);

        storyButton.GetComponent<EventTrigger>().AddEventTrigger(OnButtonClick, EventTriggerType.PointerDown);
        storyButton.GetComponent<EventTrigger>().AddEventTrigger(OnStoryButtonClick, EventTriggerType.PointerClick);

        leaderboardButton.GetComponent<EventTrigger>().AddEventTrigger(OnButtonClick, EventTriggerType.PointerDown);
        leaderboardButton.GetComponent<EventTrigger>().AddEventTrigger(OnLeaderdoardButtonClick, EventTriggerType.PointerClick);

        achievementsButton.GetComponent<EventTrigger>().AddEventTrigger(OnButtonClick, EventTriggerType.PointerDown);
        achievementsButton.GetComponent<EventTrigger>().AddEventTrigger(OnAchievementsButtonClick, EventTriggerType.PointerClick);

        dailyStatsButton.GetComponent<EventTrigger>().AddEventTrigger(OnButtonClick, EventTriggerType.PointerDown);
        dailyStatsButton.GetComponent<EventTrigger>().AddEventTrigger(OnDailyStatsButtonClick, EventTriggerType.PointerClick);

		languageButton.onClick.AddListener(OnLanguageButtonClick);

		camera.transform.localPosition = camera.transform.localPosition.SetY(0);

		// Automatic animation is turned off, so the move-in starts from the explicit MoveIn call.
		GUIAnimSystem.Instance.m_AutoAnimation = false;
		multiPlayerButton.gameObject.SetActive(Labels.isMultiplayer);

		GUIAnimSystem.Instance.MoveIn(_transform);

		//------- 言語切替
		string name = string.Empty;
		// Storage ファイルから読み込んだ言語名を取得
		if (!string.IsNullOrEmpty(Reference.storage.activeLanguage))
		{
			// Language order: the name saved in storage, then Localization's detected language,
			// otherwise an empty string.
			name =  Reference.storage.activeLanguage;
		}
		else if (Localization.GetLanguageInfo() != null)
		{
			name =  Localization.GetLanguageInfo().name;
		}

		GUIManager.ChangeLanguage(name);
		//-------
	}

    private void OnEnable()
    {
		if (Reference.mess != null)
		{
			Reference.mess.Listen(GameEvent.LANGUAGE_CHANGED, OnLanguageChanged);
		}
    }

    private void OnDisable()
    {
		if (Reference.mess != null)
		{
			Reference.mess.TryRemove(GameEvent.LANGUAGE_CHANGED, OnLanguageChanged);
		}
    }

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && Reference.gui.TopActivePage == "StartScreen")
			OnBackButtonClick();

        if (SocialStorage.Instance.isRequireShowSocialDailyStatsScreen)
        {
            // Waits until every child GEAnim is idle; the flag is cleared right after, so the page
            // opens once per request.
            if (!_anims.Any(p => p.IsAnimating()))
            {
                OnDailyStatsButtonClick();
                SocialStorage.Instance.isRequireShowSocialDailyStatsScreen = false;
            }
        }
	}

	//---------------------------------------------------------------------------

	private void OnOutAnimStarted()
	{
		Debug.Log("=== OnOutAnimStarted ===");
		GUIManager.PlaySoundNotChannel("GUI_StartScreen_Hide");
	}

	private void OnOutAnimFinished()
	{
		Debug.Log("=== OnOutAnimFinished ===");
		_isScreenFadedOut = true;
	}

	private void OnLogoInAnimStarted()
	{
		Debug.Log("=== OnLogoInAnimStarted ===");
		GUIManager.PlaySoundNotChannel("GUI_Logo_Show");
	}

	private void OnSinglePlayerButtonInAnimStarted()
	{
		Debug.Log("=== OnSinglePlayerButtonInAnimStarted ===");
		GUIManager.PlaySoundNotChannel("GUI_SinglePlayerButton_Show");

		// SocialPlugin の初期化
        if (SocialStorage.Instance.AuthAttempts < 3)
        {
            SocialPlugin.Instance.StartService();
        }
	}

	private void OnStoryButtonInAnimFinished()
	{
		Debug.Log("=== OnStoryButtonInAnimFinished ===");
	}

    private void OnButtonClick()
    {
        GUIManager.PlaySoundNotChannel("GUI_ButtonClick");
    }


	private void OnBackButtonClick()
	{
		Application.Quit();
	}

	private void OnAboutButtonClick()
	{
		OnButtonClick();
		Reference.gui.GapInvoke(() => Reference.app.LoadAbout());
	}

	private void OnStartGameButtonsClick(bool isSelectMultiPlayer)
	{
		OnButtonClick();
		// The chosen mode is stored before loading starts, so the menu can read it.
		Reference.net.isSelectNetwork = isSelectMultiPlayer;
		LoadingScreen.Show();
		StartCoroutine(LoadMenu());
	}

    private void OnStoryButtonClick()
    {
		// Makes the story intro return to the menu when it ends.
		StoryIntroHandler.gotoMenuAfterIntro = true;
        Reference.gui.GapInvoke(() => Reference.app.LoadStory());
    }

	private void OnLeaderdoardButtonClick()
	{
        // きっと、ログインしたときのトーストを見てスルーする人の為。
        if (!SocialPlugin.Init)
        {
            // ログインする
            SocialPlugin.Instance.StartService();
        }
        else
        {
            SocialPlugin.Instance.ShowLeaderboardUI();
        }
	}

    private void OnDailyStatsButtonClick()
    {
        Reference.gui.ActivatePage("SocialDailyStatsScreen");
    }

    private void OnAchievementsButtonClick()
	{
        if (!SocialPlugin.Init)
        {
            SocialPlugin.Instance.StartService();
        }
        else
        {
            SocialPlugin.Instance.ShowAchievementsUI();
        }
	}

    private void OnAlertButtonClick(string button)
    {
        if (Localization.Get("yes") == button)
        {
            Application.Quit();
        }
    }

    private void OnLanguageButtonClick()
    {
        OnButtonClick();

        // 言語選択画面を開く
        LanguageSelectionScreen.Create(Reference.gui.TopActivePage, null);
    }

	private void OnLanguageChanged(MessageEvent e)
	{
		var detail = e.GetData<StorageProperty.LanguageDetail>();
		// The flag icon is updated on each LANGUAGE_CHANGED message, while this object is enabled.
		_languageIco.sprite = detail.icoSprite;

		D.Log("[StartScreenManager] OnLanguageChanged called");
	}

	//---------------------------------------------------------------------------

	private IEnumerator LoadMenu()
	{
		// realtimeSinceStartup does not depend on Time.timeScale, so the 5-second limit holds even
		// when the game is paused.
		float funcStartTime = Time.realtimeSinceStartup;
		GUIAnimSystem.Instance.MoveOut(_transform);
		
		Debug.Log ("=== Awaiting start screen fade out ===");
		while (!_isScreenFadedOut)
		{
			// If the out animation has not reported finishing after 5 seconds, an analytics event
			// with the device brand, model and product is logged and loading is forced.
			if (Time.realtimeSinceStartup - funcStartTime > 5)
			{
				// Analytics
				DeviceInfo di = AndroidTools.GetDeviceInfo();
				AnalyticsPlugin.LogEvent("Issues", "Start Game Forced", string.Format("{0} {1} ({2})", di.brand, di.model, di.product), 0);
				_isScreenFadedOut = true;
			}
			yield return null;
		}
		Debug.Log ("=== Start screen fades out --> load menu ===");
		Reference.gui.GapInvoke(() => Reference.app.LoadMenu());
	}

}
