using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

public class BossTests
{
    // EnemyTests' stage plus the game data with its talks (the lines given) and the stage's
    // conversation listener, which starts play as a stage without an opening talk does.
    static GameManager Stage(params string[] lines)
    {
        GameManager gm = EnemyTests.Stage();
        GameObject data = new GameObject("data");
        data.SetActive(false);
        GameDataManager gdm = data.AddComponent<GameDataManager>();
        gdm.consume = data.AddComponent<PlayerConsumable>();
        gdm.conversation = data.AddComponent<ECConversationManager>();
        DialogueDatabase db = ScriptableObject.CreateInstance<DialogueDatabase>();
        for (int i = 0; i < lines.Length; i++)
        {
            Conversation c = new Conversation { id = i + 1, Title = "story/ch4/end/Battle/" + i };
            c.dialogueEntries.Add(new DialogueEntry { conversationID = i + 1, isRoot = true, DialogueText = lines[i] });
            db.conversations.Add(c);
        }
        data.AddComponent<DialogueSystemController>().initialDatabase = db;
        GameObject ui = gdm.dialogueUI = Host.MakePrefab("dialogue");
        ui.AddComponent<AudioSource>();
        ECDialogueUI d = ui.AddComponent<ECDialogueUI>();
        d.dialoguePanel = EnemyTests.Child(ui, "panel");
        d.dialoguePanel.AddComponent<UIPanel>();
        d.dialoguePanel.AddComponent<TweenAlpha>();
        d.line = EnemyTests.Child(d.dialoguePanel, "line").AddComponent<UILabel>();
        d.line.gameObject.AddComponent<TypewriterEffect>().onFinished.Add(new EventDelegate(d, "OnTypeWriterFinished"));
        d.nameLbl = d.line.gameObject.AddComponent<UILabel>();
        d.endLineNotifier = EnemyTests.Child(ui, "end");
        d.portrait = EnemyTests.Child(ui, "portrait").AddComponent<UITexture>();
        d.skipBtn = EnemyTests.Child(ui, "skip");
        d.skipBtn.AddComponent<UIButton>().onClick.Add(new EventDelegate(d, "Skip"));
        d.skipAll = EnemyTests.Child(ui, "skipAll").AddComponent<UILabel>();
        d.response = EnemyTests.Child(ui, "response");
        EnemyTests.Child(EnemyTests.Child(d.response, "Yes"), "label").AddComponent<UILabel>();
        EnemyTests.Child(EnemyTests.Child(d.response, "No"), "label").AddComponent<UILabel>();
        d.blocker = EnemyTests.Child(ui, "blocker");
        d.blocker.AddComponent<UISprite>();
        data.SetActive(true);
        GameObject.Find("UI Root").AddComponent<ECUIRoot>();
        GameConversationListener talks = new GameObject("talks").AddComponent<GameConversationListener>();
        talks.LuaFunctions = new string[0];
        gdm.conversation.GameScene(true);
        Host.Frame();
        return gm;
    }

    [Fact]
    public void FinalBossPlaysItsLinesFiresItsLastAttackAndLoadsTheEnding()
    {
        GameManager gm = Stage("You came this far.", "Then burn.");
        new GameObject("Flashx").AddComponent<UIPanel>().gameObject.AddComponent<TweenAlpha>().to = 0;
        EnemyAI_Edna edna = EnemyTests.Spawn<EnemyAI_Edna>(new Vector3(0, 0, 10), p =>
        {
            EnemyStatus s = p.GetComponent<EnemyStatus>();
            s.boss = s.finalBoss = true;
            s.m_name = "Edna";
            EnemyAI_Edna ai = p.GetComponent<EnemyAI_Edna>();
            ai.ult = EnemyTests.Child(p, "ult");
            ai.ult.SetActive(false);
        });

        Host.Run(1f);
        Assert.Equal(GAME_STATE.HOLD, gm.state);
        Assert.Equal("Edna", gm.bossNameLabel.text);
        Host.Run(4f);
        Assert.Equal(GAME_STATE.PLAYING, gm.state);
        Host.Run(11f);
        Assert.Equal(GAME_STATE.HOLD, gm.state);
        Assert.Equal("You came this far.", ECDialogueUI.instance.line.text);
        UICamera.Tap(ECDialogueUI.instance.skipBtn);
        Host.Run(1f);
        Assert.Equal(GAME_STATE.PLAYING, gm.state);
        Host.Run(11f);
        Assert.Equal("Then burn.", ECDialogueUI.instance.line.text);
        UICamera.Tap(ECDialogueUI.instance.skipBtn);
        Host.Run(1f);
        Assert.False(edna.ult.activeSelf);
        Host.Run(2f);
        Assert.True(edna.ult.activeSelf);
        Assert.True(edna.GetComponent<Animator>().GetBool("final"));
        Host.Run(2f);
        Assert.Equal(GAME_STATE.HOLD, gm.state);
        Host.Run(4f);
        Assert.Equal("End_09", Application.loadedLevelName);
        Assert.Empty(Host.Errors);
    }

