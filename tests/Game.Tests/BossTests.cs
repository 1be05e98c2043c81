/*
 * xUnit tests that drive boss fights by simulated time. Each test builds a stage through Stage,
 * spawns one boss whose parts are wired in the spawn callback, and advances the clock with
 * Host.Run or Host.Frame. Animation events are sent by SendMessage where a test needs them to
 * happen at a set moment. The assertions check game state, hero HP, animator flags, where minions
 * spawned and the boss health readings. Boss, Shot, Ahead and Fx are shared builders, HeroHpLost
 * reads damage taken, and every test ends by requiring Host.Errors to be empty.
 */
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
        // The data object stays inactive while its components are added and wired, so Unity runs
        // their Awake only at the SetActive(true) below, after every reference is set.
        GameObject data = new GameObject("data");
        data.SetActive(false);
        GameDataManager gdm = data.AddComponent<GameDataManager>();
        gdm.consume = data.AddComponent<PlayerConsumable>();
        gdm.conversation = data.AddComponent<ECConversationManager>();
        DialogueDatabase db = ScriptableObject.CreateInstance<DialogueDatabase>();
        for (int i = 0; i < lines.Length; i++)
        {
            // Ids start at 1 and titles end in the zero-based index: with two lines, lines[0]
            // becomes conversation 1 titled "story/ch4/end/Battle/0", and lines[1] becomes
            // conversation 2 titled ".../Battle/1".
            Conversation c = new Conversation { id = i + 1, Title = "story/ch4/end/Battle/" + i };
            // Each conversation is a single root entry holding its line, with no follow-up
            // entries.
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
        // When the typewriter finishes, NGUI calls the UI's OnTypeWriterFinished method by name
        // through this delegate.
        d.line.gameObject.AddComponent<TypewriterEffect>().onFinished.Add(new EventDelegate(d, "OnTypeWriterFinished"));
        d.nameLbl = d.line.gameObject.AddComponent<UILabel>();
        d.endLineNotifier = EnemyTests.Child(ui, "end");
        d.portrait = EnemyTests.Child(ui, "portrait").AddComponent<UITexture>();
        d.skipBtn = EnemyTests.Child(ui, "skip");
        // Tapping skipBtn calls Skip by name; the final-boss test uses this tap to close each
        // line.
        d.skipBtn.AddComponent<UIButton>().onClick.Add(new EventDelegate(d, "Skip"));
        d.skipAll = EnemyTests.Child(ui, "skipAll").AddComponent<UILabel>();
        d.response = EnemyTests.Child(ui, "response");
        // Both the Yes and No choices get a nested "label" child with a UILabel.
        EnemyTests.Child(EnemyTests.Child(d.response, "Yes"), "label").AddComponent<UILabel>();
        EnemyTests.Child(EnemyTests.Child(d.response, "No"), "label").AddComponent<UILabel>();
        d.blocker = EnemyTests.Child(ui, "blocker");
        d.blocker.AddComponent<UISprite>();
        data.SetActive(true);
        // Find returns null unless EnemyTests.Stage created an object named "UI Root", in which
        // case AddComponent would throw.
        GameObject.Find("UI Root").AddComponent<ECUIRoot>();
        GameConversationListener talks = new GameObject("talks").AddComponent<GameConversationListener>();
        talks.LuaFunctions = new string[0];
        // One frame after GameScene(true) lets the listener and the dialogue UI start before the
        // caller spawns anything.
        gdm.conversation.GameScene(true);
        Host.Frame();
        return gm;
    }

    [Fact]
    public void FinalBossPlaysItsLinesFiresItsLastAttackAndLoadsTheEnding()
    {
        // Each string becomes one battle conversation, in order, so this boss has exactly two
        // lines to play.
        GameManager gm = Stage("You came this far.", "Then burn.");
        new GameObject("Flashx").AddComponent<UIPanel>().gameObject.AddComponent<TweenAlpha>().to = 0;
        // The ult child starts inactive so that the later checks can see the boss switch it on.
        EnemyAI_Edna edna = EnemyTests.Spawn<EnemyAI_Edna>(new Vector3(0, 0, 10), p =>
        {
            EnemyStatus s = p.GetComponent<EnemyStatus>();
            s.boss = s.finalBoss = true;
            s.m_name = "Edna";
            EnemyAI_Edna ai = p.GetComponent<EnemyAI_Edna>();
            ai.ult = EnemyTests.Child(p, "ult");
            ai.ult.SetActive(false);
        });

        // Timeline: at 1 s play is held for the entrance with the boss name shown. By 5 s play
        // resumes. At 16 s play is held again for the first line.
        Host.Run(1f);
        Assert.Equal(GAME_STATE.HOLD, gm.state);
        Assert.Equal("Edna", gm.bossNameLabel.text);
        Host.Run(4f);
        Assert.Equal(GAME_STATE.PLAYING, gm.state);
        Host.Run(11f);
        Assert.Equal(GAME_STATE.HOLD, gm.state);
        Assert.Equal("You came this far.", ECDialogueUI.instance.line.text);
        // Play resumes within 1 s of the skip tap, and the second line comes 11 s after that.
        UICamera.Tap(ECDialogueUI.instance.skipBtn);
        Host.Run(1f);
        Assert.Equal(GAME_STATE.PLAYING, gm.state);
        Host.Run(11f);
        Assert.Equal("Then burn.", ECDialogueUI.instance.line.text);
        UICamera.Tap(ECDialogueUI.instance.skipBtn);
        Host.Run(1f);
        // The ult is still off 1 s after the last skip but on 2 s later, with the Animator's
        // "final" flag set.
        Assert.False(edna.ult.activeSelf);
        Host.Run(2f);
        Assert.True(edna.ult.activeSelf);
        Assert.True(edna.GetComponent<Animator>().GetBool("final"));
        Host.Run(2f);
        // After the ult, play is held, and 4 s later the "End_09" scene has been loaded.
        Assert.Equal(GAME_STATE.HOLD, gm.state);
        Host.Run(4f);
        Assert.Equal("End_09", Application.loadedLevelName);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Marks the spawned enemy as a named boss with stageHealthModifier 10. It returns the status
    /// so callers can chain a setting, such as attackDelay = 6 for the dragon or attackRange = 0 in
    /// the death test.
    /// </summary>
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
            // rageWhenCritical allows the boss to enter rage; BossSummon lists spawn points 1 and
            // 2, so two Hunters are expected.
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
        // During the entrance the boss cannot be hit because its collider is off. Its own hpBar
        // stays null, and the bar checked below is the game manager's bossHpBar.
        Assert.False(boss.GetComponent<Collider>().enabled);
        Assert.Null(health.hpBar);
        Host.Run(4f);
        Assert.Equal(GAME_STATE.PLAYING, gm.state);
        Assert.True(gm.pauseBtn.activeSelf);
        Assert.True(boss.GetComponent<Collider>().enabled);

        // A 3000 hit leaves the shared bar at 0.64 with no rage and no minions yet.
        EnemyTests.Hit(boss, 3000);
        Host.Run(1f);
        Assert.Equal(0.64f, gm.bossHpBar.GetComponent<UISlider>().value, 3);
        Assert.False(health.superarmor);
        Assert.Empty(Object.FindObjectsOfType<EnemyAI_Hunter>());
        // The further 1500 hit sets super armour and antipull, animates the bar's Foreground
        // sprite and summons the two Hunters, one of them at spawner position 1.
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
            // attackDelay starts at 6; the check after the two big hits expects it to drop to 2
            // once past half health.
            Boss(p, "Fire Dragon").attackDelay = 6;
            EnemyBoss_FDragon ai = p.GetComponent<EnemyBoss_FDragon>();
            ai.dragonBlast = blast;
            ai.flameWall = EnemyTests.Prefab("wall").gameObject;
            ai.blastCaster = ai.wallCaster = EnemyTests.Child(p, "mouth").transform;
            ai.blastCaster.localPosition = new Vector3(0, 0, 1.5f);
        });

        // Frozen from 0.5 s to 2.5 s, over the moment the dragon's attacks are turned on.
        Host.Run(0.5f);
        // Adding Freeze at 0.5 s with a duration of 2 covers the moment the comment above
        // describes.
        Freeze ice = EnemyTests.Child(dragon.gameObject, "ice").AddComponent<Freeze>();
        ice.duration = 2;
        Host.Run(1f);
        Assert.True(dragon.isFrozen);
        // By 5.5 s the shoot flag is set, and DragonBlast is then sent as the animation event
        // would send it.
        Host.Run(4f);
        Assert.True(dragon.GetComponent<Animator>().GetBool("shoot"));
        dragon.gameObject.SendMessage("DragonBlast");
        Host.Run(0.6f);
        // The hero starts at 1000 HP, so the blast cost about 100, and the flame wall has been
        // spawned as a clone.
        Assert.InRange(EnemyTests.HeroHp(), 890, 910);
        Assert.NotNull(GameObject.Find("wall(Clone)"));

        // Two 3000 hits take the dragon past half health, which cuts its attack delay from 6 to 2.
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
            b.groundAttackRef = p.transform;
            b.leapAttackRef = EnemyTests.Child(p, "leap").transform;
            b.slashFx = b.groundAtkFx = b.groundImpact = fx;
            b.attackRadius = 2;
            b.minions = new[] { EnemyTests.Enemy<EnemyAI_Hunter>() };
            b.spawnFx = fx.transform;
        });
        Animator anim = boss.GetComponent<Animator>();
        Host.Run(5f);

        // The first 3000 hit sets "jump". HighJump then turns the collider off and summons five
        // Hunters from the single minion prefab, one of them at spawner position 22.
        EnemyTests.Hit(boss, 3000);
        Assert.True(anim.GetBool("jump"));
        boss.gameObject.SendMessage("HighJump");
        Assert.False(boss.GetComponent<Collider>().enabled);
        EnemyAI_Hunter[] minions = Object.FindObjectsOfType<EnemyAI_Hunter>();
        Assert.Equal(5, minions.Length);
        Assert.Contains(minions, m => m.transform.position == MonsterSpawner.instance.spawnPos[22].position);
        Host.Run(4f);
        // The landing deals about 200 to the hero and turns the collider back on.
        boss.gameObject.SendMessage("GroundImpact");
        Assert.InRange(HeroHpLost(), 199, 201);
        Assert.True(boss.GetComponent<Collider>().enabled);

        // "smash" is checked before each kill, so the loop proves it stays false until the last
        // minion falls.
        foreach (EnemyAI_Hunter m in minions)
        {
            Assert.False(anim.GetBool("smash"));
            EnemyTests.Hit(m, 99999);
        }
        Assert.True(anim.GetBool("smash"));

        // With "jump" cleared by hand, further hits of 2000 and 1000 do not set it again, but the
        // next 500 does, for 6500 damage in total.
        anim.SetBool("jump", false);
        EnemyTests.Hit(boss, 2000);
        Assert.False(anim.GetBool("jump"));
        EnemyTests.Hit(boss, 1000);
        Assert.False(anim.GetBool("jump"));
        EnemyTests.Hit(boss, 500);
        Assert.True(anim.GetBool("jump"));

        // The leap lands on a hero away from the boss's basic attack point, once the hero's hit
        // blink is over.
        Host.Frame();
        ActivePlayer.instance.transform.position = new Vector3(0, 0, -10);
        boss.leapAttackRef.position = ActivePlayer.instance.transform.position;
        int lost = HeroHpLost();
        boss.gameObject.SendMessage("LeapAttack");
        // The leap point is moved onto the hero at z = -10, and the leap costs about 100 HP.
        Assert.InRange(HeroHpLost() - lost, 94, 106);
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

        // The first 3000 hit makes Gigan summon four Hunters.
        EnemyTests.Hit(boss, 3000);
        EnemyAI_Hunter[] minions = Object.FindObjectsOfType<EnemyAI_Hunter>();
        Assert.Equal(4, minions.Length);
        EnemyTests.Hit(boss, 3000);
        // The asserted values fit 0.12 per 1000 damage: the later 1000 hit moves 0.64 to 0.52. So
        // 0.64 means only one of the two 3000 hits was counted, and the second hit raised the
        // guard.
        Assert.Equal(0.64f, health.hpPercent(), 3);
        Assert.True(boss.GetComponent<Animator>().GetBool("guard"));
        // One frame passes before the minions are killed; with all four gone, the 1000 hit lands
        // fully.
        Host.Frame();
        foreach (EnemyAI_Hunter m in minions)
        {
            EnemyTests.Hit(m, 99999);
        }
        EnemyTests.Hit(boss, 1000);
        Assert.Equal(0.52f, health.hpPercent(), 3);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Assumes the hero starts at 1000 HP, as the soul collector test asserts before any hit.
    /// </summary>
    static int HeroHpLost()
    {
        return 1000 - EnemyTests.HeroHp();
    }

    [Fact]
    public void BossDeathSlowsTimeDropsLootAndMovesTheBossRushOn()
    {
        GameManager gm = Stage();
        RoomManager.instance.isBossRush = true;
        // attackRange 0 lets this plain boss stand at z = 15 without attacking while the death is
        // tested.
        EnemyAI_Basic boss = EnemyTests.Spawn<EnemyAI_Basic>(new Vector3(0, 0, 15), p => Boss(p, "Gigan").attackRange = 0);
        Host.Run(5f);

        // The killing blow slows time to 0.2 and advances the boss-rush counter to "Wave 2/3".
        EnemyTests.Hit(boss, 99999);
        Assert.Equal(0.2f, Time.timeScale);
        Assert.Equal("Wave 2/3", gm.waveText.text);
        Host.Run(3f);
        // Within 3 s the time scale is back to the game manager's base value, and one to five loot
        // drops exist.
        Assert.Equal(gm.baseTimeScale, Time.timeScale);
        Assert.InRange(Object.FindObjectsOfType<DropItem>().Length, 1, 5);
        Host.Run(4f);
        // Unity's == overload reports a destroyed component as null, which a plain reference check
        // such as Assert.Null would not.
        Assert.True(boss == null);
        Assert.Empty(Host.Errors);
    }

    // A shot prefab (trigger and EnemyProjectile) and a child placed ahead of the boss to fire it from.
    static GameObject Shot(string name)
    {
        // Trigger sphere moving at 20 units a second and destroyed after 2 seconds, as in the
        // dragon test's blast.
        return EnemyTests.Prefab(name, p =>
        {
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<EnemyProjectile>().travelSpeed = 20;
            p.GetComponent<EnemyProjectile>().destroyTime = 2;
        }).gameObject;
    }

    static Transform Ahead(GameObject p, string name)
    {
        Transform t = EnemyTests.Child(p, name).transform;
        // 1.5 units along the boss's local forward axis.
        t.localPosition = new Vector3(0, 0, 1.5f);
        return t;
    }

    [Fact]
    public void InfernoClawsTheHeroAndPastHalfHealthRagesSummonsTwoAndFiresInstead()
    {
        Stage();
        EnemyBoss_Inferno boss = EnemyTests.Spawn<EnemyBoss_Inferno>(new Vector3(0, 0, 10), p =>
        {
            Boss(p, "Inferno");
            EnemyBoss_Inferno b = p.GetComponent<EnemyBoss_Inferno>();
            b.infernoClaw = Shot("claw");
            b.clawCaster = Ahead(p, "hand");
            b.attackUnit = EnemyTests.Enemy<EnemyAI_Hunter>();
            b.spawnFx = EnemyTests.Prefab("fx").gameObject;
        });
        Animator anim = boss.GetComponent<Animator>();
        // At 5.5 s the claw flag is set. Sending Claw and waiting 0.6 s costs the hero about 100
        // HP.
        Host.Run(5.5f);

        Assert.True(anim.GetBool("claw"));
        boss.gameObject.SendMessage("Claw");
        Host.Run(0.6f);
        Assert.InRange(EnemyTests.HeroHp(), 890, 910);

        // Rage needs both 3000 hits. It raises moveSpeed to 4 and summons two Hunters, one at
        // spawner position 5.
        EnemyTests.Hit(boss, 3000);
        Assert.False(anim.GetBool("rage"));
        EnemyTests.Hit(boss, 3000);
        Assert.True(anim.GetBool("rage"));
        Assert.Equal(4f, boss.GetComponent<EnemyStatus>().moveSpeed);
        EnemyAI_Hunter[] minions = Object.FindObjectsOfType<EnemyAI_Hunter>();
        Assert.Equal(2, minions.Length);
        Assert.Contains(minions, m => m.transform.position == MonsterSpawner.instance.spawnPos[5].position);
        // 2.5 s into rage the boss uses the triple fire attack rather than the claw.
        Host.Run(2.5f);
        Assert.True(anim.GetBool("tripleFire"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SoulCollectorWalksUpSwingsItsScytheAndPastHalfHealthFlinchesIntoSoulTerror()
    {
        Stage();
        EnemyBoss_SoulCollector boss = EnemyTests.Spawn<EnemyBoss_SoulCollector>(new Vector3(0, 0, 10), p =>
        {
            Boss(p, "Soul Collector");
            EnemyBoss_SoulCollector b = p.GetComponent<EnemyBoss_SoulCollector>();
            b.rotationSpeed = 5;
            b.weapon = EnemyTests.Child(p, "scythe");
            b.weapon.transform.localPosition = new Vector3(0, 4, 0);
            b.weapon.AddComponent<SphereCollider>().isTrigger = true;
            b.weapon.AddComponent<SoulCollectorScythe>();
            b.soulCharge = Ahead(p, "charge").gameObject;
            b.darkSoul = Shot("soul");
            // Three empty clip slots, each null.
            b.clips = new AudioClip[3];
        });
        Animator anim = boss.GetComponent<Animator>();
        Host.Run(7f);

        // Over 7 s the boss walks from z = 10 to between 1.9 and 2 and starts its swing. The
        // scythe still sits 4 units above it, so the hero is unhurt.
        Assert.InRange(boss.transform.position.z, 1.9f, 2f);
        Assert.True(anim.GetBool("attack"));
        Assert.Equal(1000, EnemyTests.HeroHp());
        // The swing animation brings the raised scythe down in front of the boss.
        boss.weapon.transform.localPosition = new Vector3(0, 0, 1.5f);
        Host.Frame();
        int hp = EnemyTests.HeroHp();
        Assert.InRange(hp, 894, 906);

        // Two 3000 hits make it flinch. Soul terror starts 0.6 s later without damage, and within
        // a further second it has cost between 204 and 256 HP.
        EnemyTests.Hit(boss, 3000);
        EnemyTests.Hit(boss, 3000);
        Assert.True(anim.GetBool("flinch"));
        Host.Run(0.6f);
        Assert.True(anim.GetBool("soulterror"));
        Assert.Equal(hp, EnemyTests.HeroHp());
        Host.Run(1f);
        Assert.InRange(hp - EnemyTests.HeroHp(), 204, 256);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DragonAidenSwipesAHeroOnItsTailLasersAndFliesToSummonAtHalfHealth()
    {
        Stage();
        // The first room needs a player spawn transform for this boss.
        StageData.instance.roomData[0].playerSpawn = new GameObject("start").transform;
        EnemyBoss_DragonFormAiden boss = EnemyTests.Spawn<EnemyBoss_DragonFormAiden>(new Vector3(0, 0, 10), p =>
        {
            Boss(p, "Aiden");
            EnemyBoss_DragonFormAiden b = p.GetComponent<EnemyBoss_DragonFormAiden>();
            GameObject tail = EnemyTests.Child(p, "tail");
            // The tail trigger sits 10 units ahead of the boss, tagged as the tail part.
            tail.transform.localPosition = new Vector3(0, 0, 10);
            tail.AddComponent<SphereCollider>().isTrigger = true;
            tail.AddComponent<CrimsonWyvernColCheck>().part = CwBodyPart.tail;
            b.laserPos = b.leftSlamPos = p.transform;
            b.groundSlam = EnemyTests.Prefab("slam", s => s.AddComponent<EnemyGroundSlam>()).gameObject;
            // The laser prefab is a 12-radius trigger that lasts 0.5 s.
            b.lazor = EnemyTests.Prefab("laser", l =>
            {
                l.AddComponent<SphereCollider>().radius = 12;
                l.GetComponent<Collider>().isTrigger = true;
                l.AddComponent<CrimsonWyvernBlaster>().lifetime = 0.5f;
            }).gameObject;
            b.attackUnit = EnemyTests.Enemy<EnemyAI_Hunter>();
            b.spawnFx = EnemyTests.Prefab("fx").gameObject;
        });
        Animator anim = boss.GetComponent<Animator>();
        Host.Run(7.5f);

        Assert.True(anim.GetBool("tailSwipe"));
        // After 0.1 s the laser has cost about 300 HP, and by 0.5 s about 600. Nothing more is
        // lost in the next second, after its 0.5 s lifetime.
        boss.gameObject.SendMessage("Lazor");
        Host.Run(0.1f);
        Assert.InRange(EnemyTests.HeroHp(), 690, 710);
        Host.Run(0.4f);
        Assert.InRange(EnemyTests.HeroHp(), 390, 410);
        Host.Run(1f);
        Assert.InRange(EnemyTests.HeroHp(), 390, 410);

        // Half health is crossed while a ground slam chain still runs; the boss stays airborne.
        boss.gameObject.SendMessage("StompLeft");
        EnemyTests.Hit(boss, 3000);
        EnemyTests.Hit(boss, 3000);
        Assert.True(anim.GetBool("fly"));
        // 3.5 s after the fly flag the collider is off. ToFlyMode and one frame then summon two
        // Hunters, one at spawner position 7.
        Host.Run(3.5f);
        Assert.False(boss.GetComponent<Collider>().enabled);
        boss.gameObject.SendMessage("ToFlyMode");
        Host.Frame();
        EnemyAI_Hunter[] minions = Object.FindObjectsOfType<EnemyAI_Hunter>();
        Assert.Equal(2, minions.Length);
        Assert.Contains(minions, m => m.transform.position == MonsterSpawner.instance.spawnPos[7].position);
        // "land" is set only once the second minion dies. After ToGroundMode the collider returns
        // within 1.1 s.
        EnemyTests.Hit(minions[0], 99999);
        Assert.False(anim.GetBool("land"));
        EnemyTests.Hit(minions[1], 99999);
        Assert.True(anim.GetBool("land"));
        boss.gameObject.SendMessage("ToGroundMode");
        Host.Run(1.1f);
        Assert.True(boss.GetComponent<Collider>().enabled);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Makes a named child with a ParticleSystem, plus one particle child per extra name. The
    /// recursive call passes no names, so the nesting is only one level deep.
    /// </summary>
    static GameObject Fx(GameObject parent, string name, params string[] kids)
    {
        GameObject go = EnemyTests.Child(parent, name);
        go.AddComponent<ParticleSystem>();
        foreach (string k in kids)
        {
            Fx(go, k);
        }
        return go;
    }

    [Fact]
    public void WarlockShootsTheHeroAndInRageTeleportsMidToSummonAndChannelAnOrbBehindItsShield()
    {
        Stage();
        EnemyBoss_BoguWarlock boss = EnemyTests.Spawn<EnemyBoss_BoguWarlock>(new Vector3(0, 0, 10), p =>
        {
            Boss(p, "Bogu Warlock");
            EnemyBoss_BoguWarlock b = p.GetComponent<EnemyBoss_BoguWarlock>();
            b.magCircle = Fx(p, "circle", "Flame", "Ice", "Thunder").GetComponent<ParticleSystem>();
            b.orbPopFx = Fx(p, "pop", "Flame", "Ice", "Thunder", "Void");
            b.skillIndicator = Fx(p, "skill", "FlameII", "IceII", "ThunderII");
            b.shieldBreak = b.energyCharge = b.magCircle;
            b.shield = EnemyTests.Child(p, "shield");
            b.orbParent = EnemyTests.Prefab("orbs", o =>
            {
                o.AddComponent<FollowObject>();
                // Children Orb1 to Orb4; the last assertion reads Orb1.
                for (int i = 1; i < 5; i++)
                {
                    EnemyTests.Child(o, "Orb" + i);
                }
            }).gameObject;
            // One orb prefab each for flame, ice and thunder.
            b.orbsPrefab = new[] { Host.MakePrefab("flame"), Host.MakePrefab("ice"), Host.MakePrefab("thunder") };
            b.projectileSource = Ahead(p, "staff");
            b.projectile = EnemyTests.Prefab("bolt", o =>
            {
                o.AddComponent<SphereCollider>().isTrigger = true;
                o.AddComponent<BoguWarlockProjectile>().travelSpeed = 20;
                o.GetComponent<BoguWarlockProjectile>().destroyTime = 2;
            }).gameObject;
            b.minions = new[] { EnemyTests.Enemy<EnemyAI_Hunter>() };
            b.spawnFx = EnemyTests.Prefab("fx");
        });
        Animator anim = boss.GetComponent<Animator>();
        EnemyHealth health = boss.GetComponent<EnemyHealth>();
        Host.Run(5f);
        // Two 3000 hits put the warlock in rage, where its attack delay is 1.5.
        EnemyTests.Hit(boss, 3000);
        EnemyTests.Hit(boss, 3000);
        Assert.Equal(1.5f, boss.GetComponent<EnemyStatus>().attackDelay);

        // Each 2.8 s wait costs the hero another bolt, about 100 HP. After the second bolt the
        // boss asks for the middle teleport rather than the normal one.
        Host.Run(2.8f);
        Assert.InRange(EnemyTests.HeroHp(), 890, 910);
        Assert.False(anim.GetBool("teleportMid"));
        Host.Run(2.8f);
        Assert.InRange(EnemyTests.HeroHp(), 790, 810);
        Assert.True(anim.GetBool("teleportMid"));
        Assert.False(anim.GetBool("teleport"));
        boss.gameObject.SendMessage("TeleportMiddle");
        // TeleportMiddle puts the boss exactly at spawner position 21.
        Assert.Equal(MonsterSpawner.instance.spawnPos[21].position, boss.transform.position);
        boss.gameObject.SendMessage("TeleportMiddleDone");
        Host.Run(0.6f);
        // 0.6 s after the teleport the shield is up. A 500 hit changes nothing, and one Hunter has
        // been summoned.
        Assert.True(boss.shield.activeSelf);
        float hp = health.hpPercent();
        EnemyTests.Hit(boss, 500);
        Assert.Equal(hp, health.hpPercent());
        Assert.Single(Object.FindObjectsOfType<EnemyAI_Hunter>());
        Host.Run(1.8f);
        // 1.8 s later the shield is down, the same hit now lowers health, and one orb sits under
        // Orb1 of the spawned orb parent.
        Assert.False(boss.shield.activeSelf);
        EnemyTests.Hit(boss, 500);
        Assert.True(health.hpPercent() < hp);
        Assert.Equal(1, GameObject.Find("orbs(Clone)").transform.Find("Orb1").childCount);
        Assert.Empty(Host.Errors);
    }
}
