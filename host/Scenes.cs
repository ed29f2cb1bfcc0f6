// The scene set-ups: the root objects and components each scene of the game holds (its art is not here).
using System;
using System.IO;
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene(Runner.FIRST_SCENE, Init);
        EngineHost.RegisterScene(App.SCENE_START, Start);
        EngineHost.RegisterPrefab("UGUI/GUI_Social_DailyStats", DailyStats);
        EngineHost.RegisterPrefab("UGUI/GUI_Popups", Popups);
        EngineHost.RegisterPrefab("GUI_Popups", Popups);
        EngineHost.RegisterPrefab("GUI_Messages", Messages);
        EngineHost.RegisterScene(App.SCENE_ABOUT, About);
        EngineHost.RegisterScene(App.SCENE_STORY, Story);
        EngineHost.RegisterScene(App.SCENE_STORY_LOCATION, StoryLocation);
        RegisterGame();
    }

    /// <summary>Registers the "Game" scene and its prefabs (host/GameScene.cs).</summary>
    static partial void RegisterGame();

    /// <summary>The bootstrap scene: TextureMipmap sets the texture quality and loads the start scene.</summary>
    static void Init()
    {
        Root("Init", typeof(TextureMipmap)).GetComponent<TextureMipmap>().nextLevel = "Start";
    }

    /// <summary>The start menu: the uGUI start screen over the GUI, where AppManager opens the StartScreen page;
    /// its buttons are placeholders but the single-player one, which shows a localized label.</summary>
    static void Start()
    {
        Common();
        StartScreenManager start = Root("StartScreen", typeof(StartScreenManager)).GetComponent<StartScreenManager>();
        start.singlePlayerButton = new GameObject("singlePlayerButton", typeof(UnityEngine.UI.Button), typeof(UnityEngine.EventSystems.EventTrigger)).GetComponent<UnityEngine.UI.Button>();
        start.singlePlayerButton.transform.SetParent(start.transform, false);
        Label(start.singlePlayerButton, "singlePlayer");
        Root("_MusicPlayer", typeof(AudioSource), typeof(Sounds), typeof(MusicPlayer));
        Root("_LevelNetwork", typeof(LevelNetworkManager)); // the StartScreen page's click sets Reference.network
        Root("_Services", typeof(ShopEventsHandler), typeof(SocialEventsHandler), typeof(RemindersManager), typeof(Parse.ParseInitializeBehaviour));
    }

    /// <summary>The about screen: uGUI over the common objects (the music player needs them); its buttons call the handler (as wired in the editor).</summary>
    static void About()
    {
        Common();
        AboutScreenHandler about = Root("AboutScreen", typeof(AboutScreenHandler)).GetComponent<AboutScreenHandler>();
        Button(about, "EulaButton", about.EulaButtonPress);
        Button(about, "TosButton", about.TosButtonPress);
        Button(about, "PolicyButton", about.PolicyButtonPress);
        Button(about, "RateButton", about.RateButtonPress);
        Button(about, "SiteButton", about.SiteButtonPress);
        Button(about, "BackButton", about.BackButtonPress);
    }

    /// <summary>The story intro: the video and its handler, which goes on to the game scene.</summary>
    static void Story()
    {
        Common();
        Root("StoryIntro", typeof(VideoPlayer), typeof(StoryIntroHandler));
    }

    /// <summary>The video between two locations; its handler loads the next location.</summary>
    static void StoryLocation()
    {
        Common();
        Root("StoryLocation", typeof(VideoPlayer), typeof(StoryLocationHandler));
    }

    /// <summary>A uGUI button under the component's object that calls the action when clicked.</summary>
    static void Button(Component parent, string name, UnityEngine.Events.UnityAction action)
    {
        GameObject go = new GameObject(name, typeof(UnityEngine.UI.Button));
        go.transform.SetParent(parent.transform, false);
        go.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(action);
    }

    /// <summary>The daily stats window: its rows are numbered by day, as the page looks them up.</summary>
    static GameObject DailyStats()
    {
        GameObject go = Blank("GUI_Social_DailyStats", null);
        SocialDailyStatsManager manager = go.AddComponent<SocialDailyStatsManager>();
        manager.rowStatsContainer = Blank("RowStats", go.transform).transform;
        manager.rowRewardsContainer = Blank("RowRewards", go.transform).transform;
        for (int i = 0; i < 7; i++)
        {
            Blank(i.ToString(), manager.rowStatsContainer);
            Blank(i.ToString(), manager.rowRewardsContainer);
        }
        return go;
    }

    /// <summary>The popup windows (blank but the language window, which lists a button for each language of the scene's StorageProperty,
    /// and the colour window, a toggle for each of the players' colours).</summary>
    static GameObject Popups()
    {
        GameObject go = Blank("GUI_Popups", null);
        GameObject colorWindow = Blank("SelectColorWindow", go.transform);
        colorWindow.AddComponent<GEAnim>(); // the window moves in and out
        UnityEngine.UI.ToggleGroup colors = Blank("Content", colorWindow.transform).AddComponent<UnityEngine.UI.ToggleGroup>();
        colors.allowSwitchOff = true;
        for (int i = 0; i < SelectColorScreen.playerColors.Length; i++)
        {
            GameObject item = new GameObject("Color" + i, typeof(UnityEngine.UI.Toggle));
            item.transform.SetParent(colors.transform, false);
            item.GetComponent<UnityEngine.UI.Toggle>().group = colors;
            Blank("ColorCircle", Blank("Background", item.transform).transform).AddComponent<UnityEngine.UI.Image>().color = SelectColorScreen.playerColors[i];
        }
        foreach (string name in new[] { "Camera", "InviteTerms", "RewardBonusWindow", "CoopModeInfo", "WiFiPlayers", "UpdateRequiredWindow" })
            Blank(name, go.transform); // the pages pick their window by name
        GameObject window = new GameObject("SelectLanguageWindow", typeof(AnimationFadeInOut));
        window.transform.SetParent(go.transform, false);
        new GameObject("ButtonClose", typeof(UnityEngine.UI.Button)).transform.SetParent(window.transform, false);
        foreach (StorageProperty.LanguageDetail language in Reference.storage.languages)
        {
            GameObject item = new GameObject(language.id, typeof(UnityEngine.UI.Toggle));
            item.transform.SetParent(window.transform, false);
            item.AddComponent<LanguageButton>().languageID = language.id;
        }
        return go;
    }

    /// <summary>The popup messages: the manager, its camera and a popup for each message the game shows, with the header,
    /// title and icon it fills (blank art).</summary>
    static GameObject Messages()
    {
        GameObject go = Blank("GUI_Messages", null);
        go.AddComponent<PopupMessagesManager>();
        Blank("Camera", go.transform);
        foreach (string name in new[] { "RewardMessage", "NewLocationMessage", "NewWeaponMessage", "NewBoosterMessage", "MutantAttackMessage",
            "DronAttackMessage", "Coop_Player2ConnectedBackMessage", "Coop_WaitingForPlayer2Message", "Coop_Player2KilledMessage", "Coop_Player2DisconnectedMessage" })
            Blank(name, go.transform).AddComponent<PopupMessage>(); // its header, title and icon: blank children of those names
        return go;
    }

    /// <summary>A text under the component's object that Localizer fills with the key's phrase.</summary>
    static void Label(Component parent, string key)
    {
        GameObject go = new GameObject("Label", typeof(UnityEngine.UI.Text));
        go.transform.SetParent(parent.transform, false);
        go.AddComponent<Localizer>().key = key;
    }

    /// <summary>A blank object standing in for art that is not here (its missing parts are made when asked for).</summary>
    static GameObject Blank(string name, Transform parent)
    {
        GameObject go = new GameObject(name) { isPlaceholder = true };
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>The objects every GUI scene holds: the locator, messages, saved values, sound, the uniSWF
    /// camera and GUI, the network manager, the pool and the app's flow (AppManager survives loads).</summary>
    static GUIManager Common()
    {
        // The GUI comes first: at a scene change it is destroyed first, while its pages can still reach Reference.
        GUIManager gui = Root("_GUI", typeof(GUIManager), typeof(Sounds)).GetComponent<GUIManager>();
        Root("_Reference", typeof(Reference), typeof(MessageManager), typeof(StorageProperty),
            typeof(AchievementManager), typeof(Sprites), typeof(PoolManager));
        Root("_Audio", typeof(AudioManager));
        GameObject system = new GameObject("___System");
        GameObject camera = new GameObject("CameraUniSWF", typeof(Camera), typeof(MovieClipOverlayCameraBehaviour));
        camera.transform.parent = system.transform;
        Root("_Network", typeof(PhotonView), typeof(GameNetworkManager));
        if (UnityEngine.Object.FindObjectOfType<AppManager>() == null) Root("_App", typeof(AppManager));
        return gui;
    }

    /// <summary>A root object with the given components, each given its saved values from src/Resources/Data.</summary>
    static GameObject Root(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        foreach (Type type in components) Data(go.AddComponent(type));
        return go;
    }

    /// <summary>Applies src/Resources/Data/&lt;Type&gt;.json to the component, as a scene's saved values would be.</summary>
    static T Data<T>(T component) where T : Component
    {
        TextAsset json = Resources.Load<TextAsset>("Data/" + component.GetType().Name);
        if (json != null) JsonUtility.FromJsonOverwrite(json.text, component);
        return component;
    }
}
