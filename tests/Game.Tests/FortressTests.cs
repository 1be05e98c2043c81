/*
 * Tests the fortress mode from two sides: the menu and the endless fortress run itself. The menu
 * shows per-hero records, posts the last run to an HTTP leaderboard and lists the board. The menu
 * tests seed the board through HTTP, build a MenuFortres with every reference it reads, and poll
 * frames until the asynchronous replies arrive. The run tests turn a minimal built stage into a
 * fortress, clear floors by damaging every enemy with the "Enemy" tag, and read the saved score
 * back through GameUtility.ExtractChallengeScore. Each test starts from Host.Reset.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using Xunit;

public class FortressTests
{
    // The leaderboard service's stand-in, on a free loopback port; the run's proxy setting sends the
    // code's fixed URL there.
    static readonly int port = new LeaderboardServer("priv=pub").Start(0);

    /// <summary>
    /// Advances the host one frame at a time, sleeping 4 ms between frames so HTTP replies can
    /// arrive, and gives up silently after 500 frames; a condition that never comes true shows up
    /// as the failing assertion after the call.
    /// </summary>
    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++)
        {
            Host.Frame();
            Thread.Sleep(4);
        }
    }

    static string Board(string path)
    {
        // The request goes to the leaderboard's fixed host, which the test's default proxy
        // redirects to the local server, so seeding and reading the board take the same route as
        // the menu's own requests.
        return new HttpClient().GetStringAsync("http://dreamlo.com/lb/" + path).Result;
    }

    static UILabel Label(string name)
    {
        return new GameObject(name).AddComponent<UILabel>();
    }

    static UILabel[] Record(string name)
    {
        return new[] { Label(name + "Floor"), Label(name + "Time") };
    }

    static MenuFortres Menu()
    {
        // The object stays inactive while its references are assigned, so the component's Awake
        // and OnEnable, which Unity defers on an inactive object, run only at SetActive(true) and
        // find every field filled.
        GameObject go = new GameObject("fortress");
        go.SetActive(false);
        MenuFortres m = go.AddComponent<MenuFortres>();
        m.privateCode = "priv";
        m.publicCode = "pub";
        m.experimentalNotice = new GameObject("notice");
        m.loadingNotif = new GameObject("loading");
        m.resultTween = new GameObject("result").AddComponent<TweenScale>();
        m.resultText = new GameObject("resultText").transform;
        m.resultText.gameObject.AddComponent<TweenPosition>();
        m.resultText.gameObject.AddComponent<TweenPosition>();
        m.tfloor = Label("floor");
        m.ttime = Label("time");
        m.record_alaster = Record("alaster");
        m.record_edna = Record("edna");
        m.record_louisa = Record("louisa");
        m.record_zerav = Record("zerav");
        m.LBTable = new GameObject("table");
        m.LBTable.AddComponent<UITable>();
        m.LBItemPrefab = Host.MakePrefab("row");
        ECLeaderboardItems row = m.LBItemPrefab.AddComponent<ECLeaderboardItems>();
        row.rank = Label("rank");
        row.username = Label("name");
        row.floor = Label("floor");
        row.time = Label("time");
        // The labels and the icon are parented under the row prefab so that each copy the menu
        // instantiates gets its own set.
        foreach (UILabel l in new[] { row.rank, row.username, row.floor, row.time }) l.transform.SetParent(row.transform);
        row.charIcon = new GameObject("icon").AddComponent<UISprite>();
        row.charIcon.transform.SetParent(row.transform);
        m.debugLb = Label("debug");
        m.scrollView = new GameObject("scroll").AddComponent<UIScrollView>();
        m.my_rank = Label("myRank");
        m.my_username = Label("myName");
        m.my_floor = Label("myFloor");
        m.my_time = Label("myTime");
        m.my_icon = new GameObject("myIcon").AddComponent<UISprite>();
        m.changeNameWindow = new GameObject("changeName");
        m.confirmBtn = new GameObject("confirm");
        m.userNameInput = new GameObject("input").AddComponent<UIInput>();
        go.SetActive(true);
        return m;
    }

    static string[] Rows(MenuFortres m)
    {
        ECLeaderboardItems[] rows = m.LBTable.GetComponentsInChildren<ECLeaderboardItems>();
        // Each row becomes rank, name, floor, time and icon joined by single spaces; a row with no
        // icon sprite ends in a trailing space, as in "#2 Cheat F0 16666:39 ".
        return Array.ConvertAll(rows, r => r.rank.text + " " + r.username.text + " " + r.floor.text + " " + r.time.text + " " + r.charIcon.spriteName);
    }

    [Fact]
    public void TheMenuShowsAndPostsTheLastRunListsTheBoardAndRepostsARenamedPlayer()
    {
        Host.Reset();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        // Floor 4 in 100 s by Edna; a score with no hero digit, which the check rejects; a banned one.
        foreach (string add in new[] { "rival/39999001/60/Rival", "cheat/45000000/60/Cheat", "banned/999999999999/60/Banned" })
        {
            // The board is seeded before the menu exists; of these three entries, the banned one
            // is the only one the listing below leaves out.
            Board("priv/add-pipe/" + add);
        }
        GameDataManager gdm = GameDataManagerTests.LoadTitle();
        gdm.fortres_edna = GameUtility.GetChallengeScore(3, 120, Character.Edna);
        gdm.fortres_alaster = GameUtility.GetChallengeScore(5, 200, Character.Alaster);
        // The "fortress" key holds the last run's score as text; the menu shows it in tfloor and
        // ttime, deletes the key and posts the run, which the assertions and the polling below
        // check.
        PlayerPrefs.SetString("fortress", gdm.fortres_alaster.ToString());
        PlayerPrefs.SetString("lbName", "Hero_1");
        MenuFortres m = Menu();
        Host.Frame();

        // Per-hero records come from the GameDataManager fields: Edna's 120 seconds read as
        // "02:00", and a hero whose field was never set reads "no record".
        Assert.Equal("F3", m.record_edna[0].text);
        Assert.Equal("02:00", m.record_edna[1].text);
        Assert.Equal("no record", m.record_louisa[0].text);
        Assert.Equal("F5", m.tfloor.text);
        Assert.Equal("03:20", m.ttime.text);
        Assert.False(PlayerPrefs.HasKey("fortress"));
        Host.Run(2f);
        // The post lands under the local user's id, so polling that id's entry shows when the
        // upload has finished.
        Until(() => Board("pub/pipe-get/" + Social.localUser.id) != "");
        Host.Click();
        Until(() => m.my_rank.text != null && m.my_rank.text != "");

        Assert.False(m.loadingNotif.activeSelf);
        // The player's entry ranks first and the banned seed is absent; each icon follows the
        // record's hero, and Cheat's row has none.
        Assert.Equal(new[] { "#1 Hero_1 F5 03:20 menu_alaster", "#2 Cheat F0 16666:39 ", "#3 Rival F4 01:40 menu_edna" }, Rows(m));
        Assert.Equal("#1", m.my_rank.text);
        Assert.Equal("F5", m.my_floor.text);
        Assert.Equal("menu_alaster", m.my_icon.spriteName);

        m.OpenChangeUsername();
        Assert.True(m.confirmBtn.activeSelf);
        m.userNameInput.value = "ab";
        // "ab" turns the confirm button off and "Renamed" turns it back on, so OnUserNameType must
        // run after each edit for the button to follow the input.
        m.OnUserNameType();
        Assert.False(m.confirmBtn.activeSelf);
        m.userNameInput.value = "Renamed";
        m.OnUserNameType();
        Assert.True(m.confirmBtn.activeSelf);
        m.ConfirmChangeName();
        Assert.False(m.changeNameWindow.activeSelf);
        Until(() => m.my_username.text == "Renamed");
        Assert.Equal("Renamed", PlayerPrefs.GetString("lbName"));
        Assert.Equal("#1 Renamed F5 03:20 menu_alaster", Rows(m)[0]);
        // There are still three rows after the rename, so the new name replaces the player's entry
        // instead of adding a fourth.
        Assert.Equal(3, Rows(m).Length);

        // A run past floor 100 is below the table's ban mark, so it is no ban for the player's own rank.
        gdm.fortres_louisa = GameUtility.GetChallengeScore(120, 9000, Character.Louisa);
        // Confirming again reposts with the same name; the row now carries Louisa's higher record,
        // where 9000 s shows as "150:00", together with her icon.
        m.ConfirmChangeName();
        Until(() => m.my_floor.text != "F5");
        Assert.Equal("#1 Renamed F120 150:00 menu_louisa", Rows(m)[0]);
        Assert.Equal("#1", m.my_rank.text);
        Assert.Equal("F120", m.my_floor.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AHighFloorRecordOfAFewSecondsShowsItsOwnFloorAndTime()
    {
        Host.Reset();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        // The record is stored with Character.Soul but is read back through fortres_zerav and
        // shown in record_zerav.
        GameDataManagerTests.LoadTitle().fortres_zerav = GameUtility.GetChallengeScore(27, 1, Character.Soul);
        MenuFortres m = Menu();
        Host.Frame();
        Assert.Equal("F27", m.record_zerav[0].text);
        Assert.Equal("00:01", m.record_zerav[1].text);
    }

    // StageTests' stage made a fortress: 25 spawn points in a row, base hp 100 growing 20 % a block.
    static EndlessFortress Fortress()
    {
        new StageTests().Build(new[] { new[] { 1 } });
        // The first burst's enemy prefab serves as both the normal and the elite mob, so every
        // non-boss enemy has the same stats.
        GameObject enemy = StageData.instance.roomData[0].waves[0].burst[0].enemyPrefab;
        RoomManager room = RoomManager.instance;
        room.isEndlessFortress = true;
        EndlessFortress ef = room.gameObject.AddComponent<EndlessFortress>();
        ef.normalMobs = ef.eliteMobs = new[] { enemy };
        // The boss prefab gets an enemy's combat components plus the boss and clearOnDie flags,
        // and its "Enemy" tag lets Enemies and ClearFloor reach it.
        GameObject boss = Host.MakePrefab("boss");
        boss.tag = "Enemy";
        boss.layer = 10;
        GameObject body = new GameObject("body");
        body.transform.SetParent(boss.transform);
        body.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        boss.AddComponent<Animator>();
        boss.AddComponent<AudioSource>();
        boss.AddComponent<Rigidbody>();
        boss.AddComponent<CapsuleCollider>();
        EnemyStatus s = boss.AddComponent<EnemyStatus>();
        s.boss = s.clearOnDie = true;
        s.m_name = "Warden";
        boss.AddComponent<EnemyHealth>();
        boss.AddComponent<EnemyAI_Fighter>();
        ef.bosses = new[] { boss };
        ef.center = new GameObject("center").transform;
        ef.baseStat = new StageData.BaseStats { level = 1, hp = 100, dmg = 10, exp = 10, gold = 10 };
        // Level grows from 1 by 2 per step and hp from 100 by 20, so the first stat step, reached
        // by floor 5, gives level 3 and hp 120, as the run test asserts.
        ef.statIncrement = new StageData.BaseStats { level = 2, hp = 20, dmg = 20, exp = 20, gold = 20 };
        ef.portal = new GameObject("portal").AddComponent<Portal>();
        ef.portal.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        ef.portal.transform.position = new Vector3(0, 0, 20);
        // The portal starts hidden; the run shows it when a floor is cleared and moves the player
        // on once the player reaches its trigger at z = 20.
        ef.portal.gameObject.SetActive(false);
        ef.timer = new GameObject("timer").AddComponent<UILabel>();
        ef.portalExpand = new GameObject("expand").AddComponent<ParticleSystem>();
        ef.treasureChest = Host.MakePrefab("chest");
        ef.treasureChest.AddComponent<TreasureChest>();
        ef.treasureChest.tag = "Chest";
        GameObject gear = Host.MakePrefab("gear");
        gear.AddComponent<Rigidbody>();
        gear.AddComponent<SphereCollider>();
        gear.AddComponent<DropItem>().type = DropItemType.item;
        ItemDropManager.instance.gear = gear.transform;
        ef.eliteSpawnFx = Host.MakePrefab("eliteFx");
        ef.eliteFollowFx = Host.MakePrefab("eliteFollow");
        ef.eliteFollowFx.AddComponent<FollowObject>();
        Transform[] pos = new Transform[25];
        for (int i = 0; i < 25; i++)
        {
            pos[i] = new GameObject(i.ToString()).transform;
            // Spawn points sit 3 units apart on x at z = 40, so index 1 is at x = 3 and index 23
            // at x = 69, the positions the run test looks for.
            pos[i].position = new Vector3(i * 3, 0, 40);
        }
        MonsterSpawner.instance.spawnPos = pos;
        return ef;
    }

    static GameObject[] Enemies()
    {
        return GameObject.FindGameObjectsWithTag("Enemy");
    }

    static void ClearFloor()
    {
        foreach (GameObject e in Enemies())
        {
            bool dead;
            // 99999 damage is far above any hp this fixture gives, 100 at first and 120 by floor
            // 5, so every tagged enemy dies in one hit.
            e.GetComponent<EnemyHealth>().TakeDamage(ActivePlayer.instance.transform, 99999, false, 0, false, out dead);
        }
    }

    [Fact]
    public void FloorsClimbToABossFloorWithGrownStatsAndDeathSavesTheRun()
    {
        Host.Reset();
        EndlessFortress ef = Fortress();
        GameManager gm = GameManager.instance;
        Host.Run(2.5f);
        Assert.Equal("Floor 1", gm.waveText.text);
        Assert.InRange(Enemies().Length, 3, 6);
        Assert.Equal(100, Enemies()[0].GetComponent<EnemyStatus>().hp);

        ClearFloor();
        Host.Run(1.1f);
        Assert.True(ef.portal.gameObject.activeSelf);
        Host.Run(2f);
        // Placing the player on the portal enters its trigger; once the next floor starts, the
        // player is back at the origin.
        ActivePlayer.instance.transform.position = ef.portal.transform.position;
        Host.Run(2.5f);
        Assert.Equal("Floor 2", gm.waveText.text);
        Assert.Equal(Vector3.zero, ActivePlayer.instance.transform.position);
        Assert.NotEmpty(Enemies());

        // The portal moves the hero on by itself ten seconds after it opens.
        for (int floor = 3; floor <= 5; floor++)
        {
            ClearFloor();
            // 12.5 s covers the portal's automatic ten-second move plus the new floor's start, so
            // each pass reaches the next floor without touching the portal.
            Host.Run(12.5f);
            Assert.Equal("Floor " + floor, gm.waveText.text);
            Host.Run(2.5f);
        }
        GameObject[] wave = Enemies();
        Assert.Equal(5, wave.Length);
        Assert.Contains(wave, e => e.transform.position == new Vector3(3, 0, 40));
        // From floor 5 the stats are a fifth up: 100 + 1 * 20 % of 100.
        Assert.All(wave, e => Assert.Equal(120, e.GetComponent<EnemyStatus>().hp));
        // averageLevel 3 is the base level 1 plus one level increment of 2.
        Assert.Equal(3, gm.averageLevel);
        // The boss is the clone placed at x = 69, spawn point 23.
        Assert.Equal("boss(Clone)", System.Array.Find(wave, e => e.transform.position.x == 69).name);

        // A boss floor leaves a chest, and opening it opens the portal.
        Host.Run(5f);
        Assert.Equal("Warden", gm.bossNameLabel.text);
        ClearFloor();
        Host.Run(4f);
        Assert.False(ef.portal.gameObject.activeSelf);
        GameObject.FindWithTag("Chest").GetComponent<TreasureChest>().Open();
        Host.Run(1.1f);
        Assert.True(ef.portal.gameObject.activeSelf);

        // Killing the player ends the run: after 5 s the load scene is active, "menu" is queued as
        // the next level and the run's score is saved under "fortress".
        ActivePlayer.instance.GetComponent<PlayerHealth>().TakeDamage(wave[0].transform, 99999);
        Host.Run(5f);
        Assert.Equal("load", Application.loadedLevelName);
        Assert.Equal("menu", PlayerPrefs.GetString("loadLevel"));
        int floorNo, seconds;
        Character hero;
        GameUtility.ExtractChallengeScore(double.Parse(PlayerPrefs.GetString("fortress")), out floorNo, out seconds, out hero);
        Assert.Equal(5, floorNo);
        Assert.Equal(Character.Alaster, hero);
        Assert.InRange(seconds, 50, 59);
        // The seconds lie in 50–59, always two digits, so "00:" plus the number is exactly the
        // timer's mm:ss text.
        Assert.Equal("00:" + seconds, ef.timer.text);
        // The same score is written to Alaster's record field, as text identical to the saved key.
        Assert.Equal(PlayerPrefs.GetString("fortress"), GameDataManager.instance.fortres_alaster.ToString());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AbandoningSavesTheRunAndKeepsAHigherBest()
    {
        Host.Reset();
        Fortress();
        GameManager gm = GameManager.instance;
        // A best of floor 9 at 600 seconds is set before the run, far above what three seconds of
        // play can reach.
        double best = GameUtility.GetChallengeScore(9, 600, Character.Alaster);
        GameDataManager.instance.fortres_alaster = best;
        Host.Run(3f);
        gm.Pause();
        GameObject exit = gm.pauseMenu.Find("BtnExit").gameObject;
        UICamera.Tap(exit);
        UICamera.Tap(exit);
        Host.Run(4.5f);

        Assert.Equal("load", Application.loadedLevelName);
        // Leaving through the pause menu still saves the run, here floor 1 at 2 seconds, but
        // Alaster's field keeps the higher floor-9 best.
        Assert.Equal(GameUtility.GetChallengeScore(1, 2, Character.Alaster).ToString(), PlayerPrefs.GetString("fortress"));
        Assert.Equal(best, GameDataManager.instance.fortres_alaster);
        Assert.Empty(Host.Errors);
    }
}
