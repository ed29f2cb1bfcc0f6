using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Parse;
using UnityEngine;
using Xunit;
using ZenmeNix;

/// <summary>The service-facing jobs driven through the start program's typed lines.</summary>
public class ServiceTests
{
    const string REWARD_YESTERDAY = "click GUI_Social_DailyStats/RowRewards/6/RewardButton";

    /// <summary>A new start of the game on its own saved data. What the game keeps in statics for the
    /// app's run (the daily stats columns, the reminders' once-a-run flags, the chosen weapon) starts afresh, as in a new process; data keeps the saved values of an earlier start.</summary>
    static string NewStart(string data = null)
    {
        typeof(SocialDailyStatsScreen).GetField("_dataColumnes", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(RemindersManager).GetField("isLocalNotificationsScheduled", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(RemindersManager).GetField("canScheduleLocalNotifications", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(RemindersManager).GetField("useLocalNotifications", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        typeof(LevelManager).GetField("_selectedWeapon", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, StorageProperty.WeaponDetail.Weapon.NONE);
        Runner.Start(data ??= Directory.CreateTempSubdirectory().FullName);
        return data;
    }

    /// <summary>Steps frames until the condition holds (backend answers come back from the thread pool).</summary>
    static bool StepUntil(Func<bool> done, int frames = 300)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Runner.Step(1);
            Thread.Sleep(1);
        }
        return done();
    }

    /// <summary>The saved value of a StorageProperty field, as the saved-values file holds it.</summary>
    static string Saved(string field)
    {
        object value = EngineHost.PlayerPrefsValues().FirstOrDefault(p => p.Key == "StorageProperty/" + field).Value;
        return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    static string Label(string path)
    {
        GameObject go = GameObject.Find(path);
        UnityEngine.UI.Text text = go != null ? go.GetComponent<UnityEngine.UI.Text>() : null;
        return text != null ? text.text : null;
    }

    static bool Printed(string text)
    {
        return Runner.Output.Any(line => line.Contains(text));
    }

    /// <summary>The backend holds a daily score of the (signed-in) player for yesterday.</summary>
    static void ReportScoreYesterday(int score)
    {
        Func<DateTime> clock = ParseCloud.Clock;
        try
        {
            ParseCloud.Clock = () => clock().AddDays(-1);
            ParseCloud.CallFunctionAsync<string>("reportDailyScore", new System.Collections.Generic.Dictionary<string, object> { { "value", score }, { "gpgsUserId", Environment.UserName } }).Wait();
        }
        finally
        {
            ParseCloud.Clock = clock;
        }
    }

    // The GUI_Messages popups: the console's location popups are shown one after the other, each with its location's name.
    [Fact]
    public void PopupMessagesShowOneAfterTheOther()
    {
        NewStart();
        Runner.Execute("console pml");
        Runner.Step(200);
        Func<string, string, string> popup = (shown, title) => "[PopupMessage] " + shown + ": PopupMessageData object: [name=NewLocationMessage, header=, title=" + title + ", sprite(is null?)=True]";
        Assert.Equal(new[] { popup("Shown", "Sewers"), popup("Hidden", "Sewers"), popup("Shown", "Location 2"), popup("Hidden", "Location 2") },
            Runner.Output.Where(l => l.StartsWith("[PopupMessage]")));
    }

    // (4) Daily stats and rewards.
    [Fact]
    public void DailyStatsOpenOnNewBonusDateAndRewardIsPaidOnce()
    {
        ReportScoreYesterday(300);
        NewStart();
        Assert.True(StepUntil(() => Reference.gui.TopActivePage == "SocialDailyStatsScreen"));
        // Yesterday's column is filled once the backend's scores and date are in: the player's score is the top one, so the reward is 500.
        Assert.True(StepUntil(() => Label("GUI_Social_DailyStats/RowRewards/6/RewardButton/LabelBiomass") == "500"));
        int before = Reference.storage.biomassa;
        Runner.Execute(REWARD_YESTERDAY);
        Runner.Execute(REWARD_YESTERDAY);
        Assert.Equal(before + 500, Reference.storage.biomassa);
        Assert.Equal((before + 500).ToString(), Saved("biomassa"));
    }

    const string BUY_PACK1 = "click ShopScreen/*/panels/dragContainer/panel0/buyButton";

    /// <summary>With TestPays set only for this call, the typed line buys for real (the stand-in's switch is reset after).</summary>
    static void Paid(string line)
    {
        StorePlugin.TestPays = true;
        try
        {
            Runner.Execute(line);
            Runner.Step(5);
        }
        finally
        {
            StorePlugin.TestPays = false;
        }
    }

    /// <summary>From the start menu into the Game scene: the first start plays a run at once, later ones open the begin screen.</summary>
    static void StartSingle(string page)
    {
        Runner.Execute("click StartScreen/singlePlayerButton");
        Assert.True(StepUntil(() => Application.loadedLevelName == "Game" && Reference.gui != null && Reference.gui.TopActivePage == page, 600),
            Application.loadedLevelName + " " + (Reference.gui != null ? Reference.gui.TopActivePage : "-"));
        Runner.Step(10);
    }

    // (1) Buy biomass in the shop.
    [Fact]
    public void ShopPurchaseIsCancelledUnlessPaidThenCreditedOnce()
    {
        NewStart();
        StartSingle("GameScreen");
        int purchased = 0;
        Reference.mess.Listen(GameEvent.BIOMASS_PURCHASED, e => purchased++);
        int before = Reference.storage.biomassa;
        Runner.Execute("click GameScreen/ShopButton");
        Assert.True(StepUntil(() => Reference.gui.TopActivePage == "ShopScreen"));
        Runner.Execute(BUY_PACK1);
        Runner.Step(3);
        Assert.True(Printed("[StorePlugin] purchase cancelled: inapp.biomass_1"));
        Assert.Equal(before, Reference.storage.biomassa);
        Paid(BUY_PACK1);
        Assert.Equal(before + 1000, Reference.storage.biomassa);
        Assert.Equal((before + 1000).ToString(), Saved("biomassa"));
        Assert.Equal(1, purchased);
        Runner.Execute("click ShopScreen/*/head/backButton");
        Assert.True(StepUntil(() => Reference.gui.TopActivePage == "GameScreen"));
    }

    [Fact]
    public void CompromisedPurchaseIsNotCredited()
    {
        NewStart();
        Reference.storage.isFirstStart = false;
        Reference.storage.Save();
        StartSingle("BeginScreen");
        int before = Reference.storage.biomassa;
        Runner.Execute("click BeginScreen/*/head/plusButton");
        Assert.True(StepUntil(() => Reference.gui.TopActivePage == "ShopScreen"));
        // The purchase data is altered after the store signed it (as a tampered receipt would be).
        StorePlugin.PurchaseSuccessfulEvent += Tamper;
        try
        {
            Paid(BUY_PACK1);
        }
        finally
        {
            StorePlugin.PurchaseSuccessfulEvent -= Tamper;
        }
        Assert.True(Printed("[ShopEventsHandler] OnConsumeSuccessful, productId = inapp.biomass_1"));
        Assert.Equal(before, Reference.storage.biomassa);
        Runner.Execute("click ShopScreen/*/head/backButton");
        Assert.True(StepUntil(() => Reference.gui.TopActivePage == "BeginScreen"));
    }

    static void Tamper(string productId)
    {
        StorePurchase purchase = StorePlugin.Instance.GetProduct(productId).Purchase;
        purchase.OriginalJson = purchase.OriginalJson.Replace("biomass_1", "biomass_3");
    }

    // (2) Choose, unlock or buy a weapon on the begin screen.
    [Fact]
    public void WeaponIsChosenUnlockedWithBiomassAndPremiumGoesToBilling()
    {
        NewStart();
        Reference.storage.isFirstStart = false;
        Runner.Execute("console gb");
        StartSingle("BeginScreen");
        Runner.Execute("click BeginScreenWeapon");
        Runner.Execute("click BeginScreenWeapon/unlockButton");
        Assert.True(Reference.storage.GetHaveWeapons(StorageProperty.WeaponDetail.Weapon.PISTOL));
        Assert.Equal(10000 - 300, Reference.storage.biomassa);
        Assert.Equal(StorageProperty.WeaponDetail.Weapon.PISTOL, Reference.level.selectedWeapon);
        Runner.Execute("click BeginScreenWeapon");
        Runner.Execute("click BeginScreenWeapon");
        Runner.Execute("click BeginScreenWeapon/purchaseButton");
        Runner.Step(2);
        Assert.True(Printed("[StorePlugin] purchase cancelled: inapp.premium_weapon_rifle"));
        Assert.False(Reference.storage.GetHaveWeapons(StorageProperty.WeaponDetail.Weapon.RIFLE));
        Paid("click BeginScreenWeapon/purchaseButton");
        Assert.True(Reference.storage.GetHaveWeapons(StorageProperty.WeaponDetail.Weapon.RIFLE));
        Assert.Equal(StorageProperty.WeaponDetail.Weapon.RIFLE, Reference.level.selectedWeapon);
        Runner.Execute("click BeginScreen/*/right/down/runButton");
        Assert.Equal(10000 - 300, Reference.storage.biomassa); // the begin screen's balance saw the unlock
    }

    // (3) Achievements and leaderboards: signed in at the start (the device has internet), a run sends what it reached and its score.
    [Fact]
    public void SignedInRunSendsItsAchievementsAndScoreThatTheButtonsShow()
    {
        NewStart();
        Assert.True(StepUntil(() => SocialPlugin.Init));
        Runner.Execute("console gb");
        StartSingle("GameScreen");
        Assert.True(StepUntil(() => Reference.gui.TopActivePage == "FinishScreen", 3000));
        Runner.Step(30);
        Assert.True(Printed("[SocialPlugin] ReportProgress achievement_biomass_1000 = 100: sent"));
        Runner.Execute("click FinishScreen/*/mainPanel/achievementsButton");
        Runner.Execute("click FinishScreen/*/mainPanel/leaderboardButton");
        Assert.True(Printed("achievement_biomass_1000 100%"));
        Assert.True(Printed("leaderboard_distance: 1. " + Environment.UserName));
    }

    // Signed out and offline, what a run reached waits in failToSendAchievements (saved); after a restart online it is sent at the finish.
    [Fact]
    public void OfflineAchievementsWaitSavedAndAreSentAtALaterFinish()
    {
        string data = NewStart();
        try
        {
            Runner.Execute("console slo");
            Runner.Execute("network off");
            Runner.Execute("console gb");
            StartSingle("GameScreen");
            Assert.True(StepUntil(() => Reference.gui.TopActivePage == "FinishScreen", 3000));
            Runner.Step(30);
            Assert.Equal("achievement_biomass_1000;achievement_biomass_10000;", Saved("failToSendAchievements"));
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        NewStart(data);
        StartSingle("BeginScreen");
        Runner.Execute("click BeginScreen/*/right/down/runButton");
        Assert.True(StepUntil(() => Reference.gui.TopActivePage == "FinishScreen", 3000));
        Runner.Step(30);
        Assert.True(Printed("[SocialPlugin] ReportProgress achievement_biomass_10000 = 100: sent"));
        Assert.Equal("", Saved("failToSendAchievements"));
    }

    // (6) Invite friends.
    [Fact]
    public void InviteOfferShowsTheTermsFirstThenTheInvitePlugin()
    {
        NewStart();
        StartSingle("GameScreen");
        Runner.Execute("click InviteFriendsOffer/inviteButton");
        Assert.True(StepUntil(() => Reference.gui.TopActivePage == "InviteTermsScreen"));
        Runner.Execute("click GUI_Popups/InviteTerms/ButtonInvite");
        Assert.True(StepUntil(() => Reference.gui.TopActivePage != "InviteTermsScreen"));
        Assert.True(Printed("[AppInvitesPlugin] Starting service..."));
        // Once an invitation was reported, the offer goes straight to the plug-in.
        SocialStorage.Instance.InvitationsReported = 1;
        Runner.Execute("click InviteFriendsOffer/inviteButton");
        Runner.Step(5);
        Assert.False(Reference.gui.IsActivatePage("InviteTermsScreen"));
    }

    // (7) Reminders.
    [Fact]
    public void RemindersAreBuiltOnceWhenTheConfigAllows()
    {
        NewStart();
        StartSingle("GameScreen");
        Assert.True(StepUntil(() => Printed("[Parse Plugin] GetValue: prod_useLocalNotifications=True")));
        Runner.Step(5);
        Assert.Equal(1, Runner.Output.Count(line => line == "[RemindersManager] reset old sheduled reminders with new ones"));
    }

    [Fact]
    public void ConfigThatForbidsRemindersIsLogged()
    {
        Parse.ParseConfig.SetServerValue("prod_useLocalNotifications", false);
        try
        {
            NewStart();
            StartSingle("GameScreen");
            Assert.True(StepUntil(() => Printed("[RemindersManager] scheduled reminders not set because of Parse config")));
            Runner.Step(5);
            Assert.False(Printed("[RemindersManager] reset old sheduled reminders with new ones"));
        }
        finally
        {
            Parse.ParseConfig.SetServerValue("prod_useLocalNotifications", null);
        }
    }
}
