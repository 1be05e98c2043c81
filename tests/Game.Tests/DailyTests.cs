/*
 * Exercises the menu's daily systems: attendance rewards and the daily reset, the three daily
 * quests, the booster, the challenge entries and the timed prize box. Menu builds the data
 * singletons, with the equipment, materials and consumables the rewards can hand out. It also
 * builds the main menu with group A's badge, a level 3 hero and the reward popup, and the fields
 * gdm, menu, notif and groupA keep these for the tests. Booster, Challenge, Viewer and Box each
 * add one feature's widgets under the menu. Each test then runs frames or timed waits before
 * asserting on preferences, labels and active flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NiobiumStudios;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DailyTests
{
    GameDataManager gdm;
    MainMenu menu;
    GetItemNotification notif;
    DailyGroupNotif groupA;

    /// <summary>
    /// Gets a component at a path under root through InventoryTests.Child and sets its object's
    /// active flag. This lets parts that must start hidden, such as badges and popups, be built
    /// closed.
    /// </summary>
    static T Ui<T>(Component root, string path, bool active = true) where T : Component
    {
        T c = InventoryTests.Child<T>(root, path);
        c.gameObject.SetActive(active);
        return c;
    }

    /// <summary>
    /// Works like Ui but also wires the button's click to the named method on target, so a tap
    /// reaches that method.
    /// </summary>
    static UIButton Button(Component root, string path, MonoBehaviour target, string method)
    {
        UIButton b = Ui<UIButton>(root, path);
        b.onClick.Add(new EventDelegate(target, method));
        return b;
    }

    /// <summary>
    /// Builds an item database with one item per id, using the id as the name and a stack of 999.
    /// </summary>
    static ItemDatabase Db(GameObject go, params string[] ids)
    {
        ItemDatabase db = go.AddComponent<ItemDatabase>();
        db.database = new List<Item>();
        foreach (string id in ids)
        {
            Item i = ScriptableObject.CreateInstance<Item>();
            i.id = i.m_name = id;
            i.stack = 999;
            db.database.Add(i);
        }
        return db;
    }

    /// <summary>
    /// Stores a time hoursAgo before now, in the round-trip "o" format with the invariant culture.
    /// For example, 25 gives a time one day and one hour back, so a full day has passed.
    /// </summary>
    static void SavedTime(string key, double hoursAgo)
    {
        PlayerPrefs.SetString(key, DateTime.Now.AddHours(-hoursAgo).ToString("o", CultureInfo.InvariantCulture));
    }

    // The menu scene: the data singletons (every item the prize box can draw at the start of the
    // story), the hub's daily group badge, the hero (level 3) and the reward popup.
    void Menu(int progress)
    {
        Host.LoadScene("menu");
        GameObject data = new GameObject("data");
        // Components are added while the object is inactive. Their Awake only runs at
        // SetActive(true), after all fields are set.
        data.SetActive(false);
        gdm = data.AddComponent<GameDataManager>();
        data.AddComponent<AttributeModifiers>();
        gdm.mainData = data.AddComponent<PlayerAttributes>();
        gdm.consume = data.AddComponent<PlayerConsumable>();
        InventoryManager im = data.AddComponent<InventoryManager>();
        im.equipmentSheet = ScriptableObject.CreateInstance<EquipmentSheet>();
        im.equipmentSheet.equipments = new List<Equipment>();
        // Each key gets a common (_c) and a rare (_r) piece, 14 equipment entries in all.
        foreach (string key in new[] { "a10armor", "a10glove", "a10shoes", "a10weapon", "e10weapon", "l10weapon", "s10weapon" })
        {
            foreach (string r in new[] { "_c", "_r" })
            {
                Equipment e = ScriptableObject.CreateInstance<Equipment>();
                e.id = e.m_name = key + r;
                e.rarity = r == "_c" ? Rarity.common : Rarity.rare;
                im.equipmentSheet.equipments.Add(e);
            }
        }
        im.equipDatabase = data.AddComponent<EquipmentDatabase>();
        im.materialDatabase = Db(data, "ironbar", "cloth", "voids", "dull_gem", "shining_gem", "radiant_gem", "jewel_courage_e",
            "jewel_protection_e", "jewel_endurance_e", "relic_frag_a", "relic_frag_w");
        im.consumeDatabase = Db(data, "medred", "medblue", "maxred", "maxblue");
        data.AddComponent<DailyQuest>();
        data.AddComponent<AdManager>();
        data.SetActive(true);
        // Progress is set after activation; the quests are gated at 12 and the booster at 23
        // against this value.
        gdm.stageProgress = progress;

        menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        menu.gameObject.AddComponent<BackFunction>();
        menu.defaultBtnSet = Ui<Transform>(menu, "buttons").gameObject;
        groupA = Ui<DailyGroupNotif>(menu, "dailyA");
        groupA.notifier = Ui<Transform>(menu, "dailyA/badge", false).gameObject;
        menu.dailyGroupA = groupA.gameObject;
        menu.charRef = Host.MakePrefab("hero").AddComponent<PlayerStatus>();
        menu.charRef.level = 3;
        notif = Ui<GetItemNotification>(menu, "notif");
        notif.popup = Ui<Transform>(menu, "notif/popup", false).gameObject;
        notif.prizeBoxPart = Ui<Transform>(menu, "notif/popup/box", false).gameObject;
        notif.itemsLabel = Ui<UILabel>(menu, "notif/popup/items");
    }

    DailyBooster Booster()
    {
        DailyBooster b = Ui<DailyBooster>(menu, "dailyA/booster");
        b.activateBtn = Button(menu, "dailyA/booster/activate", b, "ActivateBooster").gameObject;
        b.activateBtn.SetActive(false);
        b.info = Ui<UILabel>(menu, "dailyA/booster/info", false);
        b.notifier = Ui<Transform>(menu, "dailyA/booster/badge", false).gameObject;
        b.group = groupA;
        return b;
    }

    // A button of the daily challenge group (the dailyB panel).
    DailyBButtons Challenge(DailyB mode)
    {
        Ui<UIPanel>(menu, "dailyB");
        Ui<TweenAlpha>(menu, "dailyB").enabled = false;
        Ui<DailyGroupNotif>(menu, "dailyB").notifier = Ui<Transform>(menu, "dailyB/badge", false).gameObject;
        DailyBButtons b = Ui<DailyBButtons>(menu, "dailyB/" + mode);
        b.challenge = mode;
        Ui<UISprite>(b, "flash");
        b.flash = Ui<TweenAlpha>(b, "flash");
        b.flash.enabled = false;
        b.progress = Ui<UISlider>(b, "progress");
        b.entryLabel = Ui<UILabel>(b, "entry");
        return b;
    }

    QuestViewer Viewer()
    {
        Ui<Transform>(menu, "quests", false);
        QuestViewer v = Ui<QuestViewer>(menu, "quests", false);
        // Builds three quest rows; row i's claim button calls CompleteTaskA, CompleteTaskB or
        // CompleteTaskC, picked by "ABC"[i].
        v.questObject = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            v.questObject[i] = Ui<Transform>(v, "q" + i);
            Ui<UILabel>(v, "q" + i + "/Title");
            Ui<UILabel>(v, "q" + i + "/Desc");
            Button(v, "q" + i + "/Claim", v, "CompleteTask" + "ABC"[i]);
            Ui<Transform>(v, "q" + i + "/Check");
        }
        v.claimAllBtn = Button(v, "all", v, "ClaimReward").gameObject;
        v.clearLabel = Ui<UILabel>(v, "clear");
        v.notifier = Ui<Transform>(v, "badge", false).gameObject;
        v.group = groupA;
        menu.dqViewer = v;
        return v;
    }

    [Fact]
    public void ADueDailyRewardIsClaimedShownStampedAndResetsTheDay()
    {
        Host.Reset();
        // LastReward 1, with the last claim 25 hours ago, makes a reward due. The test expects the
        // reward at index 1 to be paid and LastReward to move on to 2.
        PlayerPrefs.SetInt("LastReward", 1);
        SavedTime("LastRewardTime", 25);
        // The quest progress, booster quota and fox hunger set here are the values the daily reset
        // is expected to clear.
        PlayerPrefs.SetInt("task0", (int)QuestType.clear);
        PlayerPrefs.SetInt("task0_progress", 3);
        PlayerPrefs.SetInt("dailyBoosterQuota", 4);
        PlayerPrefs.SetInt("premium", 1);
        Menu(30);
        gdm.fox_hunger = 50;
        DailyRewards rewards = new GameObject("rewards").AddComponent<DailyRewards>();
        // Rewards are read by position, so the second entry, 500 gold, is the one paid and shown
        // as "Gold x500".
        rewards.rewards = new List<Reward> { new Reward { unit = "ruby", reward = 10 }, new Reward { unit = "gold", reward = 500 }, new Reward { unit = "ruby", reward = 20 } };
        menu.attendance = Ui<Transform>(menu, "attendance", false).gameObject;
        Attendance a = Ui<Attendance>(menu, "attendanceLogic");
        a.claimButton = Ui<UIButton>(a, "claim");
        a.textTimeDue = Ui<UILabel>(a, "due");
        a.stamps = new[] { Ui<Transform>(a, "s1").gameObject, Ui<Transform>(a, "s2").gameObject, Ui<Transform>(a, "s3").gameObject };
        a.readyNotif = Ui<Transform>(a, "ready", false).gameObject;
        a.questViewer = Viewer();
        a.dailyBooster = Booster();
        a.challenge_treasure = Challenge(DailyB.treasure);
        a.challenge_march = Challenge(DailyB.march);
        a.challenge_chaos = Challenge(DailyB.chaotic);
        Host.Frame();

        Assert.Equal(2, PlayerPrefs.GetInt("LastReward"));
        Assert.Equal(500, gdm.gold);
        Assert.Equal("Gold x500", notif.itemsLabel.text);
        Assert.True(notif.popup.activeSelf);
        Assert.True(menu.attendance.activeSelf);
        // After the second reward two stamps are active and the third stays off.
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(a.stamps, s => s.activeSelf));
        Assert.Equal(0, PlayerPrefs.GetInt("task0_progress"));
        Assert.False(PlayerPrefs.HasKey("dailyBoosterQuota"));
        Assert.True(groupA.notifier.activeSelf);
        // After the reset, with premium set, three march entries are expected.
        Assert.Equal(3, PlayerPrefs.GetInt("entry_march"));
        Assert.Equal(0, gdm.fox_hunger);

        Host.Frame();
        // The countdown to the next reward starts at a full day, so within the first second it
        // reads 24:00:00 or 23:59:5x.
        Assert.Matches("^Next reward in (23:59:5.|24:00:00)$", a.textTimeDue.text);
        Assert.False(a.claimButton.isEnabled);
        // The second frame must not claim again, so LastReward stays 2.
        Assert.Equal(2, PlayerPrefs.GetInt("LastReward"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FinishedQuestsPayFiveRubiesOnceAndAllThreeTenMore()
    {
        Host.Reset();
        PlayerPrefs.SetInt("task0", (int)QuestType.bossSlay);
        PlayerPrefs.SetInt("task1", (int)QuestType.earn);
        PlayerPrefs.SetInt("task2", (int)QuestType.upgrade);
        PlayerPrefs.SetInt("task2_progress", 5);
        Menu(12);
        QuestViewer v = Viewer();
        Host.Frame();
        Assert.True(groupA.notifier.activeSelf);

        // Twelve boss kills and 60000 gold go past the goals, and progress stops at each goal: 10
        // and 50000.
        for (int i = 0; i < 12; i++) gdm.BossSlain(1);
        gdm.AddGold(60000);
        Assert.Equal(10, PlayerPrefs.GetInt("task0_progress"));
        Assert.Equal(50000, PlayerPrefs.GetInt("task1_progress"));
        Assert.True(groupA.notifier.activeSelf);

        v.gameObject.SetActive(true);
        Host.Frame();
        Assert.Equal("Boss Hunt", v.questObject[0].Find("Title").GetComponent<UILabel>().text);
        Assert.EndsWith("(10/10)", v.questObject[0].Find("Desc").GetComponent<UILabel>().text);
        // Each claim pays only once, so a second tap on the same button is refused. Three claims
        // give 15 rubies, 5 each.
        for (int i = 0; i < 3; i++)
        {
            GameObject claim = v.questObject[i].Find("Claim").gameObject;
            Assert.True(UICamera.Tap(claim));
            Assert.False(UICamera.Tap(claim));
        }
        Assert.Equal(15, gdm.ruby);
        // Claiming all adds 10 more, 25 in total, and it also works only once.
        Assert.True(UICamera.Tap(v.claimAllBtn));
        Assert.False(UICamera.Tap(v.claimAllBtn));

        Assert.Equal(25, gdm.ruby);
        Assert.Equal(1, PlayerPrefs.GetInt("task2_claimed"));
        Assert.Equal(1, PlayerPrefs.GetInt("task_all_claimed"));
        // With everything claimed, the group badge goes off.
        Assert.False(groupA.notifier.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void QuestsDoNotCountBeforeStageProgressTwelve()
    {
        Host.Reset();
        PlayerPrefs.SetInt("task0", (int)QuestType.bossSlay);
        Menu(11);
        Host.Frame();

        // At progress 11 a boss kill counts nothing; counting starts at 12.
        gdm.BossSlain(1);

        Assert.Equal(0, PlayerPrefs.GetInt("task0_progress"));
    }

    [Fact]
    public void TheBoosterIsActivatedOnceADayForTenMissions()
    {
        Host.Reset();
        Menu(23);
        DailyBooster b = Booster();
        Host.Frame();

        // Init decides whether the button and badge show; at progress 23 the booster can be
        // activated.
        b.Init();
        Assert.True(groupA.notifier.activeSelf);
        Assert.True(UICamera.Tap(b.activateBtn));

        // Activation gives ten uses for the day.
        Assert.Equal(10, PlayerPrefs.GetInt("dailyBoosterQuota"));
        Assert.Equal("Booster is Active. Usage remaining : 10", b.info.text);
        Assert.False(b.activateBtn.activeSelf);
        Assert.False(groupA.notifier.activeSelf);
        // A used-up quota leaves the button hidden and shows the come-back message.
        PlayerPrefs.SetInt("dailyBoosterQuota", 0);
        b.Init();
        Assert.False(b.activateBtn.activeSelf);
        Assert.Equal("No charges left. Come back tomorrow!", b.info.text);
    }

    [Fact]
    public void TheBoosterStaysLockedBeforeStageProgressTwentyThree()
    {
        Host.Reset();
        Menu(22);
        DailyBooster b = Booster();
        Host.Frame();

        // At 22 the booster stays locked, with no button and no badge.
        b.Init();

        Assert.False(b.activateBtn.activeSelf);
        Assert.False(groupA.notifier.activeSelf);
    }

    [Fact]
    public void HoldingAChallengeTakesAnEntryAndStartsItsStage()
    {
        Host.Reset();
        PlayerPrefs.SetInt("entry_treasure", 2);
        Menu(30);
        DailyBButtons b = Challenge(DailyB.treasure);
        Host.Frame();
        // The entry label uses an NGUI colour tag: white here while entries are left, and red
        // ([ff0000]) in the chaos case below.
        Assert.Equal("[ffffff]Entry : 2", b.entryLabel.text);

        // A one-second hold followed by a release must reset the slider to 0, so an interrupted
        // hold starts nothing.
        UICamera.Notify(b.gameObject, "OnPress", true);
        Host.Run(1f);
        UICamera.Notify(b.gameObject, "OnPress", false);
        Host.Frame();
        Assert.Equal(0f, b.progress.value);
        UICamera.Notify(b.gameObject, "OnPress", true);
        // A 1.6 s hold completes. It spends one entry (2 → 1) and sends the game through the load
        // scene to "treasure".
        Host.Run(1.6f);

        Assert.Equal(1, PlayerPrefs.GetInt("entry_treasure"));
        Assert.Equal("treasure", PlayerPrefs.GetString("loadLevel"));
        Assert.Equal("load", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WithoutEntriesOnlyTheChaosStageRunsAndWithoutReward()
    {
        Host.Reset();
        Menu(30);
        DailyBButtons treasure = Challenge(DailyB.treasure);
        DailyBButtons chaos = Challenge(DailyB.chaotic);
        Host.Frame();
        // With no entries the treasure slider is hidden, and even a two-second hold keeps the
        // menu.
        Assert.False(treasure.progress.gameObject.activeSelf);
        Assert.Equal("[ff0000]Reward : 0", chaos.entryLabel.text);

        UICamera.Notify(treasure.gameObject, "OnPress", true);
        Host.Run(2f);
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        UICamera.Notify(chaos.gameObject, "OnPress", true);
        Host.Run(1.6f);

        // Chaos still runs without entries, but it marks chaosNoReward.
        Assert.Equal("chaotic", PlayerPrefs.GetString("loadLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("chaosNoReward"));
        Assert.Equal("load", SceneManager.GetActiveScene().name);
    }

    PrizeBox Box(float hoursLeft)
    {
        // The box timer lasts maxTime, 2 hours. Saving the last time 2 − hoursLeft hours back
        // leaves hoursLeft on the timer; for example, Box(1.5) saves 0.5 h ago and shows 01:30:00.
        SavedTime("TimedRewardTime", 2 - hoursLeft);
        new GameObject("timer").AddComponent<TimedRewards>().maxTime = 2;
        menu.prizeList = Ui<Transform>(menu, "prizeList").gameObject;
        PrizeBox p = Ui<PrizeBox>(menu, "prizeBox");
        p.prizeBoxWindow = Ui<Transform>(p, "window").gameObject;
        p.buttonClaim = Button(p, "window/claim", p, "ClaimReward");
        Ui<UILabel>(p, "window/claim/label");
        p.textInfo = Ui<UILabel>(p, "window/info");
        p.readyNotif = Ui<Transform>(p, "ready", false).gameObject;
        p.adsReadyNotif = Ui<Transform>(p, "adsReady", false).gameObject;
        p.adsInterval = 2;
        p.instantBtn = Button(p, "window/instant", p, "InstantUnlock").gameObject;
        p.instantRubyCost = Ui<UILabel>(p, "window/instant/cost");
        MouseOrbit orbit = Ui<MouseOrbit>(menu, "camera");
        orbit.gameObject.AddComponent<AudioSource>();
        orbit.chest = Ui<Transform>(menu, "chest");
        orbit.lid = Ui<Transform>(menu, "chest/lid");
        return p;
    }

    [Fact]
    public void AnAdMovesThePrizeBoxOnAndTheOpenBoxGivesItsRewards()
    {
        Host.Reset();
        Menu(0);
        PrizeBox p = Box(1.5f);
        Host.Run(1.5f);
        // About 1.5 hours are left. The seconds may tick during the run, which is why 29:5x is
        // also accepted.
        Assert.Matches("^01:(29:5.|30:00)$", p.textInfo.text);
        Assert.False(p.buttonClaim.isEnabled);

        // After waiting out the ad interval, the claim button acts as an ad and takes an hour off,
        // from 01:30 to 00:30.
        Host.Run(2f);
        Assert.True(UICamera.Tap(p.buttonClaim.gameObject));
        Host.Frame();
        Assert.Matches("^00:(29:5.|30:00)$", p.textInfo.text);
        // A second ad straight away is refused. After another wait, the next ad brings the timer
        // to zero and the box becomes ready.
        Assert.False(UICamera.Tap(p.buttonClaim.gameObject));
        Host.Run(3f);
        Assert.True(UICamera.Tap(p.buttonClaim.gameObject));
        Host.Frame();
        Assert.Equal("Ready to Claim!", p.textInfo.text);
        Assert.True(p.readyNotif.activeSelf);
        Assert.False(p.instantBtn.activeSelf);
        // With the box ready, the same button claims it; 2.1 s lets the opening finish before the
        // rewards are checked.
        Assert.True(UICamera.Tap(p.buttonClaim.gameObject));
        Host.Run(2.1f);

        Assert.False(p.readyNotif.activeSelf);
        Assert.True(notif.popup.activeSelf && notif.prizeBoxPart.activeSelf);
        string[] lines = notif.itemsLabel.text.Split('\n');
        // The claim must give at least seven reward lines with rubies first, at least 4 rubies and
        // 12000 gold, and some materials.
        Assert.True(lines.Length >= 7);
        Assert.StartsWith("Ruby x", lines[0]);
        Assert.True(gdm.ruby >= 4 && gdm.gold >= 12000);
        Assert.NotEmpty(InventoryManager.instance.materialData);
        // After a claim the timer restarts at two hours and the instant-unlock button is back.
        Assert.Matches("^(01:59:..|02:00:00)$", p.textInfo.text);
        Assert.True(p.instantBtn.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RubiesUnlockThePrizeBoxOnlyWhenThePlayerHasThem()
    {
        Host.Reset();
        Menu(0);
        PrizeBox p = Box(0.5f);
        gdm.ruby = 2;
        Host.Frame();
        // With half an hour left, an instant unlock costs 3 rubies.
        Assert.Equal("3", p.instantRubyCost.text);

        // With only 2 rubies the tap is accepted but spends nothing, and it opens the prize list
        // instead.
        Assert.True(UICamera.Tap(p.instantBtn));
        Host.Frame();
        Assert.Equal(2, gdm.ruby);
        Assert.True(menu.prizeList.activeSelf);
        gdm.ruby = 5;
        UICamera.Tap(p.instantBtn);
        Host.Frame();

        // With 5 rubies the unlock costs 3, leaving 2, and makes the box ready.
        Assert.Equal(2, gdm.ruby);
        Assert.False(menu.prizeList.activeSelf);
        Assert.Equal("Ready to Claim!", p.textInfo.text);
    }
}
