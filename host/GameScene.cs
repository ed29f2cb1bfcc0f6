// The "Game" scene set-up: the location where the menu (begin screen) and the run are played, and the
// prefabs it uses (clone, effects, floors, traps, start place). The art is not here; no game logic.
using System;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The start location: the GUI objects of every scene, the run's managers, the camera that
    /// follows the clones, the level and the generation of floors and traps.</summary>
    static void Game()
    {
        GamePrefabs();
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

        GameObject camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<tk2dCamera>();
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = Screen.height / 2f;
        camera.transform.position = new Vector3(0f, 0f, -1000f);
        Data(camera.AddComponent<CameraFollow>());
        Root("CameraFront", typeof(CameraFront));

        GameObject level = Root("Level", typeof(Sounds), typeof(LevelManager));
        LevelManager manager = level.GetComponent<LevelManager>();
        manager.effectExpa = Effect("effectExpa", typeof(MoveToScreenPosition));
        manager.effectLevelup = Effect("effectLevelup", typeof(SnapTransform));
        manager.effectCurePersona = Effect("effectCurePersona", typeof(SnapTransform));
        manager.effectShield = Effect("effectShield", typeof(SnapTransform));
        manager.plExpaZone = Resources.Load<GameObject>("Effects/ExpaZone").GetComponent<PoolObject>();

        GameObject generation = new GameObject("Generation");
        GameObject floor = new GameObject("Floor");
        floor.transform.SetParent(generation.transform, false);
        FloorNetStreamGeneration stream = Data(floor.AddComponent<FloorNetStreamGeneration>());
        stream.setting.containerPrefab = Resources.Load<GameObject>("Gen/Container").GetComponent<PoolObject>();
        GenerationObject start = Piece("Gen/StartPlace"), floor0S = Piece("Gen/Floor0S"), floor0 = Piece("Gen/Floor0"), box = Piece("Gen/Trap2");
        stream.setting.prefabs = new[]
        {
            new GenerationObjectGroup { name = "Start", chance = 0, prefabs = new[] { start, floor0S } },
            new GenerationObjectGroup { name = "Special", chance = 1, prefabs = new[] { floor0S } },
            new GenerationObjectGroup { name = "Floors", chance = 3, prefabs = new[] { floor0S, floor0, box } },
        };
        Data(generation.AddComponent<GenerationManager>());
    }

    static GenerationObject Piece(string path)
    {
        return Resources.Load<GameObject>(path).GetComponent<GenerationObject>();
    }

    static SpawnEffect Effect(string name, Type mover)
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
        EngineHost.RegisterPrefab("Effects/ExpaZone", () =>
        {
            GameObject go = new GameObject("ExpaZone", typeof(ExpaZone));
            BoxCollider2D zone = go.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(20f, 100000f); // it spawns at y = 0: the zone reaches the clones at any height
            return go;
        });
        EngineHost.RegisterPrefab("Network/Persona", Persona);
        EngineHost.RegisterPrefab("Gen/Container", () => new GameObject("Container", typeof(PoolObject)));
        EngineHost.RegisterPrefab("Gen/Floor0S", () => Floor<FloorGeneration>("Floor0S", 256f, 256f));
        EngineHost.RegisterPrefab("Gen/Floor0", () => Floor<FloorGeneration>("Floor0", 512f, 256f));
        EngineHost.RegisterPrefab("Gen/StartPlace", StartPlace);
        EngineHost.RegisterPrefab("Gen/Trap2", () =>
        {
            GameObject go = Floor<FloorTrapGeneration>("Trap2", 256f, 256f);
            go.AddComponent<Sounds>();
            Child(go, "_Zone");
            Child(go, "_Collider");
            go.AddComponent<Trap_2_Box>().xyzOffset = new Vector3(0f, -200f, 0f);
            TouchZone(go, 256f, 256f);
            return go;
        });
    }

    /// <summary>The clone: body, floor and look-ahead sensors, life bars and skeleton.</summary>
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
        go.AddComponent<Persona>();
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
        return go;
    }

    /// <summary>A generated piece standing on the floor layer, its bounds the size of its collider.</summary>
    static GameObject Floor<T>(string nameId, float width, float height) where T : GenerationObject
    {
        GameObject go = new GameObject(nameId);
        go.layer = LayerMask.NameToLayer("JumpClimb");
        T piece = go.AddComponent<T>();
        piece.nameId = nameId;
        piece.groupId = "Floor";
        piece.altGroupId = "SnapFloor";
        piece.chance = 1;
        piece.bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f));
        piece.renderBounds = piece.bounds;
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    /// <summary>The part of a trap that a finger touches (layer Touchable, a trigger).</summary>
    static GameObject TouchZone(GameObject parent, float width, float height)
    {
        GameObject go = Child(parent, "Touch");
        go.layer = LayerMask.NameToLayer("Touchable");
        go.AddComponent<Touchable>();
        BoxCollider2D zone = go.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.size = new Vector2(width, height);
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
