// The moving monsters of the run (run monster, bomb worm, frog, crab, flying monster, drones) and the special attacks that send them; their prefabs only, no game logic.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The monsters' prefabs: the generated pieces, the attack drone, the flying monster's shot and the hit effects.</summary>
    static void MonsterTrapsPrefabs()
    {
        EngineHost.RegisterPrefab("Effects/effectMonsterTouch", () => new GameObject("effectMonsterTouch", typeof(SpawnEffect)));
        EngineHost.RegisterPrefab("Effects/effectMonsterExplode", () => new GameObject("effectMonsterExplode", typeof(SpawnEffect)));
        EngineHost.RegisterPrefab("Effects/FlyingAssShot", FlyingAssShot);
        EngineHost.RegisterPrefab("Gen/Trap19", RunMonster);
        EngineHost.RegisterPrefab("Gen/Trap20", BombWorm);
        EngineHost.RegisterPrefab("Gen/Trap22", Frog);
        EngineHost.RegisterPrefab("Gen/Trap23", Crab);
        EngineHost.RegisterPrefab("Gen/Trap27", FlyingAss);
        EngineHost.RegisterPrefab("Gen/StandDron", () => Dron("StandDron", Trap_28_Dron.Mode.STAND));
        EngineHost.RegisterPrefab("Gen/Trap28Runner", () => Dron("Trap28Runner", Trap_28_Dron.Mode.RUNNER));
        EngineHost.RegisterPrefab("Gen/SpecialAttack", () => SpecialAttack("SpecialAttack", Trap_SpecialAttack.TypeAttack.MUTANT, "Gen/Trap23", "Gen/Trap20"));
        EngineHost.RegisterPrefab("Items/AttackMarker", MarkerPrefab);
        EngineHost.RegisterPrefab("Items/bomb", () => ItemBall("bomb", 1f, true));
        EngineHost.RegisterPrefab("Items/gun", () => ItemBall("gun", 0f, false));
        EngineHost.RegisterPrefab("Gen/SpecialAttackDron", () => SpecialAttack("SpecialAttackDron", Trap_SpecialAttack.TypeAttack.DRON, "Gen/Trap28Runner"));
    }

    /// <summary>The monsters' groups: each with the level floor its rules snap to or queue (Floor0S).
    /// The special attacks come only when the stream's options ask for one (isMutantNeedStart, isDronNeedStart).</summary>
    static GenerationObjectGroup[] MonsterTrapsGroups()
    {
        GenerationObject floor0S = Piece("Gen/Floor0S"), floor0 = Piece("Gen/Floor0");
        return new[]
        {
            new GenerationObjectGroup { name = "RunMonsters", chance = 0.25f, prefabs = new[] { floor0S, floor0, Piece("Gen/Trap19"), Piece("Gen/Trap20"), Piece("Gen/Trap23") } },
            new GenerationObjectGroup { name = "Frog", chance = 0.25f, prefabs = new[] { floor0S, Piece("Gen/Trap22") } },
            new GenerationObjectGroup { name = "FlyingMonsters", chance = 0.25f, prefabs = new[] { floor0S, floor0, Piece("Gen/Trap27"), Piece("Gen/StandDron") } },
            new GenerationObjectGroup { name = "SpecialAttack", chance = 0.25f, prefabs = new[] { floor0S, floor0, Piece("Gen/SpecialAttack"), Piece("Gen/SpecialAttackDron") } },
        };
    }

    /// <summary>A monster piece: its rule on the root, standing on its feet (the pivot is the bottom of its bounds).</summary>
    static GameObject MonsterPiece<T>(string nameId, string layer, float width, float height) where T : GenerationObject
    {
        GameObject go = new GameObject(nameId);
        go.layer = LayerMask.NameToLayer(layer);
        Place<T>(go, nameId, "Monster", width, height, height / 2f);
        go.AddComponent<Sounds>();
        return go;
    }

    /// <summary>A body that falls and stands on the floors: a dynamic body with a solid box from its feet up.</summary>
    static void MonsterBody(GameObject go, float width, float height)
    {
        go.AddComponent<Rigidbody2D>();
        BoxCollider2D body = go.AddComponent<BoxCollider2D>();
        body.size = new Vector2(width, height);
        body.offset = new Vector2(0f, height / 2f);
    }

    /// <summary>A trigger zone on a child (a damage or catch zone), its box from the child's origin; on the
    /// "Monster" layer, out of the way of the floor sensors (they look for Default, Jump and JumpClimb).</summary>
    static GameObject MonsterZone(GameObject go, string path, Vector2 size, Vector2 offset)
    {
        GameObject zone = Child(go, path);
        zone.layer = LayerMask.NameToLayer("Monster");
        Trigger(zone, size, offset);
        return zone;
    }

    /// <summary>The weapon marker of a monster: the pooled marker shown y above it while a held item can hit
    /// it (gunY: the height the gun's line of sight to the leading clone starts from).</summary>
    static void Marker(GameObject go, string group, float y, float gunY)
    {
        AttackMarker marker = go.AddComponent<AttackMarker>();
        marker.markerGroup = group;
        marker.marker = Resources.Load<GameObject>("Items/AttackMarker");
        marker.delta = new Vector2(0f, y);
        marker.gunDelta = new Vector2(0f, gunY);
    }

    /// <summary>The marker: its background and a button per item (named as the item); a touch on a
    /// button uses the item from the leading clone on the monster.</summary>
    static GameObject MarkerPrefab()
    {
        GameObject go = new GameObject("AttackMarker");
        Child(go, "Background").AddComponent<tk2dSlicedSprite>();
        foreach (string item in new[] { "fist", "bomb", "gun" })
        {
            GameObject button = Child(go, "Markers/" + item);
            button.layer = LayerMask.NameToLayer("Touchable");
            button.AddComponent<tk2dSpriteAnimator>();
            button.AddComponent<Touchable>();
            Trigger(button, new Vector2(180f, 180f), Vector2.zero);
        }
        go.AddComponent<AttackMarkerController>();
        return go;
    }

    /// <summary>A thrown or shot item, held 40 above the clone's feet: a ball that bursts on the first solid thing;
    /// its damage zone (the bomb's burst, the gun's ball) hits what it meets (OnDamageGun).</summary>
    static GameObject ItemBall(string name, float gravityScale, bool isBurstZone)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<Rigidbody2D>().gravityScale = gravityScale;
        CircleCollider2D ball = go.AddComponent<CircleCollider2D>();
        ball.isTrigger = true;
        ball.radius = 20f;
        ball.offset = new Vector2(0f, 40f);
        Child(go, "Body").transform.localPosition = new Vector3(0f, 40f, 0f);
        Child(go, "Body/BodyActive");
        GameObject burst = Child(go, "Body/BodyDie");
        burst.SetActive(false);
        if (isBurstZone) Trigger(burst, new Vector2(240f, 240f), Vector2.zero);
        (isBurstZone ? burst : go).AddComponent<DamageZoneMonster>().damage = 1f;
        go.AddComponent<FlyBall>();
        return go;
    }

    /// <summary>The touch zone of a monster, raised to cover its body.</summary>
    static void MonsterTouch(GameObject parent, float width, float height, float y)
    {
        TouchZone(parent, width, height).transform.localPosition = new Vector3(0f, y, 0f);
    }

    /// <summary>The life bar over a monster (the front bar is clipped to the life left).</summary>
    static void MonsterLifeBar(GameObject parent, float y)
    {
        Child(parent, "LifeBarFront").AddComponent<tk2dClippedSprite>().transform.localPosition = new Vector3(0f, y, 0f);
        Child(parent, "LifeBarBack").transform.localPosition = new Vector3(0f, y, 0f);
    }

    /// <summary>One level setting for every difficulty: the skin and the life (touches of a bare hand).</summary>
    static Trap_19_RunMonster.LevelSetting[] MonsterLevels(float life)
    {
        return new[] { new Trap_19_RunMonster.LevelSetting { difficultRequireMin = 0f, difficultRequireMax = 1000f, armorSkin = "default", life = life } };
    }

    static SkeletonAnimation MonsterSkeleton(GameObject parent, string path)
    {
        return Child(parent, path).AddComponent<Spine.Unity.SkeletonAnimation>();
    }

    /// <summary>The run monster: chases the leading clone on the floor and bites the one it reaches
    /// (damage per second while a clone is in its zone); seven touches kill it.</summary>
    static GameObject RunMonster()
    {
        GameObject go = MonsterPiece<MonsterRunGeneration>("Trap19", "Monster", 180f, 220f);
        MonsterBody(go, 140f, 200f);
        MonsterSkeleton(go, "SkeletonSprite");
        GameObject zone = MonsterZone(go, "DamageZone", new Vector2(180f, 180f), new Vector2(0f, 100f));
        DamageZone bite = zone.AddComponent<DamageZone>();
        bite.timeType = DamageZone.DamageTimeType.CALL_BY_TIME_PER_SECOND;
        bite.armorType = DamageZone.ArmorType.PHYSICAL;
        bite.effectType = DamageZone.EffectType.UNDEFINED; // BLOOD needs the clone prefab's effectBlood, which is not set
        bite.damage = 5f;
        MonsterLifeBar(go, 240f);
        Marker(go, "RunMonster", 360f, 100f);
        go.AddComponent<Trap_19_RunMonster>().effectTouch = Effect("effectMonsterTouch");
        MonsterTouch(go, 220f, 240f, 110f);
        return go;
    }

    /// <summary>The bomb worm: runs to the leading clone and explodes on the one it reaches; a touch kills it.</summary>
    static GameObject BombWorm()
    {
        GameObject go = MonsterPiece<MonsterRunGeneration>("Trap20", "Monster", 160f, 120f);
        MonsterBody(go, 140f, 100f);
        MonsterSkeleton(go, "SkeletonSprite");
        GameObject zone = MonsterZone(go, "DamageZone", new Vector2(160f, 120f), new Vector2(0f, 60f));
        DamageZone blast = zone.AddComponent<DamageZone>();
        blast.timeType = DamageZone.DamageTimeType.CALL_ONCE;
        blast.armorType = DamageZone.ArmorType.IGNORE;
        blast.effectType = DamageZone.EffectType.FIRE;
        blast.damage = 10f;
        MonsterLifeBar(go, 150f);
        // Looks down for the floor: the worm pushes itself only while it stands on one (off its middle,
        // where its expa zone stands: the sensor's ray takes the first thing it meets, triggers too).
        GameObject feet = Child(go, "Trigger");
        feet.transform.localPosition = new Vector3(-40f, 5f, 0f);
        CounterCollision sensor = feet.AddComponent<CounterCollision>();
        sensor.layers = new[] { "Jump", "JumpClimb" };
        sensor.direction = new Vector2(0f, -20f);
        sensor.delay = 1;
        Marker(go, "RunMonster", 260f, 50f);
        Trap_20_BombWorm worm = go.AddComponent<Trap_20_BombWorm>();
        worm.effectTouch = Effect("effectMonsterTouch");
        worm.effectExplode = Effect("effectMonsterExplode");
        worm.levelSetting = MonsterLevels(1f);
        MonsterTouch(go, 200f, 160f, 60f);
        return go;
    }

    /// <summary>The frog: a floor with a pit where the frog waits; its catch zone over the pit holds
    /// a clone that runs in and the frog eats it; a touch kills the frog and its body bridges the pit.</summary>
    static GameObject Frog()
    {
        const float WIDTH = 512f, PIT = 256f, HEIGHT = 256f;
        GameObject go = new GameObject("Trap22");
        FloorTrapGeneration piece = Place<FloorTrapGeneration>(go, "Trap22", "Pit", WIDTH, HEIGHT); // a pit: the traps that hang over floors do not count it as one
        piece.altGroupId = "SnapFloor";
        piece.isSwitchOffDeltaHeight = true;
        go.AddComponent<Sounds>();
        foreach (float side in new[] { -1f, 1f })
        {
            GameObject edge = Child(go, side < 0f ? "FloorLeft" : "FloorRight");
            edge.layer = LayerMask.NameToLayer("JumpClimb");
            edge.transform.localPosition = new Vector3(side * (WIDTH + PIT) / 4f, 0f, 0f);
            edge.AddComponent<BoxCollider2D>().size = new Vector2((WIDTH - PIT) / 2f, HEIGHT);
        }
        // The dead frog's back: a floor over the pit, level with the edges.
        GameObject bridge = Child(go, "_Zone");
        bridge.layer = LayerMask.NameToLayer("JumpClimb");
        bridge.SetActive(false);
        BoxCollider2D back = bridge.AddComponent<BoxCollider2D>();
        back.size = new Vector2(PIT, 60f);
        back.offset = new Vector2(0f, HEIGHT / 2f - 30f);
        MonsterZone(go, "_Catch", new Vector2(PIT - 20f, HEIGHT), Vector2.zero).AddComponent<CatchZone>();
        MonsterSkeleton(go, "SkeletonSprite");
        go.AddComponent<Trap_22_Frog>();
        MonsterTouch(go, PIT, HEIGHT, HEIGHT / 2f);
        return go;
    }

    /// <summary>The crab: waits on the floor and leaps on the clone that comes near, riding it and
    /// draining its life; touches kill it. Only triggers: the dead crab falls away (and no item hurts it: no marker).</summary>
    static GameObject Crab()
    {
        GameObject go = MonsterPiece<MonsterRunGeneration>("Trap23", "Monster", 160f, 120f);
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.isKinematic = true;
        Trigger(go, new Vector2(240f, 200f), new Vector2(0f, 100f));
        MonsterSkeleton(go, "SkeletonSprite");
        Trap_23_Crab crab = go.AddComponent<Trap_23_Crab>();
        crab.effectTouch = Effect("effectMonsterTouch");
        crab.damage = 3f;
        crab.levelSetting = MonsterLevels(3f);
        MonsterTouch(go, 200f, 160f, 60f);
        return go;
    }

    /// <summary>The flying monster: hangs high over the floors; when a clone comes under it, it turns
    /// to the clones and spits a shot every second; touches kill it.</summary>
    static GameObject FlyingAss()
    {
        GameObject go = new GameObject("Trap27");
        go.layer = LayerMask.NameToLayer("Monster");
        Place<CeilingTrapGeneration>(go, "Trap27", "Monster", 256f, 256f);
        go.AddComponent<Sounds>();
        // What it sees: a tall trigger from the monster down to the floors under it.
        Trigger(go, new Vector2(1000f, 1400f), new Vector2(-300f, -600f));
        Trigger(go, new Vector2(100f, 100f), Vector2.zero).isTrigger = false; // its body, solid for the bomb (clear of its own shots)
        GameObject monster = Child(go, "Monster");
        MonsterSkeleton(monster, "SkeletonSprite");
        Child(monster, "Point").transform.localPosition = new Vector3(0f, -110f, 0f);
        Marker(go, "FlyingMonster", 220f, 0f);
        Trap_27_FlyingAss ass = go.AddComponent<Trap_27_FlyingAss>();
        ass.effectTouch = Effect("effectMonsterTouch");
        ass.effectExplode = Effect("effectMonsterExplode");
        ass.levelSetting = MonsterLevels(2f);
        ass.copyObj = Resources.Load<GameObject>("Effects/FlyingAssShot");
        TouchZone(monster, 220f, 220f);
        return go;
    }

    /// <summary>The flying monster's shot: flies straight, hurts the clone it hits and bursts on the first solid thing.</summary>
    static GameObject FlyingAssShot()
    {
        GameObject go = new GameObject("FlyingAssShot");
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        go.GetComponent<CircleCollider2D>().radius = 30f;
        Child(go, "Body/BodyActive");
        Child(go, "Body/BodyDie").SetActive(false);
        DamageZone hit = go.AddComponent<DamageZone>();
        hit.timeType = DamageZone.DamageTimeType.CALL_ONCE;
        hit.armorType = DamageZone.ArmorType.PHYSICAL;
        hit.effectType = DamageZone.EffectType.POISON;
        hit.damage = 3f;
        go.AddComponent<FlyBall>();
        // The monster makes its shots with Instantiate (not the pool), so FlyBall's own life timer never starts.
        DestroyByTime life = go.AddComponent<DestroyByTime>();
        life.time = 5f;
        life.timeRandom = 0f;
        return go;
    }

    /// <summary>A drone: stands (STAND, generated as "StandDron" on a floor) or runs after the clones
    /// (RUNNER, sent by the drone attack); it shoots the clones within reach with its laser; touches kill it.</summary>
    static GameObject Dron(string name, Trap_28_Dron.Mode mode)
    {
        GameObject go = MonsterPiece<TopFloorTrapGeneration>(name, "Decoration", 160f, 200f);
        go.AddComponent<Rigidbody2D>();
        CircleCollider2D hull = go.AddComponent<CircleCollider2D>();
        hull.radius = 64f;
        hull.offset = new Vector2(0f, 64f);
        GameObject body = Child(go, "Body");
        MonsterSkeleton(body, "Unit/SkeletonSprite");
        MonsterLifeBar(body, 220f);
        foreach (string sensorName in new[] { "TriggerFloor0", "TriggerFloor1" })
        {
            GameObject sensor = Child(body, sensorName);
            Sensor(sensor, new Vector2(0f, -20f));
            sensor.transform.localPosition = new Vector3(sensorName == "TriggerFloor0" ? -30f : 30f, 5f, 0f);
        }
        GameObject ahead = Child(body, "TriggerSeeDown");
        Sensor(ahead, new Vector2(150f, 0f));
        ahead.transform.localPosition = new Vector3(0f, 60f, 0f);
        Trap_28_Dron dron = go.AddComponent<Trap_28_Dron>();
        dron.mode = mode;
        dron.effectTouch = Effect("effectMonsterTouch");
        dron.levelSetting = MonsterLevels(3f);
        MonsterTouch(body, 200f, 220f, 100f);
        return go;
    }

    /// <summary>A special attack's place on the floor: when the clones pass it, it sends its monsters
    /// (crabs and worms, or running drones) from the screen's edges until the count is reached.</summary>
    static GameObject SpecialAttack(string nameId, Trap_SpecialAttack.TypeAttack type, params string[] monsters)
    {
        GameObject go = new GameObject(nameId);
        Place<SpecialAttackGeneration>(go, nameId, GenerationObjectGroupId.SpecialAttack, 200f, 300f, 150f);
        go.AddComponent<Sounds>();
        Trap_SpecialAttack attack = go.AddComponent<Trap_SpecialAttack>();
        attack.type = type;
        attack.expaPerOne = 10f;
        attack.spawnPrefabs = System.Array.ConvertAll(monsters, path => Resources.Load<GameObject>(path));
        attack.maxInterval = 2f;
        attack.minInterval = 1f;
        attack.intervalIncrement = -0.2f;
        attack.quantityMultiplier = 1f;
        return go;
    }
}
