using System.Collections;
using UnityEngine;

/// <summary>
/// The flow of the program: which scene is loaded and which page the GUI shows in it. The menu
/// (begin screen) and the run are played in the same location scene; switching between them sends
/// TRY_OR_PREPARE_GAME_MENU_SWITCH and GAME_MENU_SWITCH. The object survives scene loads; a second
/// AppManager that a later scene brings removes itself. The state is static, so it is the same for
/// every instance.
/// </summary>
public class AppManager : MonoBehaviour
{
    public enum StateGame
    {
        NONE,
        START_MENU,
        ABOUT,
        STORY,
        MENU,
        GAME,
        FINISH
    }

    /// <summary>
    /// Set when the next location is loaded from an elevator: the begin page skips itself there and
    /// the run goes on at once.
    /// </summary>
    public static bool isSkipBeginScreen = false;

    private static StateGame _stateGame = StateGame.NONE;
    private static string _nextSceneName;
    private static AppManager _inst;

    private GUIManager _readyGui;

    /// <summary>
    /// The scene the location video loads when it ends: the one given to LoadNext, or the start
    /// location.
    /// </summary>
    public static string GetNextSceneName()
    {
        return string.IsNullOrEmpty(_nextSceneName) ? App.SCENE_GAME : _nextSceneName;
    }

    public StateGame stateGame
    {
        get { return _stateGame; }
        set { _stateGame = value; }
    }

