// The special places of the run (record, bonus, distance label, arsenal, switch floors), the lifts and the backgrounds: their prefabs and generation groups.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The prefabs of the special places, the lifts and the backgrounds.</summary>
    static void SpecialPlacesPrefabs()
    {
        EngineHost.RegisterPrefab("Gen/Record", () => Record<RecordFloorGeneration, Trap_Record>("Record"));
        EngineHost.RegisterPrefab("Gen/RecordWithAvatar", RecordWithAvatar);
        EngineHost.RegisterPrefab("Gen/BiomassaFree", BiomassaFree);
        EngineHost.RegisterPrefab("Gen/BonusItem", BonusItem);
        EngineHost.RegisterPrefab("Gen/BonusClone", BonusClone);
        EngineHost.RegisterPrefab("Gen/DistLbl", DistanceLabel);
        EngineHost.RegisterPrefab("Gen/Arsenal", ArsenalPlace);
        EngineHost.RegisterPrefab("Gen/SwitchFloorUp", () => SwitchFloor(true));
        EngineHost.RegisterPrefab("Gen/SwitchFloorDown", () => SwitchFloor(false));
        EngineHost.RegisterPrefab("Gen/Trap0", Lift);
        EngineHost.RegisterPrefab("Gen/Trap9", MiniLift);
        EngineHost.RegisterPrefab("Gen/Back0Size3", () => Decoration<BackgroundFloorGeneration>("Back0Size3", 384f, 512f));
        EngineHost.RegisterPrefab("Gen/Back0", () => Decoration<BackgroundGeneration>("Back0", 512f, 1024f));
    }

    /// <summary>The generation groups of the floor stream. "Special" replaces the set-up's group index 1 (the
    /// group used while a bonus or record place is due); "Start" extends index 0 (the start place asks for
    /// "Back0Size3"); "Lifts" is an ordinary group.</summary>
    static GenerationObjectGroup[] SpecialPlacesGroups()
    {
        GenerationObject floor0S = Piece("Gen/Floor0S"), floor0 = Piece("Gen/Floor0");
        return new[]
        {
            new GenerationObjectGroup { name = "Start", chance = 0, prefabs = new[] { Piece("Gen/StartPlace"), floor0S, Piece("Gen/Back0Size3") } },
            new GenerationObjectGroup
            {
                name = "Special", chance = 1, prefabs = new[]
                {
                    floor0S, Piece("Gen/Record"), Piece("Gen/RecordWithAvatar"), Piece("Gen/BiomassaFree"), Piece("Gen/BonusItem"),
                    Piece("Gen/BonusClone"), Piece("Gen/DistLbl"), Piece("Gen/Arsenal"), Piece("Gen/SwitchFloorUp"), Piece("Gen/SwitchFloorDown"), floor0,
                },
            },
            new GenerationObjectGroup { name = "Lifts", chance = 0.25f, prefabs = new[] { floor0S, floor0, Piece("Gen/Trap0"), Piece("Gen/Trap9") } },
        };
    }

    /// <summary>The second stream under the Generation object: the background wall behind the run, its tiles
    /// chained left to right (BackgroundGeneration). Call before the GenerationManager is added.</summary>
    static void SpecialPlacesBackground(GameObject generation)
    {
        GameObject background = new GameObject("Background");
        background.transform.SetParent(generation.transform, false);
        GenerationStream stream = background.AddComponent<GenerationStream>();
        stream.setting = new ChunkSetting
        {
            deep = 500, // behind the floors
            objectPerChunk = 4,
            optChunkSize = new Vector2(2048f, 1024f),
            firstChunkStartPosition = new Vector2(0f, 0f),
            containerPrefab = Resources.Load<GameObject>("Gen/Container").GetComponent<PoolObject>(),
            prefabs = new[] { new GenerationObjectGroup { name = "Background", chance = 1, prefabs = new[] { Piece("Gen/Back0") } } },
        };
    }

    /// <summary>The record mark: a clone figure that a passing clone touches, and the biomass it pays. Its
    /// trigger lies right of the centre, above the floor and inside the bounds, so that only a clone enters it
    /// (the trap's expa zone stands at its centre, the pieces beside it touch its bounds).</summary>
    static GameObject Record<TGeneration, TTrap>(string nameId) where TGeneration : GenerationObject where TTrap : Trap
    {
        GameObject go = new GameObject(nameId);
        Place<TGeneration>(go, nameId, "Record", 256f, 320f);
        go.AddComponent<Sounds>();
        Trigger(go, new Vector2(60f, 200f), new Vector2(70f, -40f));
        Child(go, "Clone").AddComponent<Spine.Unity.SkeletonAnimation>();
        GameObject biomass = Child(go, "Biomass3");
        biomass.transform.localPosition = new Vector3(-40f, 120f, 0f);
        biomass.AddComponent<Sounds>();
        Child(biomass, "Sprite").AddComponent<tk2dSpriteAnimator>();
        Trigger(biomass, new Vector2(80f, 60f), Vector2.zero);
        biomass.AddComponent<Biomass>().count = 25;
        go.AddComponent<TTrap>();
        return go;
    }

    /// <summary>The record of the nearest chaser on the leaderboard: the record mark with an avatar and a name.</summary>
    static GameObject RecordWithAvatar()
    {
        GameObject go = Record<RecordWithAvatarFloorGeneration, Trap_RecordWithAvatar>(GenerationObjectNameId.RecordWithAvatar);
        Trap_RecordWithAvatar record = go.GetComponent<Trap_RecordWithAvatar>();
        record.avatar = Child(go, "Canvas/Avatar").AddComponent<UnityEngine.UI.Image>();
        record.nickname = Child(go, "Canvas/Nickname").AddComponent<UnityEngine.UI.Text>();
        return go;
    }

    /// <summary>The biomass the record place scatters after it: on the floor, outside the biomass counter,
    /// only as an extra (chance 0).</summary>
    static GameObject BiomassaFree()
    {
        GameObject go = Biomassa();
        go.name = "BiomassaFree";
        BiomassaGeneration piece = go.GetComponent<BiomassaGeneration>();
        piece.nameId = "BiomassaFree";
        piece.chance = 0;
        piece.biomassaCount = 0;
        piece.isIgnoreBiomassaThreshold = true;
        return go;
    }

    /// <summary>The bonus place: a framed helper item floating over the floor; a touch uses it (Item_Bonus
    /// shows one of its children, named after the game's helper items).</summary>
    static GameObject BonusItem()
    {
        GameObject go = new GameObject("BonusItem");
        Place<BonusFloorGeneration>(go, "BonusItem", "Bonus", 256f, 256f).type = BonusFloorGeneration.Type.ITEM;
        go.AddComponent<Sounds>();
        GameObject bonus = Child(go, "Container/Bonus");
        bonus.transform.parent.localPosition = new Vector3(0f, 40f, 0f);
        Child(bonus, "Frame").AddComponent<tk2dSprite>();
        Child(bonus, "FrameFront").AddComponent<tk2dSprite>();
        foreach (string item in new[] { "magnet", "fly", "bioPlus", "sale", "xp" }) Child(bonus, "Bonus/" + item).AddComponent<tk2dSprite>();
        go.AddComponent<Item_Bonus>();
        TouchZone(go, 256f, 356f).GetComponent<BoxCollider2D>().offset = new Vector2(0f, 50f);
        return go;
    }

    /// <summary>The clone place: a pod with a clone that a touch releases into the run.</summary>
    static GameObject BonusClone()
    {
        GameObject go = new GameObject("BonusClone");
        Place<BonusFloorGeneration>(go, "BonusClone", "Bonus", 256f, 256f).type = BonusFloorGeneration.Type.CLONE;
        go.AddComponent<Sounds>();
        Child(go, "SkeletonAnimation").AddComponent<Spine.Unity.SkeletonAnimation>();
        go.AddComponent<Item_Persona>().persona = Resources.Load<GameObject>("Network/Persona");
        TouchZone(go, 200f, 256f);
        return go;
    }

    /// <summary>A sign on the floor with the distance run so far.</summary>
    static GameObject DistanceLabel()
    {
        GameObject go = new GameObject("DistLbl");
        Place<DistanceLabelFloorGeneration>(go, "DistLbl", "DistLbl", 256f, 256f);
        Child(go, "Canvas/Text").AddComponent<UnityEngine.UI.Text>();
        go.AddComponent<Trap_DistanceLabel>();
        return go;
    }

    /// <summary>A weapon depot standing on the floor: a touch opens the arsenal.</summary>
    static GameObject ArsenalPlace()
    {
        GameObject go = new GameObject("Arsenal");
        Place<ArsenalFloorGeneration>(go, "Arsenal", "Arsenal", 256f, 256f);
        go.AddComponent<Sounds>();
        go.AddComponent<Arsenal>();
        TouchZone(go, 160f, 200f);
        return go;
    }

    /// <summary>A floor that ends the chunk a level up (a block standing on the last floor) or down (a floor
    /// hanging at the last floor's corner); the next chunk goes on from its top.</summary>
    static GameObject SwitchFloor(bool isUp)
    {
        GameObject go = Floor<SwitchFloorGeneration>(isUp ? "SwitchFloorUp" : "SwitchFloorDown", isUp ? 256f : 512f, 256f);
        SwitchFloorGeneration piece = go.GetComponent<SwitchFloorGeneration>();
        piece.groupId = GenerationObjectGroupId.SwitchFloor;
        piece.altGroupId = "StrongSnapFloor";
        piece.isUp = isUp;
        return go;
    }

    /// <summary>A lift in a pit between two floors: its top at the floors' level, the platform (_Move) resting
    /// at the bottom; dragging it up (to _Stop) brings the clones on it back to the floors' level.</summary>
    static GameObject Lift()
    {
        GameObject go = new GameObject("Trap0");
        FloorStrongTrapGeneration piece = Place<FloorStrongTrapGeneration>(go, "Trap_0_Lift", "Lift", 512f, 512f);
        piece.altGroupId = "StrongSnapFloor";
        piece.isAfterGenerateFloor = true;
        go.AddComponent<Sounds>();
        Platform(Child(go, "_Move"), 512f);
        Child(go, "_Stop").transform.localPosition = new Vector3(0f, 256f, 0f);
        go.AddComponent<Trap_0_Lift>();
        TouchZone(go, 512f, 768f).GetComponent<BoxCollider2D>().offset = new Vector2(0f, 128f);
        return go;
    }

    /// <summary>The mini lift: a short pit whose platform starts at the lower stop, on a column (_Stretch)
    /// that stretches as it is dragged between its two stops.</summary>
    static GameObject MiniLift()
    {
        GameObject go = new GameObject("Trap9");
        FloorStrongTrapGeneration piece = Place<FloorStrongTrapGeneration>(go, "Trap_9_MiniLift", "Lift", 256f, 256f);
        piece.altGroupId = "StrongSnapFloor";
        piece.isAfterGenerateFloor = true;
        go.AddComponent<Sounds>();
        Platform(Child(go, "_Move"), 256f);
        foreach (float y in new[] { 0f, 128f })
        {
            GameObject stop = new GameObject("_Stop");
            stop.transform.SetParent(go.transform, false);
            stop.transform.localPosition = new Vector3(0f, y, 0f);
        }
        Child(go, "_Start").transform.localPosition = Vector3.zero;
        GameObject stretch = Child(go, "_Stretch");
        stretch.transform.localPosition = new Vector3(0f, -128f, 0f);
        stretch.AddComponent<tk2dSprite>().placeholderSize = new Vector2(200f, 64f);
        go.AddComponent<Trap_9_MiniLift>();
        TouchZone(go, 256f, 512f).GetComponent<BoxCollider2D>().offset = new Vector2(0f, 128f);
        return go;
    }

    /// <summary>The platform of a lift: a solid top at the object's position that the clones land on.</summary>
    static void Platform(GameObject go, float width)
    {
        go.layer = LayerMask.NameToLayer("Jump");
        BoxCollider2D top = go.AddComponent<BoxCollider2D>();
        top.size = new Vector2(width, 40f);
        top.offset = new Vector2(0f, -20f);
    }

    /// <summary>A background piece: art only, no body.</summary>
    static GameObject Decoration<T>(string nameId, float width, float height) where T : GenerationObject
    {
        GameObject go = new GameObject(nameId);
        T piece = Place<T>(go, nameId, "Decoration", width, height);
        piece.chance = typeof(T) == typeof(BackgroundFloorGeneration) ? 0 : 1; // on the floors only as the start place's extra
        return go;
    }
}
