/*
 * Tests drive the whole app through Runner by typed command lines. Start launches it on a data
 * folder and waits for the daily bonus answer. Type then sends key, click, frames, partner and
 * network lines in order. Each test asserts on the loaded level, the top GUI page, stored
 * settings, network state and the lines in Runner.Output. Passing an earlier folder back to Start
 * restarts the app on the same saved data, which is how the tests check first-start and restart
 * behaviour. The coop tests set the static network choice back in finally blocks, so it cannot
 * reach a later test's program.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The app flow driven by the start program's typed lines.
public class AppFlowTests
{
    /// <summary>
    /// Returns the data folder it used, so a test can hand it to a second Start and see what the
    /// first run saved.
    /// </summary>
    static string Start(string data = null)
    {
        // A new temporary folder on each call without an argument means every such start is a
        // first start.
        data ??= Directory.CreateTempSubdirectory().FullName;
        Runner.Start(data);
        // The server's answers come back on another thread: wait (in real time) for the daily bonus check.
        Until(() => Runner.Output.Any(l => l.StartsWith("[SocialStorage] FetchDailyBonusDate result")));
        // Ten more frames run before control goes back to the test.
        Runner.Step(10);
        return data;
    }

    /// <summary>
    /// Polls at most 500 times, sleeping 2 ms and stepping one frame each time, so it gives up
    /// after at least a second of sleep (500 × 2 ms) without failing; the caller's assertions then
    /// report the timeout.
    /// </summary>
    static void Until(System.Func<bool> done)
    {
        // done is checked before each pass, so if it already holds no frame is stepped at all.
        for (int i = 0; i < 500 && !done(); i++)
        {
            System.Threading.Thread.Sleep(2);
            Runner.Step(1);
        }
    }

    /// <summary>
    /// Lines run one after another; the app only advances between clicks where a "frames N" line
    /// asks for it.
    /// </summary>
    static void Type(params string[] lines)
    {
        foreach (string line in lines) Runner.Execute(line);
    }

    [Fact]
    public void SinglePlayerGoesThroughTheMenuToTheRun()
    {
        string data = Start();
        // On a first start the daily stats window is on top (as
        // DailyStatsOpenOnlyWhenTheBonusDateChanged asserts), so Escape closes it before the
        // click.
        Type("key Escape", "click StartScreen/singlePlayerButton", "frames 200");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal("GameScreen", Reference.gui.TopActivePage); // first start: the begin screen lets the run start at once
        Assert.False(Reference.storage.isFirstStart);

        // Same folder: isFirstStart is now false, so the begin screen shows this time.
        Start(data);
        Type("click StartScreen/singlePlayerButton", "frames 200");
        Assert.Equal("BeginScreen", Reference.gui.TopActivePage);
        Type("click BeginScreen/*/right/down/runButton", "frames 10");
        Assert.Equal("GameScreen", Reference.gui.TopActivePage);
    }

    [Fact]
    public void AboutGoesBackToStartAndStoryGoesOnToTheGame()
    {
        Start();
        Type("key Escape", "click StartScreen/aboutButton", "frames 5");
        Assert.Equal("About", Application.loadedLevelName);
        Type("click AboutScreen/BackButton", "frames 5");
        Assert.Equal("Start", Application.loadedLevelName);
        Type("click StartScreen/storyButton", "frames 5");
        Assert.Contains(Runner.Output, l => l == "[StoryIntroHandler] Start()");
        Type("frames 30");
        Assert.Equal("Game", Application.loadedLevelName);
    }

    [Fact]
    public void ChosenLanguageIsShownAndKeptAfterRestart()
    {
        // A local function, so each call reads the label's current text rather than a copy taken
        // at the start.
        string Label() => GameObject.Find("StartScreen/singlePlayerButton/Label").GetComponent<UnityEngine.UI.Text>().text;
        string data = Start();
        Type("key Escape", "click StartScreen/languageButton", "frames 5");
        Assert.Equal("LanguageSelectionScreen", Reference.gui.TopActivePage);
        Type("click GUI_Popups/SelectLanguageWindow/Russian", "click GUI_Popups/SelectLanguageWindow/ButtonClose", "frames 30");
        Assert.Equal("StartScreen", Reference.gui.TopActivePage);
        Assert.Null(GameObject.Find("GUI_Popups")); // the closed window's container is gone
        // The label changes at once, without a restart.
        Assert.Equal("Одиночная игра", Label());

        // The language is read back from the saved data of the first run.
        Start(data);
        Assert.Equal("Russian", Reference.storage.activeLanguage);
        Assert.Equal("Одиночная игра", Label());
        Type("click StartScreen/languageButton", "frames 5", "click GUI_Popups/SelectLanguageWindow/English", "frames 5");
        Assert.Equal("Single player", Label());
    }

    [Fact]
    public void EscapeQuitsOnTheStartScreenAndGoesBackElsewhere()
    {
        string data = Start();
        Type("key Escape", "frames 5"); // first start: the daily stats window is on top and closes
        Assert.False(Runner.Quit);
        Assert.DoesNotContain("SocialDailyStatsScreen", Reference.gui.ActivePagesStack);
        Type("click StartScreen/singlePlayerButton", "frames 200"); // the first start skips the begin screen
        // A restart after a played first start, so the begin screen is no longer skipped.
        Start(data);
        // The powerBar click opens a message over the begin screen; the first Escape is meant for
        // that message.
        Type("click StartScreen/singlePlayerButton", "frames 200", "click BeginScreen/BeginScreen/left/up/powerBar", "frames 30", "key Escape", "frames 30");
        Assert.Equal("BeginScreen", Reference.gui.TopActivePage); // Escape closes the message on top, and only it
        Type("key Escape", "frames 10");
        Assert.Equal("Start", Application.loadedLevelName); // the begin screen goes home
        // Escape on the about screen goes back to Start rather than quitting.
        Type("click StartScreen/aboutButton", "frames 5", "key Escape", "frames 5");
        Assert.Equal("Start", Application.loadedLevelName);
        // Only on the start screen itself does Escape quit.
        Type("key Escape");
        Assert.True(Runner.Quit);
        Assert.Contains("Application.Quit", Runner.Output);
    }

    [Fact]
    public void DailyStatsOpenOnlyWhenTheBonusDateChanged()
    {
        string data = Start();
        Assert.Equal("SocialDailyStatsScreen", Reference.gui.TopActivePage);
        // The same folder keeps the same bonus date, so the stats window stays shut.
        Start(data);
        Assert.Equal("StartScreen", Reference.gui.TopActivePage);
    }

    [Fact]
    public void NextLocationGoesThroughTheLocationVideoStraightIntoTheRun()
    {
        Start();
        // The next location is loaded directly, not through a click.
        Reference.app.LoadNext(App.SCENE_GAME);
        Type("frames 3");
        Assert.Contains(Runner.Output, l => l == "[StoryLocationHandler] Start()");
        Type("frames 30");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal("GameScreen", Reference.gui.TopActivePage);
        Assert.False(AppManager.isSkipBeginScreen);
    }

    /// <summary>
    /// LOBBY is the common path prefix of the coop lobby; QUICK_PLAY is a whole typed click line
    /// built on it.
    /// </summary>
    const string LOBBY = "GUI_Begin_Coop/MiddlePanel/";
    const string QUICK_PLAY = "click " + LOBBY + "Player2/RightMenu/ChooseHelpersPanel/PanelOptions/PanelButtons/QuickPlayPanel/BorderQuickPlay/ButtonQuickPlay";

    /// <summary>
    /// Every coop test begins from a fresh first start, with Escape closing the daily stats window
    /// before the multiplayer button.
    /// </summary>
    static void OpenCoopLobby()
    {
        Start();
        Random.InitState(7); // which pieces the network game meets (and whether its clones die) is random
        Type("key Escape", "click StartScreen/multiPlayerButton", "frames 300");
        Assert.Equal("MultiplayerCoopScreen", Reference.gui.TopActivePage);
    }

    [Fact]
    public void CoopQuickMatchWaitsForAPartnerThenBeginsTheNetworkGame()
    {
        try
        {
            OpenCoopLobby();
            Type("click GUI_Begin_Coop/TopPanel/CoopPanel/ButtonInfo", "frames 30");
            Assert.Equal("CoopInfoScreen", Reference.gui.TopActivePage);
            Type("click GUI_Popups/CoopModeInfo/ButtonClose", "frames 30");
            Type("click GUI_Begin_Coop/TopPanel/Right/ToggleSettings", "frames 30"); // the settings panel, kept shut until now, opens
            Assert.Single(GameObject.Find("GUI_Begin_Coop/TopPanel/Right/ToggleSettings").GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers,
                e => e.eventID == UnityEngine.EventSystems.EventTriggerType.PointerDown); // one click, one handler
            Type(QUICK_PLAY, "frames 30", "click " + LOBBY + "Player1/SkillsPanel/ColorPanel/Color", "frames 30");
            Assert.Equal("SelectColorScreen", Reference.gui.TopActivePage);
            Type("click GUI_Popups/SelectColorWindow/Content/Color1", "frames 60");
            Assert.Equal(SelectColorScreen.playerColors[1], Reference.net.local.Value.color);
            Type("click " + LOBBY + "Player1/SkillsPanel/ColorPanel/Color", "frames 2", "click GUI_Popups/SelectColorWindow/Content/Color0", "frames 60");
            Assert.Equal("MultiplayerCoopScreen", Reference.gui.TopActivePage); // chosen while the window still came in: it closes all the same
            Assert.Equal(SelectColorScreen.playerColors[0], Reference.net.local.Value.color);
            Type("click " + LOBBY + "Player1/BottomPanel/Panel/ButtonReadyBorder/ButtonReady", "frames 100");
            Assert.True(PhotonNetwork.inRoom); // no room to join: a room of its own, as master client
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.True(Reference.net.local.Value.isReady);
            Assert.Single(Reference.net.players); // alone, the lobby waits
            Assert.Equal("MultiplayerCoopScreen", Reference.gui.TopActivePage);

            // The partner lines set the other player's state: first present at level 2, then
            // ready.
            Type("partner actual=true level=2", "frames 10", "partner isReady=true", "frames 30");
            Assert.Equal(2, Reference.net.players.Count);
            Assert.True(Reference.net.isReady);
            Assert.Equal("GameScreen", Reference.gui.TopActivePage); // both ready: the network game loads, paused
            // The game waits paused at time scale 0 until both sides have loaded.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Reference.net.local.Value.isLoadedChunk); // its floors are ready: it waits for the partner's

            Type("partner isChunk=true isLoaded=true", "frames 60"); // the partner has loaded too: _BeginGame to all
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Reference.net.local.Value.isLoadedAndWaitOther);
            Assert.NotEmpty(Persona.instCounter);
            Assert.All(Persona.instCounter, p => Assert.Contains(p.GetComponent<PersonaNetworkProxy>(), PersonaNetworkProxy.insts));

            Type("partner leave", "frames 150"); // its popup, then the lobby again
            Assert.Contains(Runner.Output, l => l.StartsWith("[PopupMessage] Hidden: PopupMessageData object: [name=Coop_Player2DisconnectedMessage"));
            Assert.Equal("MultiplayerCoopScreen", Reference.gui.TopActivePage);
            // No line beginning with "Exception" was logged during the whole flow.
            Assert.DoesNotContain(Runner.Output, l => l.StartsWith("Exception"));
        }
        finally
        {
            NetworkManager.isStaticSelectNetwork = false; // the choice is static and would outlive this test's program
        }
    }

    /// <summary>Quick play makes a new room as master; a partner joins and is ready; the lobby waits for this
    /// player's ready, then the network game begins and runs.</summary>
    static void PlayCoopGame(string oldRoom)
    {
        Type(QUICK_PLAY, "frames 30", "partner actual=true level=2", "partner isReady=true", "frames 30");
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.NotEqual(oldRoom, PhotonNetwork.room.name);
        Assert.Equal("MultiplayerCoopScreen", Reference.gui.TopActivePage);
        Type("click " + LOBBY + "Player1/BottomPanel/Panel/ButtonReadyBorder/ButtonReady", "frames 30", "partner isChunk=true isLoaded=true", "frames 100");
        Assert.Equal("GameScreen", Reference.gui.TopActivePage);
        Assert.NotEqual(0f, Time.timeScale); // it runs (slowed when all clones have died)
    }

    [Fact]
    public void CoopAgainAfterAGameAndHomeBeginsASecondNetworkGameInANewRoom()
    {
        try
        {
            OpenCoopLobby();
            PlayCoopGame(null);
            // Kept so that the second game can be checked to be in a different room.
            string room = PhotonNetwork.room.name;
            // Pause, restart and confirm lead back to the coop lobby, from which Home goes to the
            // start screen.
            Type("click GameScreen/PauseButton", "frames 30", "click PauseScreen/PlayButton/restartButton", "click RestartMessageScreen/*/window/okButton", "frames 100");
            Type("click GUI_Begin_Coop/TopPanel/Left/ButtonHome", "frames 100", "click StartScreen/multiPlayerButton", "frames 300");
            PlayCoopGame(room);
            Assert.DoesNotContain(Runner.Output, l => l.StartsWith("Exception"));
        }
        finally
        {
            NetworkManager.isStaticSelectNetwork = false;
        }
    }

    [Fact]
    public void CoopWifiChoiceJoinsTheRoomOfTheAccessPointAndListsNoOtherPlayer()
    {
        try
        {
            OpenCoopLobby();
            Type("click " + LOBBY + "Player2/RightMenu/ChooseHelpersPanel/PanelOptions/PanelButtons/PlayWithFriendsPanel/PanelButtons/WiFiPlayPanel/ButtonLanPlay", "frames 60");
            Assert.True(Reference.net.isModeLocal);
            // The room is named after the access point's bssid with its colons taken out, for
            // example "aa:bb" becomes "aabb".
            Assert.Equal(ZenmeNix.AndroidTools.GetWifiInfo().bssid.Replace(":", ""), PhotonNetwork.room.name);
            Assert.Equal("SelectPlayerWifiMessageScreen", Reference.gui.TopActivePage);
            // Only the local player is listed; no other player is on this access point.
            Assert.Single(Reference.net.players);
        }
        finally
        {
            NetworkManager.isStaticSelectNetwork = false;
        }
    }

    [Fact]
    public void CoopConnectionThatFailsShowsTheErrorAndReloadsTheLobby()
    {
        try
        {
            OpenCoopLobby();
            // The network is switched off before quick play, so the connection fails.
            Type("network off", QUICK_PLAY, "frames 30");
            Assert.False(PhotonNetwork.connected);
            Assert.Equal("HelpersMessageScreen", Reference.gui.TopActivePage);
            // The error screen keeps the game paused.
            Assert.Equal(0f, Time.timeScale);
            // The network comes back before the error is closed, so the lobby that reloads can
            // connect.
            Type("network on", "click HelpersMessageScreen/*/window/closeButton", "frames 200");
            Assert.Contains(Runner.Output, l => l == "[AppManager] Load Game (MENU)");
            Assert.Equal("MultiplayerCoopScreen", Reference.gui.TopActivePage);
            Assert.DoesNotContain(Runner.Output, l => l.StartsWith("Exception"));
        }
        finally
        {
            NetworkManager.isStaticSelectNetwork = false;
            // The reachability setting is static as well and is set back here, so the next program
            // starts with a network.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
