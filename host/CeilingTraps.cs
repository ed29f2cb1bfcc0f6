// The traps that hang from the ceiling over the way (press, ceiling monster, ceiling plant, gun, bubble gun) and their shots: prefabs and generation group. No game logic.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Height of a ceiling trap's column: from the floor top (its pivot) to the chunk's top
    /// (chunk 1024 high, centred on y = 0; the floors fill its lowest 256).</summary>
    const float CEILING_HEIGHT = 768f;

    /// <summary>The ceiling traps and what they shoot or show, loaded by path.</summary>
    static void CeilingTrapsPrefabs()
    {
        EngineHost.RegisterPrefab("Effects/CeilingHit", () => new GameObject("CeilingHit", typeof(SpawnEffect)));
        EngineHost.RegisterPrefab("Traps/Trap14Ball", GunBall);
        EngineHost.RegisterPrefab("Traps/Trap16Bubble", Bubble);
        EngineHost.RegisterPrefab("Gen/Trap5", Press);
        EngineHost.RegisterPrefab("Gen/Trap18", () => CeilingMonster<Trap_18_CeilingMonster>("Trap18", "Trap_18_CeilingMonster"));
        EngineHost.RegisterPrefab("Gen/Trap26", () => CeilingMonster<Trap_26_CeilingPlant>("Trap26", "Trap_26_CeilingPlant"));
        EngineHost.RegisterPrefab("Gen/Trap14", Gun);
        EngineHost.RegisterPrefab("Gen/Trap16", BubbleGun);
    }

    /// <summary>The ceiling group: the ceiling traps with the level floors (a trap needs floors under
    /// both its corners, so a pick that finds no place for one falls back on a floor).</summary>
    static GenerationObjectGroup[] CeilingTrapsGroups()
    {
        return new[]
        {
            new GenerationObjectGroup
            {
                name = "Ceiling", chance = 0.25f, prefabs = new[]
                {
                    Piece("Gen/Floor0S"), Piece("Gen/Floor0"), Piece("Gen/Trap5"), Piece("Gen/Trap18"),
                    Piece("Gen/Trap26"), Piece("Gen/Trap14"), Piece("Gen/Trap16"),
                },
            },
        };
    }

    /// <summary>A trap hanging over the way: its pivot on the floor top, its bounds the column up to
    /// the chunk's top (where CeilingTrapGeneration snaps it), over floors at both corners.</summary>
    static GameObject Ceiling(string name, string nameId, float width, float chance)
    {
        GameObject go = new GameObject(name);
        Place<CeilingTrapGeneration>(go, nameId, "CeilingTrap", width, CEILING_HEIGHT, CEILING_HEIGHT / 2f).chance = chance;
        go.AddComponent<Sounds>();
        return go;
    }

    /// <summary>The press: its head (_Move) falls from the top stop to the lower stop, squashing a
    /// clone under it, and is lifted back; a touch on its column switches it off (parked up) or on.</summary>
    static GameObject Press()
    {
        GameObject go = Ceiling("Trap5", "Trap_5_Press", 256f, 0.3f);
        go.GetComponent<CeilingTrapGeneration>().ignoreSlideBridge = true; // it strikes a firm floor
        Child(go, "_Stop").transform.localPosition = new Vector3(0f, 592f, 0f);
        Child(go, "_StopDown").transform.localPosition = new Vector3(0f, 32f, 0f);
        GameObject head = Child(go, "_Move");
        head.transform.localPosition = new Vector3(0f, 592f, 0f);
        head.AddComponent<Rigidbody2D>();
        GameObject zone = Child(head, "DamageZone");
        DamageZone squash = zone.AddComponent<DamageZone>();
        squash.timeType = DamageZone.DamageTimeType.DIE;
        squash.effectType = DamageZone.EffectType.SQUASHED;
        Trigger(zone, new Vector2(220f, 200f), new Vector2(0f, 100f)); // the head's underside is its pivot
        go.AddComponent<Trap_5_Press>().chanceSpawnOff = 0f;
        TouchZone(go, 256f, CEILING_HEIGHT).transform.localPosition = new Vector3(0f, CEILING_HEIGHT / 2f, 0f);
        return go;
    }

    /// <summary>A monster hanging from the ceiling (the monster or the plant): a clone that walks into
    /// the zone under it makes it lunge down (to 500 above "Point") and its catch zone takes the clone
    /// up; taps on the monster kill it and drop the clone.</summary>
    static GameObject CeilingMonster<T>(string name, string nameId) where T : Trap
    {
        GameObject go = Ceiling(name, nameId, 256f, 0.3f);
        go.layer = LayerMask.NameToLayer("Ignore Raycast"); // the clones' floor rays must not stop on its zone
        Trigger(go, new Vector2(250f, 200f), new Vector2(-25f, 100f)); // the lunge starts when a clone enters it
        Child(go, "Point");
        Marker(go, "CeilingMonster", 150f, 450f);
        GameObject monster = Child(go, "Monster");
        monster.transform.localPosition = new Vector3(0f, 760f, 0f); // hung at the ceiling, body downwards
        Child(monster, "SkeletonSprite").AddComponent<Spine.Unity.SkeletonAnimation>();
        GameObject catcher = Child(monster, "CatchZone");
        catcher.transform.localPosition = new Vector3(0f, -290f, 0f); // its jaws: above the clones at rest, down to their knees in the lunge
        catcher.AddComponent<CatchZone>();
        Trigger(catcher, new Vector2(200f, 180f), Vector2.zero);
        SpawnEffect hit = Resources.Load<GameObject>("Effects/CeilingHit").GetComponent<SpawnEffect>();
        T trap = go.AddComponent<T>();
        Trap_18_CeilingMonster ceilingMonster = trap as Trap_18_CeilingMonster;
        if (ceilingMonster != null) ceilingMonster.effectTouch = hit;
        Trap_26_CeilingPlant plant = trap as Trap_26_CeilingPlant;
        if (plant != null)
        {
            plant.effectTouch = hit;
            plant.levelSetting = new[]
            {
                new Trap_19_RunMonster.LevelSetting { difficultRequireMin = 0f, difficultRequireMax = 4f, armorSkin = "default", life = 3f },
                new Trap_19_RunMonster.LevelSetting { difficultRequireMin = 4.01f, difficultRequireMax = 1000f, armorSkin = "armor", life = 5f },
            };
        }
        TouchZone(monster, 220f, 460f).transform.localPosition = new Vector3(0f, -230f, 0f);
        return go;
    }

    /// <summary>The gun: a turret at the ceiling that shoots a ball straight down every second; a
    /// finger held on it turns the barrel towards the finger (within the lower half-turn).</summary>
    static GameObject Gun()
    {
        GameObject go = Ceiling("Trap14", "Trap_14_Gun", 256f, 0.3f);
        GameObject turret = Child(go, "_Move");
        turret.transform.localPosition = new Vector3(0f, 680f, 0f);
        Child(turret, "_Point").transform.localPosition = new Vector3(0f, -90f, 0f);
        Trap_14_Gun gun = go.AddComponent<Trap_14_Gun>();
        gun.copyObj = Resources.Load<GameObject>("Traps/Trap14Ball");
        gun.timeAttack = 1f;
        gun.speed = 1000f;
        TouchZone(turret, 200f, 200f);
        return go;
    }

    /// <summary>The gun's shot: a ball that bursts on the first solid collider (a floor or a clone)
    /// and burns the clone it hits (half of a fresh clone's life).</summary>
    static GameObject GunBall()
    {
        GameObject go = new GameObject("Trap14Ball");
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        CircleCollider2D ball = go.AddComponent<CircleCollider2D>();
        ball.isTrigger = true;
        ball.radius = 25f;
        DamageZone burn = go.AddComponent<DamageZone>();
        burn.timeType = DamageZone.DamageTimeType.CALL_ONCE;
        burn.effectType = DamageZone.EffectType.FIRE;
        burn.damage = 5f;
        Child(go, "Body/BodyActive").AddComponent<tk2dSpriteAnimator>();
        Child(go, "Body/BodyDie");
        go.AddComponent<FlyBall>().timeToLife = 5f;
        DestroyByTime end = go.AddComponent<DestroyByTime>(); // the gun makes its shots without the pool
        end.time = 5f;
        end.timeRandom = 0f;
        return go;
    }

    /// <summary>The bubble gun: a tube at the ceiling that turns after the clones and blows a bubble
    /// every second (the bubble carries a clone up until it is touched or bursts).</summary>
    static GameObject BubbleGun()
    {
        GameObject go = Ceiling("Trap16", "Trap_16_BubbleGun", 256f, 0.3f);
        GameObject turret = Child(go, "_Move");
        turret.transform.localPosition = new Vector3(0f, 680f, 0f);
        Child(turret, "_Point").transform.localPosition = new Vector3(0f, -90f, 0f);
        Child(turret, "SpriteContainer/Tube").AddComponent<tk2dAnimatedSprite>();
        Trap_16_BubbleGun gun = go.AddComponent<Trap_16_BubbleGun>();
        gun.copyObj = Resources.Load<GameObject>("Traps/Trap16Bubble");
        gun.timeAttack = 1.5f;
        gun.speed = 500f;
        return go;
    }

    /// <summary>The bubble gun's bubble: it floats (no gravity), catches the first clone it meets and
    /// lifts it; a touch pops it and lets the clone fall.</summary>
    static GameObject Bubble()
    {
        GameObject go = new GameObject("Trap16Bubble");
        go.AddComponent<Rigidbody2D>().gravityScale = 0.5f; // a heavy bubble: it sinks onto the way
        CircleCollider2D bubble = go.AddComponent<CircleCollider2D>();
        bubble.isTrigger = true;
        bubble.radius = 60f;
        Child(go, "Sprite").AddComponent<tk2dSpriteAnimator>();
        go.AddComponent<FlyBubble>().effectPop = Resources.Load<GameObject>("Effects/CeilingHit").GetComponent<SpawnEffect>();
        TouchZone(go, 140f, 140f);
        return go;
    }
}