    void Awake()
    {
        if (_inst != null && _inst != this)
        {
            Destroy(this);
            return;
        }
        _inst = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// A new GUI (a scene was loaded, by this manager or by a scene's own handler) gets its first
    /// page here.
    /// </summary>
    void Update()
    {
        if (_inst != this)
        {
            return;
        }
        GUIManager gui = Reference.gui;
        if (gui != null && gui != _readyGui)
        {
            _readyGui = gui;
            _OnSceneReady();
        }
    }

    #region Load
    public void LoadStartMenu()
    {
        _LeaveNetworkGame();
        if (Application.loadedLevelName != App.SCENE_START)
        {
            _LoadScene(App.SCENE_START, StateGame.START_MENU);
        }
        else
        {
            stateGame = StateGame.START_MENU;
        }
    }

    public void LoadAbout()
    {
        _LoadScene(App.SCENE_ABOUT, StateGame.ABOUT);
    }

    public void LoadStory()
    {
        _LoadScene(App.SCENE_STORY, StateGame.STORY);
    }

    /// <summary>
    /// The menu of the start location: class choice on the first start when there is a choice,
    /// the co-op page for a network game, the begin screen otherwise.
    /// </summary>
    public void LoadMenu()
    {
        isSkipBeginScreen = false;
        _nextSceneName = null;
        _LoadScene(App.SCENE_GAME, StateGame.MENU);
    }

    /// <summary>
    /// Starts the run in the location that is loaded (the menu's scene); from another scene the
    /// start location is loaded and the run starts there.
    /// </summary>
    public void LoadGame()
    {
        if (Reference.level == null)
        {
            _LoadScene(App.SCENE_GAME, StateGame.GAME);
            return;
        }
        _StartGame();
    }

    /// <summary>
    /// The run ended: the game screen gives way to the finish screen.
    /// </summary>
    public void LoadFinish()
    {
        stateGame = StateGame.FINISH;
        if (Reference.gui != null)
        {
            _TryDeactivate(GameState.PauseScreen.ToString());
            _TryDeactivate(GameState.GameScreen.ToString());
            _TryActivate(GameState.FinishScreen.ToString());
            Reference.gui.state = GameState.FinishScreen.ToString();
        }
    }

    /// <summary>
    /// The next location through the location video; the run goes on there without the begin
    /// page.
    /// </summary>
    public void LoadNext(string sceneName)
    {
        _nextSceneName = sceneName;
        isSkipBeginScreen = true;
        // The run's progress (the elevator's fee paid) is kept for the next location, with what the run
        // carries there: its clones and the price of the next clone.
        if (Reference.storage != null)
        {
            Reference.storage.personaBetweenLocation = Persona.instCounter.Count;
            Reference.storage.tempBonusAddCloneCostFactor = Reference.storage.GetGameItemDetail("addClone").costFactor;
            Reference.storage.Save();
        }
        _LoadScene(App.SCENE_STORY_LOCATION, StateGame.GAME);
    }

    /// <summary>
    /// Network game: the run starts and stays paused until every player has loaded (the network
    /// manager's begin call sets the time going).
    /// </summary>
    public void LoadNetGameAndWait()
    {
        _ShowLoading();
        LoadGame();
        Time.timeScale = 0f;
    }

    /// <summary>
    /// This player has loaded its part of the network game and waits for the others.
    /// </summary>
    public void PulseLoadNetGame()
    {
        if (Reference.gui != null)
        {
            LoadingScreen.Hide();
        }
    }

    /// <summary>
    /// The menu again, in the location that is loaded.
    /// </summary>
    public void RestartLoadMenu()
    {
        _LeaveNetworkGame();
        isSkipBeginScreen = false;
        string scene = Reference.level != null ? Application.loadedLevelName : App.SCENE_GAME;
        _LoadScene(scene, StateGame.MENU);
    }

    /// <summary>
    /// The menu again, in the start location.
    /// </summary>
    public void RestartLoadMenuAndStartLocation()
    {
        _nextSceneName = null;
        LoadMenu();
    }
    #endregion

    #region Util
    /// <summary>
    /// Home, or the menu after a run, ends a network game: the Photon room is left the way the
    /// network manager's error shut-down leaves it, so the next co-op game starts from a new room.
    /// </summary>
    private static void _LeaveNetworkGame()
    {
        if (Reference.net != null && Reference.net.isConnectToRoom)
        {
            Reference.net.Disconnect();
        }
    }

    private void _LoadScene(string sceneName, StateGame state)
    {
        Debug.Log("[AppManager] Load " + sceneName + " (" + state + ")");
        stateGame = state;
        _ShowLoading();
        Time.timeScale = 1f;
        Application.LoadLevel(sceneName);
    }

    private void _OnSceneReady()
    {
        string scene = Application.loadedLevelName;
        bool isLocation = Reference.level != null || (Reference.storage != null && Reference.storage.GetLocationDetail(scene) != null);
        if (!isLocation)
        {
            if (scene == App.SCENE_START)
            {
                stateGame = StateGame.START_MENU;
                _TryActivate(GameState.StartScreen.ToString());
            }
            return;
        }

        // A story video goes on to the menu when asked to, otherwise straight into the run. On a
        // first start it goes to the menu too: the menu clears isFirstStart and starts the run.
        if (stateGame == StateGame.STORY || stateGame == StateGame.NONE)
        {
            bool isFirstStart = Reference.storage != null && Reference.storage.isFirstStart;
            stateGame = StoryIntroHandler.gotoMenuAfterIntro || isFirstStart || stateGame == StateGame.NONE ? StateGame.MENU : StateGame.GAME;
            StoryIntroHandler.gotoMenuAfterIntro = false;
        }

        _ShowLoading();
        if (isSkipBeginScreen)
        {
            StartCoroutine(_SkipBeginScreen());
        }
        else if (stateGame == StateGame.GAME)
        {
            _StartGame();
        }
        else
        {
            _ShowMenu();
        }
    }

    private void _ShowMenu()
    {
        stateGame = StateGame.MENU;
        // The level's time stands still while the menu is shown; the run's start sets it going.
        Time.timeScale = 0f;
        StorageProperty storage = Reference.storage;
        string page;
        if (storage != null && storage.isFirstStart && storage.classDetail != null && storage.classDetail.Length > 1)
        {
            page = GameState.ChoosePrototypeScreen.ToString();
        }
        else if (Reference.net != null && Reference.net.isSelectNetwork)
        {
            page = GameState.MultiplayerCoopScreen.ToString();
        }
        else
        {
            page = GameState.BeginScreen.ToString();
        }
        _SendSwitch();
        // The co-op page renews the objectives itself; for the other menu pages it is done here.
        if (page != GameState.MultiplayerCoopScreen.ToString() && Reference.objectives != null)
        {
            Reference.objectives.InitObjectives();
        }
        _TryActivate(page);
    }

    /// <summary>
    /// The co-op page deactivates itself in skip mode (restoring the difficulty and saving); the
    /// run starts after it.
    /// </summary>
    private IEnumerator _SkipBeginScreen()
    {
        _TryActivate(GameState.MultiplayerCoopScreen.ToString());
        for (int i = 0; i < 10 && isSkipBeginScreen; i++)
        {
            yield return null;
        }
        isSkipBeginScreen = false;
        _StartGame();
    }

    private void _StartGame()
    {
        stateGame = StateGame.GAME;
        Time.timeScale = 1f;
        if (Reference.gui != null)
        {
            _TryDeactivate(GameState.ChoosePrototypeScreen.ToString());
            _TryDeactivate(GameState.BeginScreen.ToString());
            _TryDeactivate(GameState.MultiplayerCoopScreen.ToString());
            _TryDeactivate(GameState.MultiplayerWaitScreen.ToString());
            _TryActivate(GameState.GameScreen.ToString());
            Reference.gui.state = GameState.GameScreen.ToString();
        }
        if (Reference.mess != null)
        {
            Reference.mess.Send(GameEvent.TRY_OR_PREPARE_GAME_MENU_SWITCH);
        }
        _SendSwitch();
        if (Reference.mess != null)
        {
            Reference.mess.Send(GameEvent.START_GAME);
        }
    }

    private void _SendSwitch()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Send(GameEvent.GAME_MENU_SWITCH);
        }
    }

    private void _ShowLoading()
    {
        _TryActivate(GameState.LoadingScreen.ToString());
    }

    private static void _TryActivate(string page)
    {
        if (Reference.gui != null && !Reference.gui.IsActivatePage(page))
        {
            Reference.gui.ActivatePage(page);
        }
    }

    private static void _TryDeactivate(string page)
    {
        if (Reference.gui != null && Reference.gui.IsActivatePage(page))
        {
            Reference.gui.DeactivatePage(page);
        }
    }
    #endregion
}
