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
    }

    /// <summary>The bootstrap scene: TextureMipmap sets the texture quality and loads the start scene.</summary>
    static void Init()
    {
        Root("Init", typeof(TextureMipmap)).GetComponent<TextureMipmap>().nextLevel = "Start";
    }

    /// <summary>The start menu: the uGUI start screen (its buttons are placeholders) over the GUI, where
    /// AppManager opens the StartScreen page.</summary>
    static void Start()
    {
        Common();
        Root("StartScreen", typeof(StartScreenManager));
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
        Root("_Reference", typeof(Reference), typeof(MessageManager), typeof(StorageProperty),
            typeof(AchievementManager), typeof(Sprites), typeof(PoolManager));
        Root("_Audio", typeof(AudioManager));
        GameObject system = new GameObject("___System");
        GameObject camera = new GameObject("CameraUniSWF", typeof(Camera), typeof(MovieClipOverlayCameraBehaviour));
        camera.transform.parent = system.transform;
        Root("_Network", typeof(PhotonView), typeof(GameNetworkManager));
        if (UnityEngine.Object.FindObjectOfType<AppManager>() == null) Root("_App", typeof(AppManager));
        return Root("_GUI", typeof(GUIManager), typeof(Sounds)).GetComponent<GUIManager>();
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
