/*
 * Plays three special stage modes on a StageTests room: a treasure chest boss that levels up when
 * hit, chaos waves of bosses, and a demon march on a gate. Each fact builds the stage and sets up
 * the mode's components and prefabs. It runs time with Host.Run or Host.Frame and kills enemies
 * with Hit. It then checks GameManager's win or lose flags, the rewards in GameDataManager for the
 * treasure and chaos modes, and that no errors were logged.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModeTests
{
    static GameObject[] Enemies()
    {
        return GameObject.FindGameObjectsWithTag("Enemy");
    }

    /// <summary>
    /// Deals 99999 damage from the player's transform, more than any health set here, and discards
    /// the dead flag.
    /// </summary>
    static void Hit(GameObject enemy)
    {
        bool dead;
        enemy.GetComponent<EnemyHealth>().TakeDamage(ActivePlayer.instance.transform, 99999, false, 0, false, out dead);
    }

    static GameObject Notice(string name)
    {
        GameObject n = new GameObject(name);
        n.AddComponent<TweenPosition>();
        n.AddComponent<TweenPosition>();
        return n;
    }

    [Fact]
    public void EachTreasureLevelDropsItsGoldAndTheLastEndsTheStage()
    {
        Host.Reset();
        StageTests s = new StageTests();
        // Builds one room with one wave of one enemy, whose prefab is swapped for the treasure
        // boss below.
        s.Build(new[] { new[] { 1 } });
        GameObject boss = StageTests.Enemy<EnemyBoss_Treasure>("treasure");
        boss.GetComponent<EnemyHealth>().isTreasureChestMonster = true;
        EnemyBoss_Treasure t = boss.GetComponent<EnemyBoss_Treasure>();
        t.attackDelayDecrement = 1.5f;
        t.baseStat = new[]
        {
            new EnemyBoss_Treasure.TreasureStats { level = 1, maxHealth = 100, maxGold = 50 },
            new EnemyBoss_Treasure.TreasureStats { level = 2, maxHealth = 200, maxGold = 100 },
            new EnemyBoss_Treasure.TreasureStats { level = 3, maxHealth = 300, maxGold = 200, ruby = 100 },
        };
        StageData.instance.roomData[0].waves[0].burst[0].enemyPrefab = boss;
        GameManager gm = GameManager.instance;
        Host.Run(2f);
        GameObject chest = Enemies()[0];
        EnemyStatus status = chest.GetComponent<EnemyStatus>();
        Assert.Equal("Treasure Level 1", gm.waveText.text);
        Assert.Equal(50, status.gold);

        // A hit moves the chest up a level instead of killing it; two frames later the wave label,
        // gold and attack delay, lowered by 1.5 to 8.5, show level 2.
        Hit(chest);
        Host.Frame();
        Host.Frame();
        Assert.Equal("Treasure Level 2", gm.waveText.text);
        Assert.Equal(100, status.gold);
        Assert.Equal(8.5f, status.attackDelay);
        Hit(chest);
        Host.Frame();
        Host.Frame();
        Assert.Equal("Treasure Level MAX", gm.waveText.text);
        Assert.False(gm.win);
        // The hit at MAX level ends the stage within 6 seconds and retags the chest Dead.
        Hit(chest);
        Host.Run(6f);

        Assert.True(gm.win);
        Assert.Equal("Dead", chest.tag);
        // 50 + 100 + 200, each give or take a tenth; the last level's 100 ruby chances at 15 %.
        Assert.InRange(GameDataManager.instance.gold, 315, 385);
        Assert.True(GameDataManager.instance.ruby > 0);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ChaosWavesBringTwoRandomBossesThenTheThreeFixedOnesAndNoRewardGivesNothing()
    {
        Host.Reset();
        // With chaosNoReward set, spawned bosses carry 0 exp and 0 gold, and winning adds nothing
        // to the player's exp or gold.
        PlayerPrefs.SetInt("chaosNoReward", 1);
        new StageTests().Build(new[] { new int[0] });
        RoomManager.instance.isChaos = true;
        ChaoticDimension cd = new GameObject("chaos").AddComponent<ChaoticDimension>();
        cd.maxWave = 1;
        cd.health = 500;
        cd.exp = cd.gold = 100;
        // Prefabs 0 to 2 are the fixed bosses and 3 and 4 the random ones; with maxWave 1 the
        // first wave brings the two random bosses and the last wave the three fixed ones.
        cd.bossesPrefab = Array.ConvertAll(new[] { "fixed0", "fixed1", "fixed2", "random0", "random1" }, n => StageTests.Enemy<EnemyAI_Fighter>(n));
        cd.spawnPool = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            cd.spawnPool[i] = new GameObject("pool" + i).transform;
            cd.spawnPool[i].position = new Vector3(4 * i, 0, 4);
        }
        GameManager gm = GameManager.instance;
        GameDataManager gdm = GameDataManager.instance;
        Host.Run(2.5f);
        GameObject[] wave = Enemies();
        Assert.Equal(new[] { "random0(Clone)", "random1(Clone)" }, Array.ConvertAll(wave, e => e.name).OrderBy(n => n));
        EnemyStatus status = wave[0].GetComponent<EnemyStatus>();
        Assert.Equal(500, status.hp);
        Assert.Equal(0, status.exp);
        Assert.Equal(0, status.gold);

        foreach (GameObject e in wave) Hit(e);
        Host.Run(2.5f);
        wave = Enemies();
        Assert.Equal(new[] { "fixed0(Clone)", "fixed1(Clone)", "fixed2(Clone)" }, Array.ConvertAll(wave, e => e.name).OrderBy(n => n));
        // fixed2 stands on spawn pool 2 at (8,0,4), since pool i sits at x = 4i.
        Assert.Equal(new Vector3(8, 0, 4), Array.Find(wave, e => e.name == "fixed2(Clone)").transform.position);
        foreach (GameObject e in wave) Hit(e);
        Host.Run(8f);

        Assert.True(gm.win);
        Assert.Equal(0, gdm.mainData.exp);
        Assert.Equal(0, gdm.gold);
        // The chaosWave key is not left in PlayerPrefs after the win.
        Assert.False(PlayerPrefs.HasKey("chaosWave"));
        Assert.Empty(Host.Errors);
    }

    // A march stage: soldiers march from two spawn points down their lanes to the Village Gate
    // (gateHp hits), one soldier in the first wave and two in the second.
    static DemonMarch March(int gateHp)
    {
        new StageTests().Build(new[] { new int[0] });
        RoomManager.instance.isDemonMarch = true;
        GameObject soldier = StageTests.Enemy<EnemyAI_DemonMarch>("soldier");
        soldier.GetComponent<EnemyStatus>().moveSpeed = 10;
        soldier.GetComponent<EnemyStatus>().attackRange = 2;
        EnemyAI_DemonMarch ai = soldier.GetComponent<EnemyAI_DemonMarch>();
        ai.isMelee = true;
        ai.caster = soldier.transform;
        ai.attackRadius = 3;
        // Layer 8 matches the gate's layer below, so the soldier's melee attack can find it.
        ai.attackLayer = 1 << 8;

        GameObject gate = new GameObject("Village Gate");
        // The gate stays inactive while its components are added and set, so their Awake and
        // OnEnable run only at SetActive(true), with character Gate and hp already in place.
        gate.SetActive(false);
        gate.tag = "Hero";
        gate.layer = 8;
        gate.transform.position = new Vector3(3, 0, 29);
        gate.AddComponent<BoxCollider>().size = new Vector3(14, 4, 2);
        gate.AddComponent<Animator>();
        gate.AddComponent<PlayerHealth>();
        PlayerStatus status = gate.AddComponent<PlayerStatus>();
        status.character = Character.Gate;
        status.hp = gateHp;

        DemonMarch dm = new GameObject("march").AddComponent<DemonMarch>();
        dm.minDelay = dm.maxDelay = 0.5f;
        dm.theGate = gate.GetComponent<Animator>();
        dm.tweenStart = Notice("start");
        dm.tweenLvUp = Notice("lvUp");
        dm.tweenFinal = Notice("final");
        dm.tweenBg = new GameObject("bg").AddComponent<TweenScale>();
        dm.spawnPool = new Transform[2];
        dm.targetPool = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            dm.spawnPool[i] = new GameObject("spawn" + i).transform;
            // Spawn points sit at z 40 and lane targets at z 30, 6 apart in x; the gate's box
            // spans z 28 to 30 and x -4 to 10, covering both lanes.
            dm.spawnPool[i].position = new Vector3(6 * i, 0, 40);
            dm.targetPool[i] = new GameObject("target" + i).transform;
            dm.targetPool[i].position = new Vector3(6 * i, 0, 30);
        }
        dm.waves = new DemonMarch.WaveData[2];
        for (int w = 0; w < 2; w++)
        {
            // Wave w spawns w + 1 soldiers, so one and then two, each with 50 health.
            dm.waves[w] = new DemonMarch.WaveData { level = 1, health = 50, damage = 40, enemyPool = new[] { new DemonMarch.EnemyPool { prefab = soldier, count = w + 1 } } };
        }
        gate.SetActive(true);
        return dm;
    }

    [Fact]
    public void MarchingSoldiersHitTheGateOnceAStrikeAndSurvivingEveryWaveClearsTheStage()
    {
        Host.Reset();
        March(3);
        GameManager gm = GameManager.instance;
        Host.Run(6f);
        Assert.Equal("Village Gate", gm.bossNameLabel.text);
        GameObject soldier = Assert.Single(Enemies());
        // After 6 seconds the single soldier has stopped about attackRange short of its lane
        // target, between z 31.5 and 32.1.
        Assert.InRange(soldier.transform.position.z, 31.5f, 32.1f);

        // One strike on a 3-hit gate drops the boss bar to 2/3.
        soldier.SendMessage("Attack");
        Host.Run(1f);
        Assert.Equal(2f / 3f, gm.bossHpBar.GetComponent<HpBarFollow>().hpBar.value, 2);
        Hit(soldier);
        Host.Run(2.7f); // the last soldier falls before the spawner finds the wave's pool empty
        // The second wave's two soldiers are then up, each with 50 health.
        Assert.Equal(2, Enemies().Length);
        Assert.All(Enemies(), e => Assert.Equal(50, e.GetComponent<EnemyStatus>().hp));

        foreach (GameObject e in Enemies()) Hit(e);
        Host.Run(6f);
        Assert.True(gm.win);
        Assert.False(gm.lose);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LosingTheGateFailsTheMarch()
    {
        Host.Reset();
        // With 1 hit point the gate falls to a single strike, and the result panel shows its lose
        // child.
        March(1);
        GameManager gm = GameManager.instance;
        Host.Run(6f);
        Enemies()[0].SendMessage("Attack");
        Host.Run(6f);

        Assert.True(gm.lose);
        Assert.True(gm.m_result.transform.Find("lose").gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
