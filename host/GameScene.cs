// The "Game" scene set-up: the location where the menu (begin screen) and the run are played, and the
// prefabs it uses (clone, effects, floors, traps, biomass, start place with the arsenal, end place with
// the elevator, the run's popup windows). The art is not here; no game logic.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Location scenes: the start location and a second one that the elevator leads to.</summary>
    public static readonly string[] LOCATIONS = { App.SCENE_GAME, "Location2" };

    static partial void RegisterGame()
    {
        foreach (string location in LOCATIONS) EngineHost.RegisterScene(location, Game);
        GamePrefabs();
        // The popup windows of the run (elevator, arsenal, revive) go into the common popups prefab.
        EngineHost.RegisterPrefab("UGUI/GUI_Popups", PopupsWithRunWindows);
        EngineHost.RegisterPrefab("GUI_Popups", PopupsWithRunWindows);
        EngineHost.RegisterPrefab("UGUI/GUI_Objectives", Objectives);
        EngineHost.RegisterPrefab("UGUI/GUI_Begin_Coop", BeginCoop);
    }

    /// <summary>The co-op lobby (blank art; its parts are made when the page looks them up) with its settings panel.</summary>
    static GameObject BeginCoop()
    {
        GameObject go = Blank("GUI_Begin_Coop", null);
        BeginScreenSettingsPanel settings = go.transform.Find("TopPanel/Right/SettingsPanel").gameObject.AddComponent<BeginScreenSettingsPanel>();
        settings.settingsButton = go.transform.Find("TopPanel/Right/ToggleSettings").GetComponent<UnityEngine.UI.Toggle>();
        settings.musicButton = settings.transform.Find("musicButton").GetComponent<UnityEngine.UI.Toggle>();
        settings.soundButton = settings.transform.Find("soundButton").GetComponent<UnityEngine.UI.Toggle>();
        settings.feedbackButton = settings.transform.Find("feedbackButton").GetComponent<UnityEngine.UI.Button>();
        return go;
    }

    /// <summary>The start location: the GUI objects of every scene, the run's managers, the camera that
    /// follows the clones, the level and the generation of floors and traps.</summary>
    static void Game()
    {
        Physics2D.gravity = new Vector2(0f, -1500f); // the world is in pixels
        Common();
        GameObject reference = GameObject.Find("_Reference");
        Data(reference.AddComponent<LevelNetworkManager>());
        Data(reference.AddComponent<InputManager>());
        Data(reference.AddComponent<ObjectivesManager>());
        Data(reference.AddComponent<AdsManager>());
        GameObject network = GameObject.Find("_Network");
        Data(network.AddComponent<BridgeNetworkManager>());
        Reference.storage.GetGameItemDetail("addClone").prefab = Resources.Load<GameObject>("Network/Persona");
        foreach (string name in new[] { "bomb", "gun" }) Reference.storage.GetGameItemDetail(name).prefab = Resources.Load<GameObject>("Items/" + name);

        GameObject camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<tk2dCamera>();
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = App.TARGET_SCREEN.y / 2f; // the view of the toolkit camera: the game's target screen in world units
        camera.transform.position = new Vector3(0f, 0f, -1000f);
        Data(camera.AddComponent<CameraFollow>());
        Root("CameraFront", typeof(Camera), typeof(CameraFront));
        Root("_Services", typeof(ShopEventsHandler), typeof(SocialEventsHandler), typeof(RemindersManager), typeof(Parse.ParseInitializeBehaviour));

        GameObject level = Root("Level", typeof(Sounds), typeof(LevelManager));
        LevelManager manager = level.GetComponent<LevelManager>();
        manager.effectExpa = Effect("effectExpa");
        manager.effectLevelup = Effect("effectLevelup");
        manager.effectCurePersona = Effect("effectCurePersona");
        manager.effectShield = Effect("effectShield");
        manager.plExpaZone = Resources.Load<GameObject>("Effects/ExpaZone").GetComponent<PoolObject>();

        GameObject generation = new GameObject("Generation");
        GameObject floor = new GameObject("Floor");
        floor.transform.SetParent(generation.transform, false);
        FloorNetStreamGeneration stream = Data(floor.AddComponent<FloorNetStreamGeneration>());
        stream.setting.containerPrefab = Resources.Load<GameObject>("Gen/Container").GetComponent<PoolObject>();
        GenerationObject start = Piece("Gen/StartPlace"), floor0S = Piece("Gen/Floor0S"), floor0 = Piece("Gen/Floor0"), box = Piece("Gen/Trap2"),
            biomassa = Piece("Gen/Biomassa"), end = Piece("Gen/EndPlace");
        // Index 0 starts the run, index 1 is used while a bonus or record place is due (the stream's rule), the
        // others are picked by chance; each group holds the floors its pieces' rules ask for by name.
        GenerationObjectGroup[] special = SpecialPlacesGroups();
        stream.setting.prefabs = new[]
        {
            special[0],
            special[1],
            new GenerationObjectGroup { name = "Floors", chance = 3, prefabs = new[] { floor0S, floor0, box, biomassa, Piece("Gen/Trap1") } },
            new GenerationObjectGroup { name = "Elevator", chance = 1, prefabs = new[] { floor0S, end } },
            special[2],
        }.Concat(FloorTrapsGroups()).Concat(CeilingTrapsGroups()).Concat(MonsterTrapsGroups()).ToArray();
        // The traps come in as the run gets harder (GenerationObject.difficult); the box is there from the start.
        foreach ((string path, float difficult) in new[]
        {
            ("Gen/Trap1", 2f), ("Gen/Trap5", 2f), ("Gen/Trap17", 2f), ("Gen/Trap8", 2f), ("Gen/Trap24", 2f),
            ("Gen/Trap18", 3f), ("Gen/Trap20", 3f), ("Gen/Trap22", 3f), ("Gen/Trap16", 3f), ("Gen/Trap29Up", 3f), ("Gen/Trap29Down", 3f),
            ("Gen/Trap23", 4f), ("Gen/Trap26", 4f), ("Gen/Trap27", 4f), ("Gen/Trap14", 4f), ("Gen/Trap0", 4f), ("Gen/Trap9", 4f),
            ("Gen/Trap19", 5f), ("Gen/StandDron", 5f), ("Gen/Trap6", 5f), ("Gen/Trap7", 5f), ("Gen/Trap12", 5f), ("Gen/Trap11", 5f),
        })
            Piece(path).difficult = difficult;
        SpecialPlacesBackground(generation);
        Data(generation.AddComponent<GenerationManager>());

        // The begin screen's uGUI parts: the weapon slot (it reads Reference.level on waking) and the
        // invite offer panel; their art is blank.
        GameObject weapon = Blank("BeginScreenWeapon", null);
        BeginScreenWeaponItem item = weapon.AddComponent<BeginScreenWeaponItem>();
        item.damage = weapon.transform.Find("DamagePanel/Value").GetComponent<UnityEngine.UI.Text>();
        item.ammo = weapon.transform.Find("AmmoPanel/Value").GetComponent<UnityEngine.UI.Text>();
        Blank("InviteFriendsOffer", null).AddComponent<InviteFriendsOffer>();
    }

    /// <summary>The objectives window: a blank row per current objective (the page takes row i for objective i).</summary>
    static GameObject Objectives()
    {
        GameObject go = Blank("GUI_Objectives", null);
        Transform rows = go.transform.Find("ObjectivesWindow/Container/Content/ScrollPanel/TableBodyScroll");
        for (int i = 0; i < 3; i++) Blank(i.ToString(), rows);
        return go;
    }

    static GenerationObject Piece(string path)
    {
        return Resources.Load<GameObject>(path).GetComponent<GenerationObject>();
    }

    static SpawnEffect Effect(string name)
    {
        return Resources.Load<GameObject>("Effects/" + name).GetComponent<SpawnEffect>();
    }

    /// <summary>The prefabs of the Game scene, loaded by path (Resources.Load) by the set-up and the game.</summary>
    static void GamePrefabs()
    {
        foreach (string name in new[] { "effectExpa", "effectLevelup", "effectCurePersona", "effectShield" })
        {
            string effect = name;
            EngineHost.RegisterPrefab("Effects/" + effect, () => new GameObject(effect, typeof(SpawnEffect),
                effect == "effectExpa" ? typeof(MoveToScreenPosition) : typeof(SnapTransform)));
        }
        EngineHost.RegisterPrefab("Effects/effectBlood", () => new GameObject("effectBlood", typeof(SpawnEffect)));
        EngineHost.RegisterPrefab("Effects/PersonaDie", () =>
        {
            GameObject go = new GameObject("PersonaDie", typeof(PersonaDie));
            Child(go, "SkeletonSprite").AddComponent<Spine.Unity.SkeletonAnimation>();
            return go;
        });
        EngineHost.RegisterPrefab("Effects/ExpaZone", () =>
        {
            GameObject go = new GameObject("ExpaZone", typeof(ExpaZone));
            BoxCollider2D zone = go.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(20f, 100000f); // it spawns at y = 0: the zone reaches the clones at any height
            return go;
        });
        SpecialPlacesPrefabs();
        FloorTrapsPrefabs();
        CeilingTrapsPrefabs();
        MonsterTrapsPrefabs();
        EngineHost.RegisterPrefab("Network/Persona", Persona);
        EngineHost.RegisterPrefab("Gen/Container", () => new GameObject("Container", typeof(PoolObject)));
        EngineHost.RegisterPrefab("Gen/Floor0S", () => Floor<FloorGeneration>("Floor0S", 256f, 256f));
        EngineHost.RegisterPrefab("Gen/Floor0", () => Floor<FloorGeneration>("Floor0", 512f, 256f));
        EngineHost.RegisterPrefab("Gen/StartPlace", StartPlace);
        EngineHost.RegisterPrefab("Gen/Biomassa", Biomassa);
        EngineHost.RegisterPrefab("Gen/EndPlace", EndPlace);
        EngineHost.RegisterPrefab("Gen/Trap1", () =>
        {
            GameObject go = Floor<FloorTrapGeneration>("Trap1", 512f, 256f);
            go.AddComponent<Sounds>();
            // The conveyor slows the clones on it while it runs; a touch switches it off and on.
            GameObject zone = Child(go, "_Zone");
            zone.transform.localPosition = new Vector3(0f, 228f, 0f);
            zone.AddComponent<TurboZone>();
            BoxCollider2D box = zone.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(512f, 200f);
            Child(go, "AnimSprite").AddComponent<tk2dSpriteAnimator>();
            go.AddComponent<Trap_1_Conveyor>();
            TouchZone(go, 512f, 256f);
            return go;
        });
        EngineHost.RegisterPrefab("Gen/Trap2", () =>
        {
            GameObject go = Floor<FloorTrapGeneration>("Trap2", 256f, 256f);
            go.GetComponent<FloorTrapGeneration>().nameId = "Trap_2_Box"; // the name other pieces' rules look for
            go.AddComponent<Sounds>();
            // The box hangs over the way and squashes a clone that runs into it; a touch on it (its
            // "_Collider" part) drops it into the floor, and the solved box is no longer touchable.
            GameObject zone = Child(go, "_Zone/Box");
            zone.transform.localPosition = new Vector3(0f, 228f, 0f);
            DamageZone squash = zone.AddComponent<DamageZone>();
            squash.timeType = DamageZone.DamageTimeType.DIE;
            squash.effectType = DamageZone.EffectType.SQUASHED;
            Trigger(zone, new Vector2(200f, 200f), Vector2.zero);
            go.AddComponent<Trap_2_Box>().xyzOffset = new Vector3(0f, -250f, 0f);
            TouchZone(Child(go, "_Collider"), 256f, 256f);
            return go;
        });
    }

    /// <summary>A biomass pickup lying on a floor: collected when touched (or by the magnet).</summary>
    static GameObject Biomassa()
    {
        GameObject go = new GameObject("Biomassa");
        BiomassaGeneration piece = Place<BiomassaGeneration>(go, "BiomassaOn", "Biomassa", 128f, 128f);
        piece.type = BiomassaGeneration.Type.FLOOR_TOP;
        piece.biomassaCount = 1;
        Trigger(go, new Vector2(128f, 128f), Vector2.zero);
        go.AddComponent<Sounds>();
        Child(go, "Sprite").AddComponent<tk2dSpriteAnimator>();
        go.AddComponent<Biomass>().count = 5;
        TouchZone(go, 128f, 128f);
        return go;
    }

    /// <summary>The clone: body, floor and look-ahead sensors, life bars, skeleton and its network view.</summary>
    static GameObject Persona()
    {
        GameObject go = new GameObject("Persona");
        go.layer = LayerMask.NameToLayer("Persona");
        go.AddComponent<Rigidbody2D>();
        BoxCollider2D body = go.AddComponent<BoxCollider2D>();
        body.size = new Vector2(100f, 200f);
        body.offset = new Vector2(0f, 100f);
        go.AddComponent<Sounds>();
        foreach (string name in new[] { "TriggerFloor0", "TriggerFloor1" })
        {
            GameObject sensor = Child(go, "Body/" + name);
            Sensor(sensor, new Vector2(0f, -20f));
            sensor.transform.localPosition = new Vector3(name == "TriggerFloor0" ? -30f : 30f, 5f, 0f);
        }
        GameObject ahead = Child(go, "Body/TriggerSeeDown");
        Sensor(ahead, new Vector2(150f, 0f));
        ahead.transform.localPosition = new Vector3(0f, 60f, 0f);
        Child(go, "Body/LifeBarFront").AddComponent<tk2dClippedSprite>();
        Child(go, "Body/LifeBarFront2").AddComponent<tk2dClippedSprite>();
        Child(go, "Body/SkeletonSprite").AddComponent<Spine.Unity.SkeletonAnimation>();
        Persona persona = go.AddComponent<Persona>();
        persona.personaDie = Resources.Load<GameObject>("Effects/PersonaDie"); // the body left where it dies
        persona.effectBlood = Effect("effectBlood");
        go.AddComponent<PhotonView>();
        go.AddComponent<PhotonTransformView>();
        go.AddComponent<PersonaNetworkProxy>(); // the clone's network side (it removes itself outside a network game)
        return go;
    }

    static void Sensor(GameObject go, Vector2 direction)
    {
        CounterCollision sensor = go.AddComponent<CounterCollision>();
        sensor.layers = new[] { "Jump", "JumpClimb" };
        sensor.direction = direction;
        sensor.delay = 1;
    }

    /// <summary>The start place: the lift that brings the clones down, with its two stops.</summary>
    static GameObject StartPlace()
    {
        GameObject go = Floor<StartPlaceGeneration>("StartPlace", 512f, 256f);
        go.AddComponent<Sounds>();
        Child(go, "Elevator/_Stop").transform.localPosition = new Vector3(0f, 128f, 0f);
        GameObject upper = new GameObject("_Stop");
        upper.transform.SetParent(Child(go, "Elevator").transform, false);
        upper.transform.localPosition = new Vector3(0f, 400f, 0f);
        Child(go, "Elevator/_Move/Persona").transform.localPosition = new Vector3(0f, 20f, 0f);
        go.AddComponent<StartPlaceSewage>();
        // The weapon depot stands by the start lift.
        GameObject arsenal = Child(go, "Arsenal");
        arsenal.transform.localPosition = new Vector3(-160f, 228f, 0f);
        arsenal.AddComponent<Sounds>();
        arsenal.AddComponent<Arsenal>();
        TouchZone(arsenal, 160f, 200f);
        return go;
    }

    /// <summary>The end place: the elevator to the other locations, its cabin between two stops.</summary>
    static GameObject EndPlace()
    {
        GameObject go = Floor<EndPlaceGeneration>("EndPlace", 512f, 256f);
        go.AddComponent<Sounds>();
        Child(go, "Elevator/_Stop").transform.localPosition = new Vector3(0f, 128f, 0f);
        GameObject upper = new GameObject("_Stop");
        upper.transform.SetParent(Child(go, "Elevator").transform, false);
        upper.transform.localPosition = new Vector3(0f, 600f, 0f);
        Child(go, "Elevator/_Move");
        Child(go, "Elevator/EndZone");
        Child(go, "Elevator/ExitSign");
        go.AddComponent<EndPlace>();
        TouchZone(go, 512f, 512f);
        return go;
    }

    /// <summary>The popups prefab of every scene with the windows of the run filled in: the elevator's
    /// level choice, the arsenal (and its side panel), the clone revive.</summary>
    static GameObject PopupsWithRunWindows()
    {
        GameObject go = Popups();
        SelectLevelWindow(Window(go, "SelectLevelWindow"));
        ArsenalWindow(Window(go, "ArsenalWindow"));
        ArsenalWindow(Window(go, "ArsenalSidePanelWindow"));
        Child(Window(go, "ArsenalSidePanelWindow"), "ContentPanels/RightPanel/PanelTimer/Text").AddComponent<UnityEngine.UI.Text>();
        CloneRecoveryWindow(Window(go, "CloneRecoveryWindow"));
        foreach (string name in new[] { "InviteTerms", "RewardBonusWindow" })
            if (go.transform.Cast<Transform>().All(child => child.name != name)) Blank(name, go.transform);
        return go;
    }

    /// <summary>The window of the popups prefab by name (made when missing).</summary>
    static GameObject Window(GameObject popups, string name)
    {
        foreach (Transform child in popups.transform) if (child.name == name) return child.gameObject;
        GameObject go = new GameObject(name);
        go.transform.SetParent(popups.transform, false);
        return go;
    }

    static T Ui<T>(GameObject parent, string path) where T : Component
    {
        GameObject go = Child(parent, path);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>The elevator's window: a button per location (locked below its level), the fee and its
    /// button, the ad choice and the close button.</summary>
    static void SelectLevelWindow(GameObject window)
    {
        Ui<UnityEngine.UI.Button>(window, "ButtonClose");
        Child(window, "BottomPanelMove/LabelTransportFee");
        GameObject move = Ui<UnityEngine.UI.Button>(window, "BottomPanelMove/ButtonMove").gameObject;
        Child(move, "Icons/Go");
        Child(move, "Icons/Fee");
        Ui<UnityEngine.UI.Text>(move, "Label");
        Ui<UnityEngine.UI.Button>(window, "BottomPanelMove/ButtonMoveAd");
        Ui<UnityEngine.UI.Text>(window, "PanelCurrentLevel/Panel/Text");
        foreach (string location in LOCATIONS)
        {
            GameObject item = Child(window, "Levels/" + location);
            item.AddComponent<UnityEngine.UI.Toggle>();
            ElevatorButton button = item.AddComponent<ElevatorButton>();
            button.levelToGo = location;
            button.youAreHere = Child(item, "YouAreHere");
            button.levelRequired = Child(item, "LevelRequired");
            Ui<UnityEngine.UI.Text>(button.levelRequired, "Text").text = "Level";
            button.levelFloorNumber = Ui<UnityEngine.UI.Text>(item, "Number");
            button.levelFloorNumber.text = (Array.IndexOf(LOCATIONS, location) + 1).ToString();
        }
    }

    /// <summary>The arsenal's window: a list with one ammunition button (the template the screen copies
    /// for every weapon owned) and the close button.</summary>
    static void ArsenalWindow(GameObject window)
    {
        Ui<UnityEngine.UI.Button>(window, "ButtonClose");
        GameObject item = Child(window, "ContentPanels/RightPanel/ScrollRect/ScrollContent/AmmoButton");
        item.AddComponent<UnityEngine.UI.Button>();
        ArsenalAmmoButton button = item.AddComponent<ArsenalAmmoButton>();
        button.weaponIcon = Ui<UnityEngine.UI.Image>(item, "WeaponIcon");
        button.ammoIcon = Ui<UnityEngine.UI.Image>(item, "AmmoIcon");
        button.ammoClip = Ui<UnityEngine.UI.Text>(item, "Clip");
        button.ammoCost = Ui<UnityEngine.UI.Text>(item, "Cost");
        button.checkmark = Child(item, "Checkmark");
    }

    /// <summary>The revive window: pay for a clone, watch an ad for one, or (network) spectate.</summary>
    static void CloneRecoveryWindow(GameObject window)
    {
        RecoveryPersonaScreenManager manager = window.AddComponent<RecoveryPersonaScreenManager>();
        manager.cloneButton = Ui<UnityEngine.UI.Button>(window, "Clone/Button");
        manager.biomassLabel = Ui<UnityEngine.UI.Text>(window, "Clone/Cost");
        manager.advertButton = Ui<UnityEngine.UI.Button>(window, "Advert/Button");
        manager.timesLeftlabel = Ui<UnityEngine.UI.Text>(window, "Advert/TimesLeft");
        manager.spectateButton = Ui<UnityEngine.UI.Button>(window, "Spectate/Button");
    }

    /// <summary>The generation rule of a piece: its names, chance 1, and bounds (and render bounds) of the size,
    /// centred centreY above the pivot.</summary>
    static T Place<T>(GameObject go, string nameId, string groupId, float width, float height, float centreY = 0f) where T : GenerationObject
    {
        T piece = go.AddComponent<T>();
        piece.nameId = nameId;
        piece.groupId = groupId;
        piece.chance = 1;
        piece.bounds = new Bounds(new Vector3(0f, centreY, 0f), new Vector3(width, height, 0f));
        piece.renderBounds = piece.bounds;
        return piece;
    }

    /// <summary>A trigger box of the object (a zone that does not carry the clones).</summary>
    static BoxCollider2D Trigger(GameObject go, Vector2 size, Vector2 offset)
    {
        BoxCollider2D zone = go.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.size = size;
        zone.offset = offset;
        return zone;
    }

    /// <summary>A generated piece standing on the floor layer, its bounds the size of its collider.</summary>
    static GameObject Floor<T>(string nameId, float width, float height) where T : GenerationObject
    {
        GameObject go = new GameObject(nameId);
        go.layer = LayerMask.NameToLayer("JumpClimb");
        T piece = Place<T>(go, nameId, "Floor", width, height);
        piece.altGroupId = "SnapFloor";
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        FloorGeneration level = piece as FloorGeneration;
        if (level != null) level.isSwitchOffDeltaHeight = true; // level floors: the stand-in's plain physics has no climbing onto a step
        return go;
    }

    /// <summary>The part of a trap that a finger touches (layer Touchable, a trigger).</summary>
    static GameObject TouchZone(GameObject parent, float width, float height)
    {
        GameObject go = Child(parent, "Touch");
        go.layer = LayerMask.NameToLayer("Touchable");
        Trap trap = parent.GetComponentInParent<Trap>();
        if (trap != null) trap.touchable = go.AddComponent<Touchable>();
        else go.AddComponent<Touchable>();
        Trigger(go, new Vector2(width, height), Vector2.zero);
        return go;
    }

    /// <summary>The child at the path, made where missing.</summary>
    static GameObject Child(GameObject parent, string path)
    {
        Transform current = parent.transform;
        foreach (string name in path.Split('/'))
        {
            Transform next = current.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(current, false);
            }
            current = next;
        }
        return current.gameObject;
    }
}
