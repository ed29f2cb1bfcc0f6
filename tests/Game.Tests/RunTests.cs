/*
 * Drives the Game scene end to end with xUnit facts. Each fact starts with Menu, which starts the
 * program in a new temporary directory, seeds the random numbers, writes and saves the starting
 * storage values, and then loads the menu. From there a fact steps frames through Runner and acts
 * in one of two ways: typed lines that click, touch or drag objects by their paths, or raw touches
 * fed through Input.SetTouches. It reads its results from the static Reference.storage,
 * Reference.level and Reference.gui and from Persona.instCounter, which is why Menu empties the
 * clone list first. The condition loops (RunUntil, PlayThrough, UntilEndPlaceOnScreen) cap how
 * many frames a fact may take before it fails.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The run in the Game scene: played through the start program's set-up and typed lines.</summary>
public class RunTests
{
    /// <summary>
    /// Typed lines used by the pause and revive facts; each clicks a button found by its path under
    /// the game screen.
    /// </summary>
    const string PAUSE = "click GameScreen/PauseButton";
    const string REVIVE = "click GameScreen/RecoveryPersona/container/icon/button";

    /// <summary>Starts the program, seeds the random numbers and loads the Game scene (the menu; on the first
    /// start the run begins at once). The run's difficulty follows the player's level and does not rise: at
    /// level 1 the box is its only trap.</summary>
    static void Menu(int biomassa = 0, bool isFirstStart = true, int level = 1)
    {
        // Each start gets a directory of its own from Directory.CreateTempSubdirectory.
        Runner.Start(Directory.CreateTempSubdirectory().FullName);
        Persona.instCounter.Clear(); // the clones of an earlier test's world (the engine's reset sends no OnDestroy)
        // A fixed seed makes UnityEngine.Random give the same draws in every fact, so the counts
        // and positions asserted below repeat.
        Random.InitState(7);
        Reference.storage.biomassa = biomassa;
        Reference.storage.isFirstStart = isFirstStart;
        Reference.storage.level = level;
        // The values are saved before LoadMenu, so they are already stored when the scene loads.
        Reference.storage.Save();
        Reference.app.LoadMenu();
        // One frame of the loaded scene runs before the speed-up is cleared, so the value is set
        // on the level that scene brings; four more frames then let the menu, or on a first start
        // the run, settle.
        Runner.Step(1);
        Reference.level.difficultSpeedUp = 0f;
        Runner.Step(4);
    }

    /// <summary>Steps the loop until the condition holds (at most the given frames); true when it did.</summary>
    static bool RunUntil(System.Func<bool> condition, int frames)
    {
        // The condition is checked before each chunk of five frames, so up to frames + 4 frames
        // can pass; for example, 300 gives at most 60 chunks. The check after the loop means a
        // condition that becomes true in the last chunk still returns true.
        for (int i = 0; i < frames && !condition(); i += 5) Runner.Step(5);
        return condition();
    }

    /// <summary>Plays until the clones are out and then until none is left (the untouched boxes squash them).</summary>
    static bool UntilNoClone()
    {
        // There are two waits: up to 300 frames for a clone to appear, then up to 1500 for the
        // count to fall to zero. If no clone ever appears, the && skips the second wait and
        // returns false.
        return RunUntil(() => Persona.instCounter.Count > 0, 300) && RunUntil(() => Persona.instCounter.Count == 0, 1500);
    }

    /// <summary>
    /// Only the top page counts; a page lying under a popup does not match.
    /// </summary>
    static bool Page(string name) => Reference.gui.TopActivePage == name;

    /// <summary>The game screen's button of a manual item, in the order the screen lays them out.</summary>
    static string Item(string name)
    {
        // The filter keeps the storage order of the items. The button index is 1-based: the third
        // such item gives "#3", and a name not in the list gives IndexOf −1 and so "#0".
        string[] order = Reference.storage.gameItems.Where(p => p.isActive && p.isGameEnable && p.isManualActivate && p.isSingleItem).Select(p => p.name).ToArray();
        return "click GameScreen/#" + (System.Array.IndexOf(order, name) + 1) + "/multiButton/button";
    }

    /// <summary>A touch, as the typed line gives it (screen point of the object, then the InputManager
    /// raycast), on the nearest touch zone of a T that still lies ahead of the clones.</summary>
    static bool TouchAhead<T>() where T : Component
    {
        // The reference point is the first clone in the list, not the leading one that PlayThrough
        // uses.
        Persona persona = Persona.instCounter.FirstOrDefault();
        if (persona == null) return false;
        // Zones up to 60 units behind that clone still count. Of the zones left, the one with the
        // lowest x is the nearest.
        Touchable target = Object.FindObjectsOfType<Touchable>()
            .Where(t => t.gameObject.activeInHierarchy && t.GetComponentInParent<T>() != null && t.transform.position.x > persona.transform.position.x - 60f)
            .OrderBy(t => t.transform.position.x).FirstOrDefault();
        if (target == null) return false;
        // The point comes through the main camera, so the InputManager's raycast from that screen
        // point reaches the same zone.
        Vector2 screen = Camera.main.WorldToScreenPoint(target.transform.position);
        // Began and Ended each get a frame of their own, and the touches are then cleared for a
        // frame so the next touch starts fresh: three frames per touch.
        Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Began, tapCount = 1 });
        Runner.Step(1);
        Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Ended, tapCount = 1 });
        Runner.Step(1);
        Input.SetTouches();
        Runner.Step(1);
        return true;
    }

    /// <summary>Plays on, solving every box and taking every biomass ahead of the clones.</summary>
    static void PlaySafely(int frames)
    {
        // Each pass touches at most one box and one biomass, each the nearest to the first clone.
        // A pass can therefore take up to 3 + 3 + 5 = 11 frames while i rises by 5, so the
        // argument counts passes of five rather than exact frames.
        for (int i = 0; i < frames; i += 5)
        {
            TouchAhead<Trap_2_Box>();
            TouchAhead<Biomass>();
            Runner.Step(5);
        }
    }

    /// <summary>Touches every box still unsolved on the screen.</summary>
    static void SolveBoxesOnScreen()
    {
        // Where is evaluated lazily as the loop runs, so each box's solved state is read after the
        // touches made before it.
        foreach (Trap_2_Box box in Object.FindObjectsOfType<Trap_2_Box>().Where(b => !BoxSolved(b)))
        {
            Vector2 screen = Camera.main.WorldToScreenPoint(box.transform.position);
            // Boxes whose screen x lies outside 0..Screen.width are skipped; their y is not
            // checked.
            if (screen.x < 0f || screen.x > Screen.width) continue;
            Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Began, tapCount = 1 });
            Runner.Step(1);
            Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Ended, tapCount = 1 });
            Runner.Step(1);
            Input.SetTouches();
            Runner.Step(1);
        }
        // Ten frames after the last touch let the touched boxes change state before callers read
        // them.
        Runner.Step(10);
    }

    /// <summary>
    /// A box counts as solved once its child "_Collider" is inactive; every box must have such a
    /// child, or the .gameObject call fails.
    /// </summary>
    static bool BoxSolved(Trap_2_Box box) => !box.transform.Find("_Collider").gameObject.activeSelf;

    /// <summary>Plays on as a player would: touches every trap part ahead of the leading clone (a toxic flow and a
    /// conveyor once: a second touch turns them on again), swipes a hatch down, and sends a new clone from the game screen when
    /// none is left. Returns the kinds of trap the run brought. With a condition it stops once that holds, and leaves the
    /// monsters that have a weapon marker to the items.</summary>
    static HashSet<System.Type> PlayThrough(int frames, System.Func<bool> until = null)
    {
        // Gathered every round from all Trap components in the scene, whatever their distance from
        // the clones.
        var kinds = new HashSet<System.Type>();
        // Parts already touched or swiped. It keeps a hatch from being swiped twice, and a toxic
        // flow or conveyor from being touched again, which would turn it back on.
        var once = new HashSet<Touchable>();
        // The condition is checked before each ten-frame step; with none, 3000 frames gives 300
        // rounds, plus two frames for each touch made.
        for (int i = 0; i < frames && (until == null || !until()); i += 10)
        {
            Runner.Step(10);
            foreach (Trap trap in Object.FindObjectsOfType<Trap>()) kinds.Add(trap.GetType());
            // The lead is the clone with the highest x.
            Persona lead = Persona.instCounter.OrderByDescending(p => p.transform.position.x).FirstOrDefault();
            if (lead == null)
            {
                // With no clone left, a new one is bought only while the game screen is on top; on
                // any other page the round just waits.
                if (Page("GameScreen")) Runner.Execute(Item("addClone"));
                continue;
            }
            // The window runs from 100 units behind to 900 ahead of the lead. End places and
            // arsenals are left out because touching them opens the elevator and arsenal screens.
            // When a condition is given, attack-marker parts are left for the facts to use items
            // on. ToArray takes the list before any touch changes the scene.
            foreach (Touchable part in Object.FindObjectsOfType<Touchable>().Where(t => t.gameObject.activeInHierarchy
                && t.GetComponentInParent<Trap>() != null && t.GetComponentInParent<EndPlace>() == null && t.GetComponentInParent<Arsenal>() == null
                && (until == null || t.GetComponentInParent<AttackMarker>() == null)
                && t.transform.position.x > lead.transform.position.x - 100f && t.transform.position.x < lead.transform.position.x + 900f).ToArray())
            {
                if (part.GetComponentInParent<Trap_6_Hatch>() != null)
                {
                    // The swipe is a typed drag of 200 downward on the hatch's touch path;
                    // once.Add limits it to one swipe per hatch part, and a hatch part is never
                    // touched.
                    if (once.Add(part)) Runner.Execute("drag Trap_6_Hatch/Button/Touch 0 -200");
                    continue;
                }
                // For these two kinds, once.Add returns false from the second sighting on, so they
                // are touched only the first time. Every other part is touched in each round it
                // stays inside the window.
                if ((part.GetComponentInParent<Trap_24_ToxicFlow>() != null || part.GetComponentInParent<Trap_1_Conveyor>() != null) && !once.Add(part)) continue;
                Vector2 screen = Camera.main.WorldToScreenPoint(part.transform.position);
                Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Began, tapCount = 1 });
                Runner.Step(1);
                Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Ended, tapCount = 1 });
                Runner.Step(1);
                // No frame follows the clearing here; the next round's ten-frame step does that
                // work.
                Input.SetTouches();
            }
        }
        // Holds every kind seen in any round, including traps the clones never reached.
        return kinds;
    }

    [Fact]
    public void AHarderRunBringsTheOtherTrapsAndTouchesGetTheClonesThrough()
    {
        // The large balance leaves room for the new clones PlayThrough buys whenever none is left.
        Menu(100000, level: 17); // difficulty 5.1: every kind of trap can come
        // A precision of 3 compares the two values to three decimal places.
        Assert.Equal(5.1f, Reference.level.difficultFactor, 3);
        HashSet<System.Type> kinds = PlayThrough(3000);
        Assert.Contains(typeof(Trap_6_Hatch), kinds);
        Assert.DoesNotContain(Runner.Output, l => l.StartsWith("nothing to touch")); // the hatch was swiped
        // At least six kinds must appear besides the box, biomass, end place and arsenal; if the
        // check fails, the message lists the names that were found.
        Assert.True(kinds.Count(k => k != typeof(Trap_2_Box) && k != typeof(Biomass) && k != typeof(EndPlace) && k != typeof(Arsenal)) >= 6, string.Join(", ", kinds.Select(k => k.Name)));
        Assert.True(Reference.storage.trapsCompleted >= 20, "traps " + Reference.storage.trapsCompleted);
        Assert.True(Reference.storage.distance > 120.0, "distance " + Reference.storage.distance);
        // Any output line beginning with "Exception" fails the fact.
        Assert.DoesNotContain(Runner.Output, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ARunIsPlayed()
    {
        Menu();
        Runner.Step(60);
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal("GameScreen", Reference.gui.TopActivePage);
        // Assert.Single returns the only clone: a first start begins its run with exactly one.
        Persona clone = Assert.Single(Persona.instCounter);
        StartPlaceGeneration start = Object.FindObjectOfType<StartPlaceGeneration>();
        // The clone must start within 256 units either side of the start place.
        Assert.InRange(clone.transform.position.x, start.transform.position.x - 256f, start.transform.position.x + 256f);
        float startX = clone.transform.position.x;
        // This is the farthest generated piece at the start; later the track must reach more than
        // 2000 units past it.
        float lastPiece = Object.FindObjectsOfType<GenerationObject>().Max(p => p.transform.position.x);

        PlaySafely(60);
        // After 60 frames of safe play, up to 900 more frames are allowed for a box to appear.
        Assert.True(RunUntil(() => Object.FindObjectsOfType<Trap_2_Box>().Length > 0, 900));
        int solved = Object.FindObjectsOfType<Trap_2_Box>().Count(BoxSolved);
        // The typed touch goes through the "Trap2/_Collider/Touch" path, and the solved count must
        // rise by exactly one. It must therefore land on a box that was not yet solved.
        Runner.Execute("touch Trap2/_Collider/Touch");
        Runner.Step(10);
        Assert.Equal(solved + 1, Object.FindObjectsOfType<Trap_2_Box>().Count(BoxSolved));

        // 82 passes of safe play, each of at least five frames.
        PlaySafely(410);
        StorageProperty storage = Reference.storage;
        Assert.NotEmpty(Persona.instCounter);
        // Checks index 0 of the clone list, which must stand more than 3000 units past the start.
        Assert.True(Persona.instCounter[0].transform.position.x > startX + 3000f, "x " + Persona.instCounter[0].transform.position.x);
        Assert.True(Object.FindObjectsOfType<GenerationObject>().Max(p => p.transform.position.x) > lastPiece + 2000f);
        Assert.True(storage.trapsCompleted >= 2, "traps " + storage.trapsCompleted);
        Assert.True(storage.level >= 2, "level " + storage.level);
        // Skill points are tied to the levels gained since level 1: reaching level 3 must leave 2
        // points.
        Assert.Equal(storage.level - 1, storage.skillPoint);
        Assert.True(storage.biomassa > 0, "biomassa " + storage.biomassa);
        Assert.True(storage.distance > 30.0, "distance " + storage.distance);
    }

    [Fact]
    public void TheRecordMarkPaysTheCloneThatReachesItAfterAMonsterShotCrossedIt()
    {
        Menu();
        Reference.storage.distanceRecord = 5; // past it, the record mark is generated
        Trap_Record record = null;
        // Up to 600 passes of safe play, searching for the record mark after each one. If none
        // appears, record stays null and the fact fails at the next line.
        for (int i = 0; i < 3000 && record == null; i += 5)
        {
            PlaySafely(5);
            record = Object.FindObjectsOfType<Trap_Record>().FirstOrDefault();
        }
        // The shot is placed 70 units to the right of the mark and 40 units below it.
        GameObject shot = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Effects/FlyingAssShot"), record.transform.position + new Vector3(70f, -40f, 0f), Quaternion.identity);
        Runner.Step(2); // in the mark's trigger before any clone
        // The shot is removed after its two frames, so from here on only clones reach the mark.
        Object.Destroy(shot);
        Biomass biomass = record.transform.Find("Biomass3").GetComponent<Biomass>();
        // The reward is the mark's child "Biomass3". Each check also plays five frames safely, so
        // more than 600 frames can pass before the wait ends.
        Assert.True(RunUntil(() => { PlaySafely(5); return biomass.isCollect; }, 600));
    }

    [Fact]
    public void WhenNoCloneIsLeftTheFinishScreenGivesTheBonus()
    {
        Menu();
        Assert.True(UntilNoClone()); // the clone runs into the first box it does not touch
        Runner.Step(30);
        Assert.Equal("GameScreen", Reference.gui.TopActivePage);
        Assert.Equal(0.1f, Time.timeScale); // the slow time of the revive offer
        StorageProperty storage = Reference.storage;
        // The static bonus is read while the revive offer is still up, before the finish screen
        // shows.
        int bonus = FinishScreen.bonus;
        // Bonus = traps × cost + deaths × cost + distance × cost, rounded. For example, 2 traps at
        // 10, 1 death at 5 and a distance of 12.4 at 1 give 37.4, which rounds to 37;
        // Mathf.RoundToInt sends a .5 to the even integer.
        Assert.Equal(Mathf.RoundToInt((float)(storage.trapsCompleted * storage.trapsCompletedCost + storage.clonesDie * storage.clonesDieCost + storage.distance * storage.distanceCost)), bonus);

        Assert.True(RunUntil(() => Page("FinishScreen"), 2000)); // LevelManager.FAIL_TIME in slow time
        Runner.Step(10);
        Assert.Equal("FinishScreen", Reference.gui.TopActivePage);
        // Menu started the balance at 0, so the whole balance is now the bonus.
        Assert.Equal(bonus, storage.biomassa);
        Assert.Equal(storage.distance, storage.distanceRecord);
        // The saved PlayerPrefs value under "StorageProperty/biomassa" must match too. Both sides
        // are compared as strings, so the stored type does not matter.
        Assert.Contains(EngineHost.PlayerPrefsValues(), p => p.Key == "StorageProperty/biomassa" && p.Value.ToString() == bonus.ToString());

        Runner.Execute("click FinishScreen/*/mainPanel/continueButton");
        Runner.Step(30);
        Assert.Equal("Game", Application.loadedLevelName);
        // After continue, the Game scene is loaded again with the begin screen on top and the
        // bonus still in the balance.
        Assert.Equal("BeginScreen", Reference.gui.TopActivePage);
        Assert.Equal(bonus, Reference.storage.biomassa);
        Assert.True(Reference.storage.distanceRecord > 0.0);
    }

    [Fact]
    public void ARunStartedAfterAWaitOnTheBeginScreenReachesTheFinish()
    {
        // When it is not the first start, the begin screen stays up and no clone is made until run
        // is clicked.
        Menu(isFirstStart: false);
        Runner.Step(300); // the level's time stands still while the menu is shown
        Assert.Empty(Persona.instCounter);
        Runner.Execute("click BeginScreen/*/right/down/runButton");
        // Nothing touches the boxes here, so the run must end by itself within 4000 frames.
        Assert.True(RunUntil(() => Page("FinishScreen"), 4000));
        Assert.True(Reference.storage.distanceRecord > 0.0);
    }

    [Fact]
    public void BoostersPickedOnTheBeginScreenAreBoughtWhenTheRunStarts()
    {
        Menu(1000, false, 2);
        Runner.Step(20);
        Assert.Equal("BeginScreen", Reference.gui.TopActivePage);
        // The blocks stand in the order of their level: health, magnet, coolDown, fist, bioPlus, ... gun (level 5).
        Runner.Execute("click BeginScreen/*/helpers/#0/#5"); // defence needs level 3: locked, not picked
        // Four more clicks are made, but only three names become active once the run starts, and
        // they stay in click order.
        Runner.Execute("click BeginScreen/*/helpers/#0/#0");
        Runner.Execute("click BeginScreen/*/helpers/#0/#1");
        Runner.Execute("click BeginScreen/*/helpers/#0/#2");
        Runner.Execute("click BeginScreen/*/helpers/#0/#3");
        Assert.Equal(1000, Reference.storage.biomassa); // paid only when the run starts

        Runner.Execute("click BeginScreen/*/right/down/runButton");
        Runner.Step(20);
        Assert.Equal("GameScreen", Reference.gui.TopActivePage);
        Assert.Equal(new[] { "health", "magnet", "coolDown" }, Reference.storage.activeBonus.Select(p => p.name));
        // Health costs 100 and the next two cost 100 and 150: 1000 − 350 = 650.
        Assert.Equal(1000 - 100 - 100 - 150, Reference.storage.biomassa);
        Assert.True(Reference.level.isAutoCollectBiomassa); // the magnet is on in the run
        Assert.Contains(Reference.storage.activeTimeBonus, p => p.item.name == "magnet");
    }

    [Fact]
    public void ManualItemsAreUsedFromTheGameScreenAndPaidFor()
    {
        Menu(1000, false, 3);
        Runner.Step(20);
        Runner.Execute("click BeginScreen/*/helpers/#0/#5"); // defence (120)
        Runner.Execute("click BeginScreen/*/helpers/#0/#3"); // fist (80)
        Runner.Execute("click BeginScreen/*/right/down/runButton");
        Runner.Step(100);
        Runner.Execute(Item("addClone"));
        Assert.Equal(2, Persona.instCounter.Count);
        // Each manual use is paid at the moment it is clicked on the game screen. The clone leaves
        // 750, defence then 680 (70), and the fist 640 (40).
        Assert.Equal(750, Reference.storage.biomassa);
        Runner.Execute(Item("defence"));
        Assert.Equal(680, Reference.storage.biomassa);
        StorageProperty.ItemDetail fist = Reference.storage.GetGameItemDetail("fist");
        int amount = fist.amount;
        Runner.Execute(Item("fist"));
        // One fist use from the game screen adds three to the fist count.
        Assert.Equal(amount + 3, fist.amount);
        Assert.Equal(640, Reference.storage.biomassa);

        // At 10 biomass a clone cannot be bought. The click opens the not-enough message and
        // pauses the level, and neither the clone count nor the balance changes.
        Reference.storage.biomassa = 10;
        Runner.Execute(Item("addClone"));
        Assert.Equal("NotBiomassMessageScreen", Reference.gui.TopActivePage);
        Assert.True(Reference.level.isPause);
        Assert.Equal(2, Persona.instCounter.Count);
        Assert.Equal(10, Reference.storage.biomassa);
    }

    [Fact]
    public void AFistPickedForTheRunHitsAMonsterThroughItsMarker()
    {
        Menu(1000, false, 10); // difficulty 3: the bomb worm comes
        Runner.Step(20);
        Runner.Execute("click BeginScreen/*/helpers/#0/#3");
        Runner.Execute("click BeginScreen/*/right/down/runButton");
        StorageProperty.ItemDetail fist = Reference.storage.GetGameItemDetail("fist");
        Trap_20_BombWorm worm = null;
        // The condition both ends the play and stores the worm: one still alive within 300 units
        // of the first clone. Because a condition is given, PlayThrough leaves attack-marker parts
        // alone, so the worm reaches this point untouched.
        PlayThrough(3000, () => Persona.instCounter.Count > 0 && (worm = Object.FindObjectsOfType<Trap_20_BombWorm>().FirstOrDefault(w => !w.isDeath
            && (w.transform.position - Persona.GetInstByFirstPosition().transform.position).magnitude < 300f)) != null);
        // The fist marker shows because the fist was picked for the run.
        Assert.True(worm.transform.Find("AttackMarker/Markers/fist").gameObject.activeInHierarchy);
        Assert.False(worm.transform.Find("AttackMarker/Markers/bomb").gameObject.activeSelf); // not picked: no bomb from the marker
        int amount = fist.amount;
        // The typed touch names the marker, not the worm itself; it must use exactly one fist and
        // kill the worm.
        Runner.Execute("touch AttackMarker/Markers/fist");
        Assert.Equal(amount - 1, fist.amount);
        Assert.True(worm.isDeath);
    }

    [Fact]
    public void AFlyingMonsterCountsItsKillOnceAndExplodesUnderABomb()
    {
        Menu(100000, level: 14); // difficulty 4.2: the flying monster comes
        Trap_27_FlyingAss monster = null;
        // Play stops once some flying monster's "Monster" child lies inside the viewport, with
        // both coordinates strictly between 0 and 1.
        PlayThrough(3000, () => (monster = Object.FindObjectsOfType<Trap_27_FlyingAss>().FirstOrDefault(m =>
            { Vector3 at = Camera.main.WorldToViewportPoint(m.transform.Find("Monster").position); return at.x > 0f && at.x < 1f && at.y > 0f && at.y < 1f; })) != null);
        int kills = 0;
        // Kills are counted only from here on, so only the two hits below can add to the count.
        Reference.mess.Listen(GameEvent.KILL_MONSTER, e => kills++);
        Spine.AnimationState sprite = monster.transform.Find("Monster/SkeletonSprite").GetComponent<Spine.Unity.SkeletonAnimation>().state;
        Runner.Execute("touch Trap27/Monster/Touch");
        Assert.Equal("damage", sprite.GetCurrent(0).Animation.Name); // one of its two lives: no kill yet
        Assert.Equal(0, kills);
        // The message is sent by name with a damage of 1. This second hit must play "explode" and
        // raise exactly one kill.
        monster.SendMessage("OnDamageGun", 1f); // a bomb's burst
        Assert.Equal("explode", sprite.GetCurrent(0).Animation.Name);
        Assert.Equal(1, kills);
    }

    [Fact]
    public void AClonelessRunIsRevivedForItsPrice()
    {
        // A balance of 500 pays for the revive.
        Menu(500);
        Assert.True(UntilNoClone());
        Runner.Step(30);
        // The boxes still on screen are solved first, so the revived clone does not meet them
        // unsolved.
        SolveBoxesOnScreen();
        // Balance and price are read before the click, so the assert can check that exactly the
        // item's fullCost is taken.
        int biomassa = Reference.storage.biomassa, price = Reference.storage.GetGameItemDetail("addClone").fullCost;
        Runner.Execute(REVIVE);
        Assert.Single(Persona.instCounter);
        Assert.Equal(biomassa - price, Reference.storage.biomassa);
        Runner.Step(10);
        Assert.Equal(1f, Time.timeScale); // the revive offer is gone
        Assert.Equal("GameScreen", Reference.gui.TopActivePage);
    }

    [Fact]
    public void PauseResumeRestartAndTheSwitchesThatStay()
    {
        Menu();
        Runner.Step(100);
        Runner.Execute(PAUSE);
        Runner.Step(30);
        Assert.Equal("PauseScreen", Reference.gui.TopActivePage);
        // A time scale of 0 stops the level while the pause screen is up.
        Assert.Equal(0f, Time.timeScale);
        // Each click turns its option off; both are checked straight after.
        Runner.Execute("click PauseScreen/PlayButton/musicButton");
        Runner.Execute("click PauseScreen/PlayButton/soundButton");
        Assert.False(Reference.sound.GetLocal(AudioOption.MUSIC).active);
        Assert.False(Reference.sound.GetLocal(AudioOption.SFX).active);
        Runner.Execute("click PauseScreen/PlayButton/playButton");
        Runner.Step(20);
        Assert.Equal("GameScreen", Reference.gui.TopActivePage);
        Assert.True(Reference.level.isPlay);

        Runner.Execute(PAUSE);
        Runner.Step(30);
        // Restart asks first. After ok the begin screen is on top, and both switches are still
        // off; the GUI channel is asserted off as well.
        Runner.Execute("click PauseScreen/PlayButton/restartButton");
        Assert.Equal("RestartMessageScreen", Reference.gui.TopActivePage);
        Runner.Execute("click RestartMessageScreen/*/window/okButton");
        Runner.Step(30);
        Assert.Equal("BeginScreen", Reference.gui.TopActivePage);
        Assert.False(Reference.sound.GetLocal(AudioOption.MUSIC).active);
        Assert.False(Reference.sound.GetLocal(AudioOption.SFX).active);
        Assert.False(Reference.sound.GetLocal(AudioOption.GUI).active);
    }

    /// <summary>Plays on safely until an end place stands on the screen.</summary>
    static bool UntilEndPlaceOnScreen()
    {
        // At most 600 passes of safe play. The nearest active end place counts once its screen x
        // is under 80% of the width, for example under 768 on a screen 960 wide.
        for (int i = 0; i < 3000; i += 5)
        {
            EndPlace end = Object.FindObjectsOfType<EndPlace>().Where(e => e.gameObject.activeInHierarchy).OrderBy(e => e.transform.position.x).FirstOrDefault();
            if (end != null && Camera.main.WorldToScreenPoint(end.transform.position).x < Screen.width * 0.8f) return true;
            PlaySafely(5);
        }
        return false;
    }

    [Fact]
    public void TheElevatorOffersTheLocationsOpenAtTheLevel()
    {
        Menu(1000);
        Assert.True(UntilEndPlaceOnScreen());
        Reference.storage.level = 2; // the run may have raised it: below Location2's level
        int biomassa = Reference.storage.biomassa;
        Runner.Execute("touch EndPlace/Touch");
        Runner.Step(20);
        Assert.Equal("ElevatorControlsScreen", Reference.gui.TopActivePage);
        // The toggles for the current location and the next one are found by their full paths
        // under the popup container.
        UnityEngine.UI.Toggle here = GameObject.Find("GUI_Popups/SelectLevelWindow/Levels/Game").GetComponent<UnityEngine.UI.Toggle>();
        UnityEngine.UI.Toggle next = GameObject.Find("GUI_Popups/SelectLevelWindow/Levels/Location2").GetComponent<UnityEngine.UI.Toggle>();
        Assert.True(here.isOn);
        Assert.False(next.interactable); // Location2 needs level 3
        Assert.NotNull(GameObject.Find("GUI_Popups/SelectLevelWindow/Levels/Location2/LevelRequired"));
        // Clicking the locked location leaves its toggle off.
        Runner.Execute("click GUI_Popups/SelectLevelWindow/Levels/Location2");
        Assert.False(next.isOn);
        // No ad button is shown for moving on.
        Assert.Null(GameObject.Find("GUI_Popups/SelectLevelWindow/BottomPanelMove/ButtonMoveAd"));

        Runner.Execute("click GUI_Popups/SelectLevelWindow/BottomPanelMove/ButtonMove"); // run further
        Assert.True(RunUntil(() => Page("GameScreen"), 100));
        Assert.Null(GameObject.Find("GUI_Popups")); // the closed panel's container is gone
        // Running on past the elevator takes no biomass.
        Assert.Equal(biomassa, Reference.storage.biomassa);
        Assert.Equal("Game", Application.loadedLevelName);
    }

    [Fact]
    public void TheElevatorTakesItsFeeToTheNextLocation()
    {
        Menu(1000);
        // Level 3 opens Location2, which the other elevator fact shows needs level 3.
        Reference.storage.level = 3;
        Runner.Step(60);
        // A second clone is bought, so two clones ride the elevator.
        Runner.Execute(Item("addClone"));
        Assert.True(UntilEndPlaceOnScreen());
        int clones = Persona.instCounter.Count;
        Runner.Execute("touch EndPlace/Touch");
        Runner.Step(20);
        Runner.Execute("click GUI_Popups/SelectLevelWindow/Levels/Location2");
        // The move button shows a fee of 200, and the click must take exactly that amount.
        Assert.Equal("200", GameObject.Find("GUI_Popups/SelectLevelWindow/BottomPanelMove/ButtonMove/Label").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Null(GameObject.Find("GUI_Popups/SelectLevelWindow/BottomPanelMove/ButtonMoveAd")); // the ad choice finds no ad
        int biomassa = Reference.storage.biomassa;
        Runner.Execute("click GUI_Popups/SelectLevelWindow/BottomPanelMove/ButtonMove");
        Assert.Equal(biomassa - 200, Reference.storage.biomassa);
        // Up to 900 frames are allowed for the new scene, its game screen and a clone to all be
        // present.
        Assert.True(RunUntil(() => Application.loadedLevelName == "Location2" && Page("GameScreen") && Persona.instCounter.Count > 0, 900));
        // No further fee is taken after the load.
        Assert.Equal(biomassa - 200, Reference.storage.biomassa);
        Assert.Equal(2, clones);
        Assert.Equal(clones, Persona.instCounter.Count); // the clones ride on to the next location
        Reference.app.RestartLoadMenuAndStartLocation(); // back to the start location (the app's flow state is static)
        Runner.Step(10);
        Assert.Equal("Game", Application.loadedLevelName);
        Runner.Execute("click BeginScreen/*/right/down/runButton"); // a new run: the ride's clones stay behind
        Assert.True(RunUntil(() => Persona.instCounter.Count > 0, 300));
        Assert.Single(Persona.instCounter);
    }

    [Fact]
    public void TheArsenalSellsAmmunition()
    {
        Menu(1000);
        StorageProperty.WeaponDetail.Weapon pistol = StorageProperty.WeaponDetail.Weapon.PISTOL;
        Reference.storage.SetHaveWeapons(pistol, true);
        Runner.Step(60);
        Runner.Execute("touch Arsenal/Touch");
        Runner.Step(20);
        Assert.Equal("ArsenalScreen", Reference.gui.TopActivePage);
        Assert.True(Reference.level.isPause);
        StorageProperty.WeaponDetail detail = Reference.storage.GetWeaponDetail(pistol);
        int ammunition = Reference.storage.GetWeaponAmmunition(pistol);
        Runner.Execute("click GUI_Popups/ArsenalWindow/ContentPanels/RightPanel/ScrollRect/ScrollContent/AmmoButton(Clone)");
        // One buy adds one clip, and the cost is taken rounded down: a cost of 12.7 takes 12.
        Assert.Equal(ammunition + detail.ammunitionClip, Reference.storage.GetWeaponAmmunition(pistol));
        Assert.Equal(1000 - Mathf.FloorToInt(detail.ammunitionCost), Reference.storage.biomassa);
        Runner.Execute("click GUI_Popups/ArsenalWindow/ButtonClose");
        // Closing the arsenal returns to the game screen and the level plays again.
        Assert.True(RunUntil(() => Page("GameScreen"), 100));
        Assert.True(Reference.level.isPlay);
    }

    [Fact]
    public void AmmunitionIsNotSoldForTooLittleBiomass()
    {
        // With only 10 biomass, no clip can be bought.
        Menu(10);
        Reference.storage.SetHaveWeapons(StorageProperty.WeaponDetail.Weapon.PISTOL, true);
        Runner.Step(60);
        Runner.Execute("touch Arsenal/Touch");
        Runner.Step(20);
        int ammunition = Reference.storage.GetWeaponAmmunition(StorageProperty.WeaponDetail.Weapon.PISTOL);
        Runner.Execute("click GUI_Popups/ArsenalWindow/ContentPanels/RightPanel/ScrollRect/ScrollContent/AmmoButton(Clone)");
        Assert.Equal(ammunition, Reference.storage.GetWeaponAmmunition(StorageProperty.WeaponDetail.Weapon.PISTOL));
        Assert.Equal(10, Reference.storage.biomassa);
        Assert.Equal("NoBiomassMessageScreen", Reference.gui.TopActivePage);
    }

    // Rules the jobs rest on.

    [Fact]
    public void APickedBoosterIsDroppedByASecondClick()
    {
        Menu(1000, false);
        Runner.Step(20);
        // A second click on the same block drops the pick, so nothing is bought and the magnet
        // stays off.
        Runner.Execute("click BeginScreen/*/helpers/#0/#1");
        Runner.Execute("click BeginScreen/*/helpers/#0/#1");
        Runner.Execute("click BeginScreen/*/right/down/runButton");
        Runner.Step(20);
        Assert.Empty(Reference.storage.activeBonus);
        Assert.False(Reference.level.isAutoCollectBiomassa);
    }

    [Fact]
    public void HealthIsNotPaidWhileNoCloneIsHurt()
    {
        Menu(1000, false);
        Runner.Step(20);
        Runner.Execute("click BeginScreen/*/helpers/#0/#0"); // health (100)
        Runner.Execute("click BeginScreen/*/right/down/runButton");
        Runner.Step(100);
        // Using health with no clone hurt takes nothing more: only the 100 paid at the start
        // leaves the 1000, giving 900.
        Runner.Execute(Item("health"));
        Assert.Equal(900, Reference.storage.biomassa);
    }

    [Fact]
    public void WeaponsCycleThroughTheOwnedOnesAndSpendTheirAmmunition()
    {
        Menu(1000);
        Runner.Step(100);
        StorageProperty storage = Reference.storage;
        LevelManager level = Reference.level;
        level.SelectWeapon(StorageProperty.WeaponDetail.Weapon.NONE); // the choice is static: an earlier run's may be there
        // With no weapon the damage is 1.
        Assert.Equal(1f, level.GetWeaponDamage(false)); // bare hands
        // The first weapon that is active, not automatic and not NONE.
        StorageProperty.WeaponDetail pistol = storage.weapons.First(p => p.weapon != StorageProperty.WeaponDetail.Weapon.NONE && !p.isAutomatic && p.isActive);
        storage.SetHaveWeapons(pistol.weapon, true);
        // Starting from NONE, the next weapon is the one just marked as owned.
        level.SelectNextWeapon();
        Assert.Equal(pistol.weapon, level.selectedWeapon);
        int ammunition = storage.GetWeaponAmmunition(pistol.weapon);
        Assert.True(level.isUseWeapon);
        Assert.Equal(pistol.damage, level.GetWeaponDamage(false));
        Assert.Equal(0f, level.GetWeaponDamage(true)); // a single-shot weapon does nothing while held
        // Across the two damage calls exactly one round is spent.
        Assert.Equal(ammunition - 1, storage.GetWeaponAmmunition(pistol.weapon));
        // With only this weapon owned, the next selection wraps back to NONE.
        level.SelectNextWeapon();
        Assert.Equal(StorageProperty.WeaponDetail.Weapon.NONE, level.selectedWeapon);
    }
}
