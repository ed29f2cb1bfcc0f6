/*
 * Drives the whole program through Runner with text commands ("click" plus a path, "frames n",
 * "console", "key") and checks the saved values in Reference.storage. Each test starts on its own
 * temporary data folder. Starting again with Runner.Start on the same folder reloads what was
 * saved there, which is how the tests check that values last across runs. Screen changes take
 * several frames, so each click that changes page is followed by WaitFor before the next step or
 * assertion.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Saved progress, the upgrade screen (skills and levels) and the first start.</summary>
public class ProgressTests
{
    /// <summary>
    /// Each constant below is a complete command line for Runner.Execute: the click command
    /// followed by the path to one upgrade-screen button.
    /// </summary>
    const string UPGRADE = "UpgradeScreen/UpgradeScreen/";
    const string POWER = "click " + UPGRADE + "footer/container/bar/powerBtn";
    const string STAMINA = "click " + UPGRADE + "footer/container/bar/staminaBtn";
    const string AGILITY = "click " + UPGRADE + "footer/container/bar/agilityBtn";
    const string LEVEL_UP = "click " + UPGRADE + "footer/container/levelupButton";
    const string RESET = "click " + UPGRADE + "footer/container/resetBtn/resetBtn";
    const string CONTINUE = "click " + UPGRADE + "footer/container/continueBtn";
    const string BACK = "click " + UPGRADE + "head/backButton";

    /// <summary>Steps the loop (10 frames a line) until the GUI's top page is the given one.</summary>
    static void WaitFor(string page, int lines = 40)
    {
        // Stops as soon as the page is on top, or after the given number of lines (at most 400
        // frames with the default). The ?. allows for the GUI not existing yet, and the Assert
        // then reports the page that was actually reached.
        for (int i = 0; i < lines && Reference.gui?.TopActivePage != page; i++) Runner.Execute("frames 10");
        Assert.Equal(page, Reference.gui.TopActivePage);
    }

    /// <summary>Starts the program on a save that has seen its first start and opens the upgrade
    /// screen from the menu (start screen: single player; begin screen: upgrade button).</summary>
    static StorageProperty OpenUpgradeScreen(string data, int biomass = 0, int skillPoints = 0)
    {
        Runner.Start(data);
        StorageProperty storage = Reference.storage;
        // The flags are written and saved before any click, so the program starts from these
        // values and takes the menu route described above.
        storage.isFirstStart = false;
        storage.biomassa = biomass;
        storage.skillPoint = skillPoints;
        storage.Save();
        Runner.Execute("click StartScreen/singlePlayerButton");
        WaitFor("BeginScreen");
        Runner.Execute("click BeginScreen/BeginScreen/left/down/upgradeButton");
        WaitFor("UpgradeScreen");
        return Reference.storage;
    }

    static string Data()
    {
        // A new empty folder for each call, so no saved progress carries over from another test.
        return Directory.CreateTempSubdirectory().FullName;
    }

    // Also the command console's job: its gb gives biomass, its rd deletes the saved values.
    [Fact]
    public void ProgressSurvivesRestartAndResetDataClearsIt()
    {
        string data = Data();
        Runner.Start(data);
        // Tested below: gb leaves 10000 biomass, which survives the restart.
        Runner.Execute("console gb");
        StorageProperty s = Reference.storage;
        s.level = 4; s.skillPoint = 2; s.life = 3; s.stamina = 2; s.agility = 1;
        s.distanceRecord = 1234.5;
        s.SetHaveWeapons(StorageProperty.WeaponDetail.Weapon.PISTOL, true);
        s.tutorials = new[] { 1, 3 };
        s.Save();

        // Same folder again, so the values saved above have to come back from storage.
        Runner.Start(data);
        s = Reference.storage;
        Assert.Equal(10000, s.biomassa);
        Assert.Equal(new[] { 4, 2 }, new[] { s.level, s.skillPoint });
        Assert.Equal(new[] { 3f, 2f, 1f }, new[] { s.life, s.stamina, s.agility });
        Assert.Equal(1234.5, s.distanceRecord);
        Assert.True(s.GetHaveWeapons(StorageProperty.WeaponDetail.Weapon.PISTOL));
        Assert.Equal(new[] { 1, 3 }, s.tutorials);

        // After rd and a restart every value is back to its start: level 1, all others 0, no
        // tutorials, and a first start again.
        Runner.Execute("console rd");
        Runner.Start(data);
        s = Reference.storage;
        Assert.Equal(new[] { 0, 1, 0 }, new[] { s.biomassa, s.level, s.skillPoint });
        Assert.Equal(new[] { 0f, 0f, 0f }, new[] { s.life, s.stamina, s.agility });
        Assert.Equal(0d, s.distanceRecord);
        Assert.False(s.GetHaveWeapons(StorageProperty.WeaponDetail.Weapon.PISTOL));
        Assert.Null(s.tutorials);
        Assert.True(s.isFirstStart);
    }

    [Fact]
    public void UpgradeSpendsSkillPointsResetGivesThemBackContinueSavesBackDoesNot()
    {
        string data = Data();
        // Trace with 3 points: power twice (1 left), reset (3 again), then stamina and agility (1
        // left). That gives life 0, stamina 1, agility 1.
        StorageProperty s = OpenUpgradeScreen(data, skillPoints: 3);
        Runner.Execute(POWER);
        Runner.Execute(POWER);
        Runner.Execute(RESET);
        Runner.Execute(STAMINA);
        Runner.Execute(AGILITY);
        Assert.Equal(3, s.skillPoint); // nothing is stored before continue
        Runner.Execute(CONTINUE);
        WaitFor("BeginScreen");
        Assert.Equal(new[] { 0f, 1f, 1f }, new[] { s.life, s.stamina, s.agility });
        Assert.Equal(1, s.skillPoint);

        Runner.Execute("click BeginScreen/BeginScreen/left/down/upgradeButton");
        WaitFor("UpgradeScreen");
        Runner.Execute(POWER);
        // Back drops the pending power point, so life and skill points stay as continue saved
        // them.
        Runner.Execute(BACK);
        WaitFor("BeginScreen");
        Assert.Equal(0f, s.life);
        Assert.Equal(1, s.skillPoint);

        // The restart shows that continue wrote the values to disk, not only to the object in
        // memory.
        Runner.Start(data);
        s = Reference.storage;
        Assert.Equal(new[] { 0f, 1f, 1f }, new[] { s.life, s.stamina, s.agility });
        Assert.Equal(1, s.skillPoint);
    }

    [Fact]
    public void SkillStopsAtItsMaximum()
    {
        StorageProperty s = OpenUpgradeScreen(Data(), skillPoints: 12);
        // 12 points and 12 clicks: power stops at skillMax, so 12 − skillMax points stay unspent.
        for (int i = 0; i < 12; i++) Runner.Execute(POWER);
        Runner.Execute(CONTINUE);
        WaitFor("BeginScreen");
        Assert.Equal(s.skillMax, s.life);
        Assert.Equal(12 - (int)s.skillMax, s.skillPoint);
    }

    [Fact]
    public void BuyingALevelSpendsBiomassAndGivesASkillPoint()
    {
        string data = Data();
        StorageProperty s = OpenUpgradeScreen(data, biomass: 1000);
        // Read before the purchase, so the check uses the price that was actually paid.
        int cost = s.costBioLevelCurrent;
        Runner.Execute(LEVEL_UP);
        Runner.Execute(CONTINUE);
        WaitFor("BeginScreen");
        // One purchase: level 1 becomes 2, the cost comes off the 1000 biomass, and one skill
        // point is gained.
        Assert.Equal(new[] { 2, 1000 - cost, 1 }, new[] { s.level, s.biomassa, s.skillPoint });
    }

    [Fact]
    public void TooLittleBiomassOpensTheMessageInsteadOfALevel()
    {
        StorageProperty s = OpenUpgradeScreen(Data(), biomass: 10);
        Runner.Execute(LEVEL_UP);
        WaitFor("NotBiomassMessageScreen");
        Runner.Execute("frames 30"); // a click while the message fades in is ignored
        Runner.Execute("click NotBiomassMessageScreen/NotBiomassMessageScreen/window/closeButton");
        WaitFor("UpgradeScreen");
        Runner.Execute(LEVEL_UP);
        WaitFor("NotBiomassMessageScreen");
        Runner.Execute("frames 30");
        Runner.Execute("key Escape"); // closes the message, not the upgrade screen under it
        WaitFor("UpgradeScreen");
        Runner.Execute(CONTINUE);
        WaitFor("BeginScreen");
        // Neither attempt changed anything: level 1, biomass 10, no skill points.
        Assert.Equal(new[] { 1, 10, 0 }, new[] { s.level, s.biomassa, s.skillPoint });
    }
}
