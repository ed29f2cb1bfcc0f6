// The traps in and on the floor of the run (hatch, pit, trampoline, bridges, platform, toxic flow, gas pipe): their prefabs and generation groups. No game logic.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Height of the floor top above a floor piece's pivot (floors are 256 px high pieces).</summary>
    const float FT_TOP = 128f;

    /// <summary>The prefabs of the floor traps (and the gap pieces their rules add).</summary>
    static void FloorTrapsPrefabs()
    {
        EngineHost.RegisterPrefab("Gen/Trap6", FtHatch);
        EngineHost.RegisterPrefab("Gen/Trap17", FtPit);
        EngineHost.RegisterPrefab("Effects/effectPitTouch", () => new GameObject("effectPitTouch", typeof(SpawnEffect)));
        EngineHost.RegisterPrefab("Gen/Pit0", () =>
        {
            // A plain gap in the floor (the bridge's rule adds it under the bridge).
            GameObject go = FtGap<FloorGeneration>("Pit0", 512f, "Pit", "SnapFloor");
            FloorGeneration piece = go.GetComponent<FloorGeneration>();
            piece.chance = 0;
            piece.isSwitchOffDeltaHeight = true;
            piece.isNotFirst = true;
            return go;
        });
        EngineHost.RegisterPrefab("Gen/Trap12", FtTrampoline);
        EngineHost.RegisterPrefab("Gen/Trap12Segment", () =>
        {
            // A stretch of the trampoline's gap (0 to 5 follow the trampoline).
            GameObject go = FtGap<FloorStrongTrapGeneration>("Trap_12_TramplineSegment", 256f, "Trap", "StrongSnapFloor");
            FloorStrongTrapGeneration piece = go.GetComponent<FloorStrongTrapGeneration>();
            piece.chance = 0;
            piece.isStrongFloorUse = true;
            return go;
        });
        EngineHost.RegisterPrefab("Gen/Trap8", FtSlideBridge);
        EngineHost.RegisterPrefab("Gen/Trap7", FtBridge);
        EngineHost.RegisterPrefab("Gen/Trap29Up", () => FtPlatform(false));
        EngineHost.RegisterPrefab("Gen/Trap29Down", () => FtPlatform(true));
        EngineHost.RegisterPrefab("Gen/Trap24", FtToxicFlow);
        EngineHost.RegisterPrefab("Gen/Trap11", FtPipeGas);
    }

    /// <summary>The generation groups of the floor traps, each with the pieces its rule adds by nameId
    /// (Floor0, Pit0, the trampoline's segments); none belongs in "Special".</summary>
    static GenerationObjectGroup[] FloorTrapsGroups()
    {
        GenerationObject floor0 = Piece("Gen/Floor0");
        return new[]
        {
            new GenerationObjectGroup { name = "Hatch", chance = 0.25f, prefabs = new[] { Piece("Gen/Trap6"), floor0 } },
            new GenerationObjectGroup { name = "Pit", chance = 0.25f, prefabs = new[] { Piece("Gen/Trap17"), floor0 } },
            new GenerationObjectGroup { name = "Trampoline", chance = 0.25f, prefabs = new[] { Piece("Gen/Trap12"), Piece("Gen/Trap12Segment"), floor0 } },
            new GenerationObjectGroup { name = "SlideBridge", chance = 0.25f, prefabs = new[] { Piece("Gen/Trap8"), floor0 } },
            new GenerationObjectGroup { name = "Bridge", chance = 0.25f, prefabs = new[] { Piece("Gen/Trap7"), Piece("Gen/Pit0"), floor0 } },
            new GenerationObjectGroup { name = "Platform", chance = 0.125f, prefabs = new[] { Piece("Gen/Trap29Up"), Piece("Gen/Trap29Down"), floor0 } },
            new GenerationObjectGroup { name = "ToxicFlow", chance = 0.25f, prefabs = new[] { Piece("Gen/Trap24"), floor0 } },
            new GenerationObjectGroup { name = "PipeGas", chance = 0.25f, prefabs = new[] { Piece("Gen/Trap11"), floor0 } },
        };
    }

    /// <summary>The hatch: a gap in the floor under a trapdoor; a downward swipe on its button lays the
    /// trapdoor flat (the "_Zone" floor), until then agile clones leap the gap and the others fall.</summary>
    static GameObject FtHatch()
    {
        GameObject go = FtGap<FloorStrongTrapGeneration>("Trap_6_Hatch", 384f, "Trap", "StrongSnapFloor");
        go.GetComponent<FloorStrongTrapGeneration>().isAfterGenerateFloor = true;
        go.AddComponent<Sounds>();
        FtSolid(Child(go, "_Zone"), new Vector2(0f, FT_TOP - 20f), new Vector2(384f, 40f));
        GameObject button = Child(go, "Button");
        button.transform.localPosition = new Vector3(0f, FT_TOP + 260f, 0f);
        Child(go, "_SpriteAnim").AddComponent<tk2dSpriteAnimator>();
        FtAgility(go, new Vector3(-192f, FT_TOP, 0f), 384f + 80f);
        go.AddComponent<Trap_6_Hatch>();
        TouchZone(button, 200f, 200f);
        return go;
    }

    /// <summary>The pit: a shallow pit with a monster that jaws a clone that drops in while it waits;
    /// a touch kills it for a while (it wakes after timeRecovery).</summary>
    static GameObject FtPit()
    {
        // Loaded before the pit is built: a load fills the unset fields of the prefabs being built.
        SpawnEffect effectTouch = Resources.Load<GameObject>("Effects/effectPitTouch").GetComponent<SpawnEffect>();
        GameObject go = FtGap<FloorTrapGeneration>("Trap_17_Pit", 512f, "Pit", "SnapFloor", false);
        go.GetComponent<FloorTrapGeneration>().isSwitchOffDeltaHeight = true;
        go.layer = LayerMask.NameToLayer("Trigger");
        go.AddComponent<Sounds>();
        // The pit's mouth: entering it wakes the monster (Trap_17_Pit first, then its DamageZone).
        Trigger(go, new Vector2(400f, 100f), new Vector2(0f, FT_TOP - 70f));
        FtSolid(Child(go, "Bottom"), new Vector2(0f, FT_TOP - 150f - 20f), new Vector2(512f, 40f));
        Child(go, "SkeletonSprite").AddComponent<Spine.Unity.SkeletonAnimation>();
        Trap_17_Pit pit = go.AddComponent<Trap_17_Pit>();
        pit.effectTouch = effectTouch;
        DamageZone jaw = go.AddComponent<DamageZone>();
        jaw.timeType = DamageZone.DamageTimeType.DIE;
        jaw.effectType = DamageZone.EffectType.JAW;
        TouchZone(go, 512f, 256f);
        return go;
    }

    /// <summary>The trampoline: the start of a gap (segments and a floor follow); its trampoline slides
    /// on a rail under the gap as the finger drags it and throws a clone that falls on it.</summary>
    static GameObject FtTrampoline()
    {
        GameObject go = FtGap<FloorStrongTrapTrampolineGeneration>("Trap_12_Trampline", 512f, "Trap", "StrongSnapFloor");
        go.AddComponent<Sounds>();
        GameObject move = Child(go, "_Move");
        move.transform.localPosition = new Vector3(-140f, FT_TOP - 240f, 0f);
        Child(move, "Trampoline").AddComponent<tk2dSpriteAnimator>();
        GameObject zone = Child(move, "TrampolineZone");
        FtTrigger(zone, Vector2.zero, new Vector2(220f, 40f));
        zone.AddComponent<TrampolineZone>().force = new Vector2(0f, 1400f);
        // The far end of the rail: it finds the wall of the floor after the gap.
        GameObject end = Child(go, "_SnapPoint");
        end.transform.localPosition = new Vector3(256f, FT_TOP - 60f, 0f);
        FtSnap(end, Vector2.right);
        go.AddComponent<Trap_12_Trampline>();
        TouchZone(move, 260f, 260f);
        return go;
    }

    /// <summary>The sliding bridge: a gap; a touch slides the bridge out over it (its "_Collider"
    /// grows), agile clones leap the gap before.</summary>
    static GameObject FtSlideBridge()
    {
        GameObject go = FtGap<FloorStrongTrapGeneration>("SlideBridge", 512f, "Trap", "StrongSnapFloor");
        go.GetComponent<FloorStrongTrapGeneration>().isAfterGenerateFloor = true;
        go.AddComponent<Sounds>();
        float y = FT_TOP - 25f;
        FtSolid(Child(go, "_Collider"), Vector2.zero, new Vector2(0f, 50f)).transform.localPosition = new Vector3(0f, y, 0f);
        Child(go, "_Start").transform.localPosition = new Vector3(-256f, y, 0f);
        Child(go, "_End").transform.localPosition = new Vector3(256f, y, 0f);
        GameObject tip = Child(go, "_SampleEnd");
        tip.transform.localPosition = new Vector3(-256f, y, 0f);
        Child(tip, "DetectorZone").transform.localPosition = new Vector3(60f, 100f, 0f);
        Child(tip, "_Sample").AddComponent<tk2dTiledSprite>();
        Child(go, "AnimatedSprite").AddComponent<tk2dSpriteAnimator>();
        FtAgility(go, new Vector3(-256f, FT_TOP, 0f), 512f + 80f);
        go.AddComponent<Trap_8_SlideBridge>();
        TouchZone(go, 512f, 256f);
        return go;
    }

    /// <summary>The bridge: hangs at the top of the chunk over a pit (its rule adds Floor0, Pit0, Floor0);
    /// dragging its button to the far stop drops the block across the pit, between the two cast points
    /// that find the floors at both edges.</summary>
    static GameObject FtBridge()
    {
        GameObject go = new GameObject("Trap_7_Bridge");
        CeilingTrapBridgeGeneration piece = Place<CeilingTrapBridgeGeneration>(go, "Trap_7_Bridge", "Trap", CeilingTrapBridgeGeneration.PIT_WIDTH, 256f);
        piece.renderBounds = new Bounds(new Vector3(0f, -320f, 0f), new Vector3(700f, 900f, 0f));
        go.AddComponent<Sounds>();
        Child(go, "_Point");
        Child(go, "_Zone");
        foreach (float x in new[] { -200f, 200f }) FtNew(go, "_Stop", new Vector3(x, 60f, 0f)); // the button's drag range
        GameObject button = Child(go, "Button");
        button.transform.localPosition = new Vector3(-200f, 60f, 0f);
        // The joint holds the block still (no joints here): a kinematic body that takes the drag's push.
        Rigidbody2D joint = Child(button, "Joint0").AddComponent<Rigidbody2D>();
        joint.isKinematic = true;
        GameObject hang = Child(joint.gameObject, "_Point");
        hang.transform.localPosition = new Vector3(0f, 40f, 0f);
        // The block: flat, so that where it lands its box spans the pit (the stand-in's boxes do not turn).
        GameObject block = FtSolid(Child(joint.gameObject, "Block"), Vector2.zero, new Vector2(600f, 44f));
        block.transform.localPosition = hang.transform.localPosition;
        float edge = CeilingTrapBridgeGeneration.PIT_WIDTH / 2f + 40f;
        foreach (float x in new[] { -edge, edge })
        {
            FtSnap(FtNew(go, "_CastPoint", new Vector3(x, 0f, 0f)), Vector2.down);
        }
        GameObject agility = FtAgility(go, new Vector3(-edge, 0f, 0f), 2f * edge);
        FtSnap(agility, Vector2.down);
        go.AddComponent<Trap_7_Bridge>();
        TouchZone(button, 200f, 200f);
        return go;
    }

    /// <summary>The platform (drones stand on it): at the top of the chunk over floors, or down on two floors.</summary>
    static GameObject FtPlatform(bool isDown)
    {
        GameObject go = new GameObject("Platform");
        PlatformTrapGeneration piece = Place<PlatformTrapGeneration>(go, GenerationObjectNameId.Platform, "Trap", 512f, 64f);
        piece.altGroupId = isDown ? GenerationObjectAltGroupId.PlatformDown : GenerationObjectAltGroupId.PlatformUp;
        piece.isDown = isDown;
        FtSolid(go, Vector2.zero, new Vector2(512f, 64f));
        go.AddComponent<Trap_29_Platform>();
        return go;
    }

    /// <summary>The toxic flow: a stream standing on a floor (its "_SnapFloor" follows the floor below);
    /// a touch on its pipe turns it off and on.</summary>
    static GameObject FtToxicFlow()
    {
        GameObject go = new GameObject("Trap_24_ToxicFlow");
        TopFloorTrapGeneration piece = Place<TopFloorTrapGeneration>(go, "Trap_24_ToxicFlow", "Trap", 192f, 264f); // the pivot is 132 above the floor
        piece.renderBounds = new Bounds(new Vector3(0f, 213f, 0f), new Vector3(256f, 690f, 0f));
        go.AddComponent<Sounds>();
        GameObject floor = Child(go, "_SnapFloor");
        floor.transform.localPosition = new Vector3(0f, -132f, 0f);
        GameObject stream = Child(floor, "ScaleSprite");
        stream.AddComponent<tk2dSprite>();
        GameObject zone = FtTrigger(Child(stream, "DamageZone"), new Vector2(0f, 345f), new Vector2(100f, 690f));
        DamageZone acid = zone.AddComponent<DamageZone>();
        acid.timeType = DamageZone.DamageTimeType.DIE;
        acid.effectType = DamageZone.EffectType.ACID;
        GameObject pipe = Child(go, "Pipe");
        pipe.transform.localPosition = new Vector3(0f, 420f, 0f);
        go.AddComponent<Trap_24_ToxicFlow>();
        TouchZone(pipe, 200f, 260f);
        return go;
    }

    /// <summary>The gas pipe: hangs at the top of the chunk; its gas outlet ("_SnapDown") stands on the
    /// floor below; dragging the hose's nozzle ("_Move/Button") sprays the outlet until it goes out.</summary>
    static GameObject FtPipeGas()
    {
        GameObject go = new GameObject("Trap_11_PipeGas");
        CeilingTrapGeneration piece = Place<CeilingTrapGeneration>(go, "Trap_11_PipeGas", "Trap", 512f, 256f);
        piece.ignoreSlideBridge = true; // the outlet needs a floor under it
        piece.renderBounds = new Bounds(new Vector3(0f, -320f, 0f), new Vector3(900f, 900f, 0f));
        go.AddComponent<Sounds>();
        GameObject hose = Child(go, "_Hose");
        hose.transform.localPosition = new Vector3(0f, 100f, 0f);
        for (int i = 0; i < 6; i++) Child(hose, "Segment" + i);
        hose.AddComponent<PipeController>();
        GameObject move = Child(go, "_Move");
        move.transform.localPosition = new Vector3(30f, -449f, 0f);
        Child(move, "Effect").AddComponent<ParticleSystem>();
        GameObject button = Child(move, "Button");
        button.layer = LayerMask.NameToLayer("Touchable");
        button.AddComponent<BoxCollider2D>().isTrigger = true;
        Touchable touch = button.AddComponent<Touchable>();
        // The outlet: a trigger the nozzle's ray finds (layer Trigger), its effect and its gas zone.
        GameObject outlet = FtTrigger(Child(go, "_SnapDown"), new Vector2(0f, 150f), new Vector2(200f, 300f));
        outlet.transform.localPosition = new Vector3(180f, -300f, 0f);
        FtSnap(outlet, Vector2.down);
        Child(outlet, "Effect").AddComponent<EffectLerp>();
        DamageZone gas = FtTrigger(Child(outlet, "DamageZone"), new Vector2(0f, 150f), new Vector2(160f, 300f)).AddComponent<DamageZone>();
        gas.timeType = DamageZone.DamageTimeType.DIE;
        gas.effectType = DamageZone.EffectType.POISON;
        outlet.AddComponent<TrapPipeSub>().type = TrapPipeSub.TypeSubTrap.GAS;
        go.AddComponent<Trap_11_PipeGas>().touchable = touch;
        return go;
    }

    /// <summary>A floor-level piece that is a gap (no floor of its own), with a deep fall below it (under
    /// the next floors too, for a clone that drifts on while it falls).</summary>
    static GameObject FtGap<T>(string nameId, float width, string groupId, string altGroupId, bool isDeep = true) where T : GenerationObject
    {
        GameObject go = new GameObject(nameId);
        Place<T>(go, nameId, groupId, width, 256f).altGroupId = altGroupId;
        if (!isDeep) return go;
        DamageZone deep = FtTrigger(Child(go, "Deep"), new Vector2(256f, -300f), new Vector2(width + 512f, 120f)).AddComponent<DamageZone>();
        deep.timeType = DamageZone.DamageTimeType.DIE;
        deep.effectType = DamageZone.EffectType.DEEP;
        return go;
    }

    /// <summary>A new child (names may repeat) at the local position.</summary>
    static GameObject FtNew(GameObject parent, string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>A box a clone stands on (layer JumpClimb, like the floors).</summary>
    static GameObject FtSolid(GameObject go, Vector2 offset, Vector2 size)
    {
        go.layer = LayerMask.NameToLayer("JumpClimb");
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.offset = offset;
        box.size = size;
        return go;
    }

    /// <summary>A trigger box on the layer Trigger (out of the floor sensors' and the snaps' rays).</summary>
    static GameObject FtTrigger(GameObject go, Vector2 offset, Vector2 size)
    {
        go.layer = LayerMask.NameToLayer("Trigger");
        Trigger(go, size, offset);
        return go;
    }

    /// <summary>Snaps the part onto the floor (JumpClimb) in the direction when the piece is placed.</summary>
    static void FtSnap(GameObject go, Vector2 direction)
    {
        SnapToFloor snap = go.AddComponent<SnapToFloor>();
        snap.direction = direction;
        snap.layers = new[] { "JumpClimb" };
    }

    /// <summary>The agility zone before a gap: an agile clone that runs in leaps to its "Target" over the gap.</summary>
    static GameObject FtAgility(GameObject parent, Vector3 position, float leap)
    {
        GameObject zone = FtTrigger(Child(parent, "AgilityZone"), new Vector2(-40f, 100f), new Vector2(80f, 200f));
        zone.transform.localPosition = position;
        zone.AddComponent<AgilityZone>();
        Child(zone, "Target").transform.localPosition = new Vector3(leap, 0f, 0f);
        return zone;
    }
}