    static EnemyStatus Boss(GameObject p, string name)
    {
        EnemyStatus s = p.GetComponent<EnemyStatus>();
        s.boss = true;
        s.m_name = name;
        s.stageHealthModifier = 10;
        return s;
    }

    [Fact]
    public void BossEntranceHoldsPlayShowsTheBarAndRageSummonsMinions()
    {
        GameManager gm = Stage();
        EnemyAI_Basic boss = EnemyTests.Spawn<EnemyAI_Basic>(new Vector3(0, 0, 10), p =>
        {
            Boss(p, "Bogu Chieftain");
            p.GetComponent<EnemyHealth>().rageWhenCritical = true;
            BossSummon summon = p.AddComponent<BossSummon>();
            summon.spawnFx = EnemyTests.Prefab("fx");
            summon.randomSummonedUnit = new[] { EnemyTests.Enemy<EnemyAI_Hunter>() };
            summon.spawnPos = new[] { 1, 2 };
        });
        EnemyHealth health = boss.GetComponent<EnemyHealth>();

        Host.Run(1f);
        Assert.Equal(GAME_STATE.HOLD, gm.state);
        Assert.False(gm.pauseBtn.activeSelf);
        Assert.Equal("Bogu Chieftain", gm.bossNameLabel.text);
        Assert.False(boss.GetComponent<Collider>().enabled);
        Assert.Null(health.hpBar);
        Host.Run(4f);
        Assert.Equal(GAME_STATE.PLAYING, gm.state);
        Assert.True(gm.pauseBtn.activeSelf);
        Assert.True(boss.GetComponent<Collider>().enabled);

        EnemyTests.Hit(boss, 3000);
        Host.Run(1f);
        Assert.Equal(0.64f, gm.bossHpBar.GetComponent<UISlider>().value, 3);
        Assert.False(health.superarmor);
        Assert.Empty(Object.FindObjectsOfType<EnemyAI_Hunter>());
        EnemyTests.Hit(boss, 1500);
        Assert.True(health.superarmor);
        Assert.True(health.status.antipull);
        Assert.True(gm.bossHpBar.transform.Find("Foreground").GetComponent<UISpriteAnimation>().enabled);
        EnemyAI_Hunter[] minions = Object.FindObjectsOfType<EnemyAI_Hunter>();
        Assert.Equal(2, minions.Length);
        Assert.Contains(minions, m => m.transform.position == MonsterSpawner.instance.spawnPos[1].position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FireDragonBlastsThenRaisesAWallAndPastHalfHealthFiresEveryTwoSeconds()
    {
        Stage();
        Transform blast = EnemyTests.Prefab("blast", p =>
        {
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<EnemyProjectile>().travelSpeed = 20;
            p.GetComponent<EnemyProjectile>().destroyTime = 2;
        });
        EnemyBoss_FDragon dragon = EnemyTests.Spawn<EnemyBoss_FDragon>(new Vector3(0, 0, 10), p =>
        {
            Boss(p, "Fire Dragon").attackDelay = 6;
            EnemyBoss_FDragon ai = p.GetComponent<EnemyBoss_FDragon>();
            ai.dragonBlast = blast;
            ai.flameWall = EnemyTests.Prefab("wall").gameObject;
            ai.blastCaster = ai.wallCaster = EnemyTests.Child(p, "mouth").transform;
            ai.blastCaster.localPosition = new Vector3(0, 0, 1.5f);
        });

        Host.Run(5.5f);
        Assert.True(dragon.GetComponent<Animator>().GetBool("shoot"));
        dragon.gameObject.SendMessage("DragonBlast");
        Host.Run(0.6f);
        Assert.InRange(EnemyTests.HeroHp(), 890, 910);
        Assert.NotNull(GameObject.Find("wall(Clone)"));

        EnemyTests.Hit(dragon, 3000);
        EnemyTests.Hit(dragon, 3000);
        Assert.Equal(2f, dragon.GetComponent<EnemyStatus>().attackDelay);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BerserkerLeapsAtItsUltMarksSummonsAndSmashesOnceTheMinionsFall()
    {
        Stage();
        GameObject fx = EnemyTests.Prefab("fx").gameObject;
        EnemyBoss_BogBerserker boss = EnemyTests.Spawn<EnemyBoss_BogBerserker>(new Vector3(0, 0, 20), p =>
        {
            Boss(p, "Bog Berserker");
            EnemyBoss_BogBerserker b = p.GetComponent<EnemyBoss_BogBerserker>();
            b.groundAttackRef = b.leapAttackRef = p.transform;
            b.slashFx = b.groundAtkFx = b.groundImpact = fx;
            b.attackRadius = 2;
            b.minions = new[] { EnemyTests.Enemy<EnemyAI_Hunter>() };
            b.spawnFx = fx.transform;
        });
        Animator anim = boss.GetComponent<Animator>();
        Host.Run(5f);

        EnemyTests.Hit(boss, 3000);
        Assert.True(anim.GetBool("jump"));
        boss.gameObject.SendMessage("HighJump");
        Assert.False(boss.GetComponent<Collider>().enabled);
        EnemyAI_Hunter[] minions = Object.FindObjectsOfType<EnemyAI_Hunter>();
        Assert.Equal(5, minions.Length);
        Assert.Contains(minions, m => m.transform.position == MonsterSpawner.instance.spawnPos[22].position);
        Host.Run(4f);
        boss.gameObject.SendMessage("GroundImpact");
        Assert.InRange(HeroHpLost(), 199, 201);
        Assert.True(boss.GetComponent<Collider>().enabled);

        foreach (EnemyAI_Hunter m in minions)
        {
            Assert.False(anim.GetBool("smash"));
            EnemyTests.Hit(m, 99999);
        }
        Assert.True(anim.GetBool("smash"));

        anim.SetBool("jump", false);
        EnemyTests.Hit(boss, 2000);
        Assert.False(anim.GetBool("jump"));
        EnemyTests.Hit(boss, 1000);
        Assert.False(anim.GetBool("jump"));
        EnemyTests.Hit(boss, 500);
        Assert.True(anim.GetBool("jump"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GiganGuardsBehindItsMinionsUntilTheyFall()
    {
        Stage();
        EnemyBoss_Gigan boss = EnemyTests.Spawn<EnemyBoss_Gigan>(new Vector3(0, 0, 10), p =>
        {
            Boss(p, "Gigan");
            EnemyBoss_Gigan g = p.GetComponent<EnemyBoss_Gigan>();
            g.attackUnit = EnemyTests.Enemy<EnemyAI_Hunter>();
            g.spawnFx = g.boom = EnemyTests.Prefab("fx").gameObject;
        });
        EnemyHealth health = boss.GetComponent<EnemyHealth>();
        Host.Run(5f);

        EnemyTests.Hit(boss, 3000);
        EnemyAI_Hunter[] minions = Object.FindObjectsOfType<EnemyAI_Hunter>();
        Assert.Equal(4, minions.Length);
        EnemyTests.Hit(boss, 3000);
        Assert.Equal(0.64f, health.hpPercent(), 3);
        Assert.True(boss.GetComponent<Animator>().GetBool("guard"));
        Host.Frame();
        foreach (EnemyAI_Hunter m in minions)
        {
            EnemyTests.Hit(m, 99999);
        }
        EnemyTests.Hit(boss, 1000);
        Assert.Equal(0.52f, health.hpPercent(), 3);
        Assert.Empty(Host.Errors);
    }

    static int HeroHpLost()
    {
        return 1000 - EnemyTests.HeroHp();
    }

    [Fact]
    public void BossDeathSlowsTimeDropsLootAndMovesTheBossRushOn()
    {
        GameManager gm = Stage();
        RoomManager.instance.isBossRush = true;
        EnemyAI_Basic boss = EnemyTests.Spawn<EnemyAI_Basic>(new Vector3(0, 0, 15), p => Boss(p, "Gigan").attackRange = 0);
        Host.Run(5f);

        EnemyTests.Hit(boss, 99999);
        Assert.Equal(0.2f, Time.timeScale);
        Assert.Equal("Wave 2/3", gm.waveText.text);
        Host.Run(3f);
        Assert.Equal(gm.baseTimeScale, Time.timeScale);
        Assert.InRange(Object.FindObjectsOfType<DropItem>().Length, 1, 5);
        Host.Run(4f);
        Assert.True(boss == null);
        Assert.Empty(Host.Errors);
    }
}
