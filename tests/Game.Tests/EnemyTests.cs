/*
 * Builds a small stage scene through Host and drives enemy AI types, their projectiles, debuffs
 * and status effects by stepping frames. Each test first calls Stage, which resets Host and builds
 * the cameras, HUD, managers, a GameManager in PLAYING state and a hero with 1000 hp at the
 * origin; Spawn and Enemy then build an enemy prefab and place it through MonsterSpawner.instance.
 * HeroHp reads the hero's hp back from the HUD label, and Hit damages an enemy as if the hero
 * struck it. Animation events such as "Attack" or "Hop" are sent with SendMessage instead of
 * waiting for clips. Most tests end by asserting that Host.Errors is empty.
 */
using System;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// worldPositionStays false keeps the child at its parent's origin, with zero local position.
    /// </summary>
    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// The setup callback runs on the prefab before anything spawns it. Returning the Transform
    /// suits fields of Transform type, and callers take .gameObject where a GameObject is needed.
    /// </summary>
    internal static Transform Prefab(string name, Action<GameObject> setup = null)
    {
        GameObject go = Host.MakePrefab(name);
        setup?.Invoke(go);
        return go.transform;
    }

    // The stage as GameManager.StageStart leaves it (averages set, PLAYING), with the HUD, bars,
    // radar, spawner, drops and a hero at the origin; GameManager's own Start is left out.
    internal static GameManager Stage()
    {
        // Clears whatever earlier tests left, so each test starts from an empty stage scene.
        Host.Reset();
        Host.LoadScene("stage");
        GameObject cam = new GameObject("Main Camera");
        // The MainCamera tag is what Camera.main looks up.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<CamShaker>();
        cam.AddComponent<CombatCamera>();
        cam.AddComponent<AudioSource>();
        cam.AddComponent<MainCamSound>();
        GameObject ui = new GameObject("UI Root");
        ui.AddComponent<Camera>();
        ui.AddComponent<UICamera>();
        new GameObject("buffs").AddComponent<TimedBuff>();
        new GameObject("difficulty").AddComponent<DifficultyManager>();
        StageData data = new GameObject("stage").AddComponent<StageData>();
        // One room with three waves, each given an empty burst list.
        data.roomData = new[] { new StageData.Stage { waves = new StageData.Waves[3] } };
        for (int i = 0; i < 3; i++)
        {
            data.roomData[0].waves[i].burst = new StageData.BurstSpawn[0];
        }

        GameObject go = new GameObject("GameManager");
        // Components added to an inactive object get no Awake until it is activated, so every
        // field below is in place when SetActive(true) runs Awake.
        go.SetActive(false);
        GameManager gm = go.AddComponent<GameManager>();
        // A single Animator serves both the screen fade and the hit effect, and one material
        // serves both hitMat and readyMat.
        gm.screenFade = gm.hitFx = go.AddComponent<Animator>();
        gm.pauseMenu = Child(go, "pause").transform;
        gm.pauseBtn = Child(go, "pauseBtn");
        gm.waveText = Child(go, "wave").AddComponent<UILabel>();
        gm.hitMat = gm.readyMat = new Material(Shader.Find("hit"));
        // The boss bar gets its slider plus children named "Label" and "Foreground", the same
        // shape as the bar in a scene.
        GameObject boss = Child(go, "bossHpBar");
        boss.AddComponent<UISprite>();
        HpBarFollow bar = boss.AddComponent<HpBarFollow>();
        bar.boss = true;
        bar.hpBar = boss.AddComponent<UISlider>();
        Child(boss, "Label").AddComponent<UILabel>();
        GameObject fg = Child(boss, "Foreground");
        fg.AddComponent<UISprite>();
        fg.AddComponent<UISpriteAnimation>();
        gm.bossHpBar = boss;
        // HeroHp reads the text of the "value" label under this bar.
        GameObject hpBar = Child(go, "hp");
        hpBar.AddComponent<UISlider>();
        Child(hpBar, "value").AddComponent<UILabel>();
        hpBar.AddComponent<PlayerCombatStatusBar>();
        gm.playerHpBar = hpBar.transform;
        // Disabled before activation, so Awake still runs when the object turns on, but Start and
        // Update do not.
        gm.enabled = false;
        go.SetActive(true);
        gm.state = GAME_STATE.PLAYING;
        // These averages are what GameManager.StageStart would have set. Enemy stats in the tests
        // follow them: a hit of averageDmg 100 shows up as the recurring 900 in HeroHp checks.
        gm.averageLevel = 10;
        gm.averageDmg = 100;
        gm.averageHp = 1000;
        gm.averageGold = 10;

        Transform pop = Prefab("pop", p =>
        {
            DamageHUD d = p.AddComponent<DamageHUD>();
            // Five digit sprites and ten number slots, with the sprites left null. The one pop
            // prefab is shared by all four damage and heal HUD slots.
            d.digit = new UI2DSprite[5];
            for (int i = 0; i < 5; i++)
            {
                d.digit[i] = p.AddComponent<UI2DSprite>();
            }
            d.number = new Sprite[10];
        });
        HudManager hud = new GameObject("hud").AddComponent<HudManager>();
        hud.damageEnemy = hud.damagePlayer = hud.heal = hud.exp = pop;
        hud.guard = hud.bite = Prefab("notice");
        HpBarManager bars = new GameObject("bars").AddComponent<HpBarManager>();
        bars.hudRoot = ui;
        bars.hpBarPrefab = Prefab("hpbar", p =>
        {
            p.AddComponent<UI2DSprite>();
            p.AddComponent<HpBarFollow>().hpBar = p.AddComponent<UISlider>();
        }).gameObject;
        new GameObject("radar").AddComponent<RadarSystem>().enemy = Prefab("icon", p => p.AddComponent<RadarIcon>()).gameObject;
        new GameObject("room").AddComponent<RoomManager>();
        MonsterSpawner spawner = new GameObject("spawner").AddComponent<MonsterSpawner>();
        spawner.spawnFx = Prefab("spawnFx");
        spawner.minRandom = -10;
        spawner.maxRandom = 10;
        // 23 spawn points in a row at z 12, with x = i - 11: i 0 gives -11 and i 22 gives 11.
        spawner.spawnPos = new Transform[23];
        for (int i = 0; i < 23; i++)
        {
            spawner.spawnPos[i] = Child(spawner.gameObject, "p" + i).transform;
            spawner.spawnPos[i].position = new Vector3(i - 11, 0, 12);
        }
        ItemDropManager drops = new GameObject("drops").AddComponent<ItemDropManager>();
        drops.gold = Prefab("gold", p =>
        {
            p.AddComponent<Rigidbody>();
            p.AddComponent<SphereCollider>();
            p.AddComponent<DropItem>();
        });

        GameObject hero = new GameObject("hero");
        // The Hero tag and layer are what enemy attacks and triggers pick the hero out by.
        hero.tag = "Hero";
        hero.layer = LayerMask.NameToLayer("Hero");
        hero.AddComponent<Rigidbody>();
        hero.AddComponent<SphereCollider>();
        hero.AddComponent<Animator>();
        hero.AddComponent<AudioSource>();
        // Four child parts with renderers; one test removes the renderer from child 2.
        for (int i = 0; i < 4; i++)
        {
            Child(hero, "part" + i).AddComponent<MeshRenderer>();
        }
        PlayerStatus ps = hero.AddComponent<PlayerStatus>();
        // PlayerStatus is disabled and filled by hand. Level 10 and hp 1000 match the stage
        // averages, and block is set to 0.
        ps.enabled = false;
        ps.level = 10;
        ps.hp = 1000;
        ps.block = 0;
        hero.AddComponent<PlayerHealth>().hitclip = new[] { new AudioClip() };
        hero.AddComponent<ActivePlayer>();
        // One frame runs Awake and Start everywhere. SetStatus then pushes the status into health
        // and the HUD, so HeroHp starts at 1000.
        Host.Frame();
        hero.GetComponent<PlayerHealth>().SetStatus();
        return gm;
    }

    // An enemy prefab as a scene holds it: body, animator, collider on the Enemy layer, status,
    // health and its behaviour T; spawned through MonsterSpawner.
    internal static T Spawn<T>(Vector3 at, Action<GameObject> setup = null) where T : EnemyAI
    {
        Transform point = new GameObject("at").transform;
        point.position = at;
        // The spawn point faces the origin, so the enemy comes in facing the hero.
        point.LookAt(Vector3.zero);
        return MonsterSpawner.instance.SpawnEnemy(Enemy<T>(setup), point).GetComponent<T>();
    }

    internal static GameObject Enemy<T>(Action<GameObject> setup = null) where T : EnemyAI
    {
        // The prefab is named after T. Its moveSpeed 5, attackRange 2 and attackDelay 2 are set
        // before setup runs, so setup can override them, as the healer test does with attackDelay
        // 3.
        return Prefab(typeof(T).Name, p =>
        {
            p.tag = "Enemy";
            p.layer = LayerMask.NameToLayer("Enemy");
            Child(p, "body").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("body"));
            p.AddComponent<Animator>();
            p.AddComponent<AudioSource>();
            p.AddComponent<Rigidbody>();
            p.AddComponent<SphereCollider>();
            EnemyStatus s = p.AddComponent<EnemyStatus>();
            s.moveSpeed = 5;
            s.attackRange = 2;
            s.attackDelay = 2;
            p.AddComponent<EnemyHealth>();
            p.AddComponent<T>();
            setup?.Invoke(p);
        }).gameObject;
    }

    internal static int HeroHp()
    {
        // The label reads "current/max", and the part before '/' is parsed: "800/1000" gives 800.
        return int.Parse(GameManager.instance.playerHpBar.Find("value").GetComponent<UILabel>().text.Split('/')[0]);
    }

    internal static void Hit(EnemyAI enemy, float damage, float knockback = 0)
    {
        bool dead;
        // The hero's transform is the source, which sets the knockback direction. The remaining
        // flags are false and dead is ignored.
        enemy.GetComponent<EnemyHealth>().TakeDamage(ActivePlayer.instance.transform, damage, false, knockback, false, out dead);
    }

    // Runs frames until cond holds, as timers with a random roll end (at most 6 s).
    static void Until(Func<bool> cond)
    {
        // 360 frames make 6 s, so one frame is 1/60 s. The assert after the loop fails the test if
        // cond never became true.
        for (int i = 0; i < 360 && !cond(); i++)
        {
            Host.Frame();
        }
        Assert.True(cond());
    }

    static Freeze Ice(EnemyAI enemy, float duration)
    {
        Freeze ice = new GameObject("ice").AddComponent<Freeze>();
        ice.transform.SetParent(enemy.transform, false);
        ice.duration = duration;
        // One frame lets the Freeze start and take hold of its parent enemy.
        Host.Frame();
        return ice;
    }

    [Fact]
    public void BasicEnemyChasesTheHeroAndItsAttackEventHitsThroughTheHeroLayer()
    {
        Stage();
        EnemyAI_Basic enemy = Spawn<EnemyAI_Basic>(new Vector3(0, 0, 10), p =>
        {
            EnemyAI_Basic ai = p.GetComponent<EnemyAI_Basic>();
            ai.caster = p.transform;
            ai.attackRadius = 3;
            ai.stunduration = 1;
            // stageDmgModifier 2 over averageDmg 100 is expected to give status.damage 200.
            p.GetComponent<EnemyStatus>().stageDmgModifier = 2;
        });
        EnemyStatus status = enemy.GetComponent<EnemyStatus>();

        Host.Run(0.5f);
        Assert.Equal(200f, status.damage);
        // At 0.5 s the enemy has not moved from its spawn z of 10.
        Assert.Equal(10f, enemy.transform.position.z);
        HpBarFollow bar = enemy.GetComponent<EnemyHealth>().hpBar;
        Vector3 shown = bar.transform.position;
        // By 3 s it has closed to just inside attackRange 2 of the hero at the origin, its HP bar
        // has followed it, and it is attacking.
        Host.Run(2.5f);
        Assert.NotEqual(shown, bar.transform.position);
        Assert.InRange(enemy.transform.position.z, 1.9f, 2f);
        Assert.True(enemy.GetComponent<Animator>().GetBool("attack"));

        enemy.gameObject.SendMessage("Attack");
        // The 200-damage hit takes the hero from 1000 to about 800, and stunduration 1 stuns him.
        Assert.InRange(HeroHp(), 790, 810);
        Assert.True(ActivePlayer.instance.GetComponent<PlayerHealth>().stunned);

        // 250 damage leaves 0.7 of the bar, and knockback 3 drives the enemy from z 2 out to about
        // 5.
        Hit(enemy, 250, 3);
        Host.Run(1f);
        Assert.Equal(0.7f, bar.hpBar.value, 3);
        Assert.InRange(enemy.transform.position.z, 4.9f, 5f);
        int hp = HeroHp();
        // From z 5 the hero lies outside attackRadius 3 around the caster, so this Attack leaves
        // his hp unchanged.
        enemy.gameObject.SendMessage("Attack");
        Assert.Equal(hp, HeroHp());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void IceHoldsAnEnemyUntilItMeltsAndDeathMeltsItAtOnce()
    {
        Stage();
        EnemyAI_Basic enemy = Spawn<EnemyAI_Basic>(new Vector3(0, 0, 10));
        Host.Run(1.5f);
        // A 2 s freeze stops the animator (speed 0) and gives superarmor while it holds.
        Freeze ice = Ice(enemy, 2);
        Vector3 held = enemy.transform.position;
        Assert.True(enemy.isFrozen);
        Assert.Equal(0f, enemy.GetComponent<Animator>().speed);
        Assert.True(enemy.GetComponent<EnemyHealth>().superarmor);

        Host.Run(1.9f);
        Assert.Equal(held, enemy.transform.position);
        // By 2.4 s the ice has melted and destroyed itself, and the enemy moves on toward the hero
        // (smaller z).
        Host.Run(0.5f);
        Assert.False(enemy.isFrozen);
        Assert.True(ice == null);
        Assert.True(enemy.transform.position.z < held.z);

        ice = Ice(enemy, 10);
        // A killing hit clears isFrozen at once. The ice object is gone by the next frame and the
        // enemy is tagged "Dead".
        Hit(enemy, 5000);
        Assert.False(enemy.isFrozen);
        Host.Frame();
        Assert.True(ice == null);
        Assert.Equal("Dead", enemy.tag);

        // Ice put on a dead enemy does not take and is removed within the frame Ice runs.
        ice = Ice(enemy, 10);
        Assert.False(enemy.isFrozen);
        Assert.True(ice == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PullsDragSnaresStopAndAntiPullRefuses()
    {
        Stage();
        EnemyAI_Basic enemy = Spawn<EnemyAI_Basic>(new Vector3(0, 0, 10));
        Transform vortex = new GameObject("vortex").transform;
        vortex.position = new Vector3(10, 0, 10);
        Host.Run(1.5f);

        // The vortex at (10,0,10) draws the enemy in: about 5 away after 0.25 s, and within 1
        // after 0.75 s.
        enemy.Pull(vortex, 1, 30);
        Host.Run(0.25f);
        Assert.InRange(Vector3.Distance(enemy.transform.position, vortex.position), 4.5f, 5.5f);
        Host.Run(0.5f);
        Assert.InRange(Vector3.Distance(enemy.transform.position, vortex.position), 0.6f, 1f);

        EnemyStatus status = enemy.GetComponent<EnemyStatus>();
        // A 1 s snare zeroes moveSpeed. Pull(null, 0, 0) then releases the vortex, so nothing else
        // moves the enemy while the snare holds.
        status.Ensnare(1);
        Assert.Equal(0f, status.moveSpeed);
        enemy.Pull(null, 0, 0);
        Vector3 held = enemy.transform.position;
        Host.Run(0.9f);
        Assert.Equal(held, enemy.transform.position);
        // At 1.4 s the snare has run out, moveSpeed is restored and the enemy walks again.
        Host.Run(0.5f);
        Assert.False(status.snared);
        Assert.True(status.moveSpeed > 0);
        Assert.NotEqual(held, enemy.transform.position);

        // After QuickAntiPull the same pull draws the enemy no closer: over 0.5 s its distance to
        // the vortex grows.
        status.QuickAntiPull();
        enemy.Pull(vortex, 1, 30);
        held = enemy.transform.position;
        Host.Run(0.5f);
        Assert.True(Vector3.Distance(enemy.transform.position, vortex.position) > Vector3.Distance(held, vortex.position));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(HunterShootType.Single)]
    [InlineData(HunterShootType.TriSpread)]
    public void HunterShotsFlyIntoTheHeroAndBurnHim(HunterShootType type)
    {
        Stage();
        GameObject burn = Host.MakePrefab("burn");
        burn.AddComponent<PlayerDebuff>().type = DebuffType.burn;
        // Arrows fly at 20 and carry a 3 s burn. From a caster 1.5 ahead of an enemy at z 10, the
        // arrow covers about 8.5 in roughly 0.43 s, within the 0.5 s run.
        Transform shot = Prefab("arrow", p =>
        {
            p.AddComponent<SphereCollider>().isTrigger = true;
            EnemyProjectile proj = p.AddComponent<EnemyProjectile>();
            proj.travelSpeed = 20;
            proj.destroyTime = 2;
            proj.debuff = burn;
            proj.debuffDuration = 3;
        });
        EnemyAI_Hunter hunter = Spawn<EnemyAI_Hunter>(new Vector3(0, 0, 10), p =>
        {
            EnemyAI_Hunter ai = p.GetComponent<EnemyAI_Hunter>();
            ai.isStatic = true;
            ai.type = type;
            ai.projectile = shot;
            ai.caster = Child(p, "caster").transform;
            ai.caster.localPosition = new Vector3(0, 0, 1.5f);
        });

        Host.Run(2.5f);
        Assert.True(hunter.GetComponent<Animator>().GetBool("attack"));
        hunter.gameObject.SendMessage("Attack");
        EnemyProjectile arrow = UnityEngine.Object.FindObjectOfType<EnemyProjectile>();
        Host.Run(0.5f);
        // For both shot types exactly one hit of about 100 lands. The arrow is then deactivated,
        // returned to its pool rather than destroyed.
        Assert.InRange(HeroHp(), 895, 905);
        Assert.False(arrow.gameObject.activeSelf);
        Host.Run(1f);
        // The burn ticks roughly another 10 off over the next second.
        Assert.InRange(HeroHp(), 885, 895);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MageCastsASpellOnTheHerosSpotThatStrikesAfterItsWarning()
    {
        Stage();
        GameObject spell = Prefab("spell", p =>
        {
            MageSpell s = p.AddComponent<MageSpell>();
            s.particle = Host.MakePrefab("blast");
            s.warningPrefab = Host.MakePrefab("warning");
            // The spell waits 0.5 s after appearing before it strikes within range 2.
            s.delay = 0.5f;
            s.range = 2;
        }).gameObject;
        EnemyAI_Mage mage = Spawn<EnemyAI_Mage>(new Vector3(0, 0, 10), p =>
        {
            p.GetComponent<EnemyAI_Mage>().isStatic = true;
            p.GetComponent<EnemyAI_Mage>().projectile = spell;
        });

        Host.Run(2.5f);
        mage.gameObject.SendMessage("Attack");
        // The spell lands on the hero's spot, lifted to y 0.01, and shows its warning straight
        // away.
        Assert.Equal(new Vector3(0, 0.01f, 0), UnityEngine.Object.FindObjectOfType<MageSpell>().transform.position);
        Assert.NotNull(GameObject.Find("warning(Clone)"));
        // At 0.4 s the delay has not run out; by 0.6 s the strike has landed, and the spell and
        // warning have both cleaned up.
        Host.Run(0.4f);
        Assert.Equal(1000, HeroHp());
        Host.Run(0.2f);
        Assert.InRange(HeroHp(), 890, 910);
        Assert.Null(UnityEngine.Object.FindObjectOfType<MageSpell>());
        Assert.Null(GameObject.Find("warning(Clone)"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BomberLobsABombThatBlowsUpOnTheHero()
    {
        Stage();
        Transform bomb = Prefab("bomb", p =>
        {
            EnemyBomb b = p.AddComponent<EnemyBomb>();
            b.core = Child(p, "core");
            // Bomb flight tuning: travelSpeed 1, a 2-unit blast radius and a 0.5 s destroyTime.
            b.travelSpeed = 1;
            b.explosionRadius = 2;
            b.destroyTime = 0.5f;
        });
        EnemyAI_Bomber bomber = Spawn<EnemyAI_Bomber>(new Vector3(0, 0, 10), p =>
        {
            EnemyAI_Bomber ai = p.GetComponent<EnemyAI_Bomber>();
            ai.isStatic = true;
            ai.projectile = bomb;
            ai.caster = p.transform;
        });

        Host.Run(2.5f);
        Assert.True(bomber.GetComponent<Animator>().GetBool("attack"));
        bomber.gameObject.SendMessage("Attack");
        EnemyBomb thrown = UnityEngine.Object.FindObjectOfType<EnemyBomb>();
        Host.Run(0.5f);
        Assert.Equal(1000, HeroHp());
        // Halfway through the throw the core is more than 3 up, arcing over the ground.
        Assert.True(thrown.core.transform.localPosition.y > 3);
        Host.Run(0.6f);
        // Landing by 1.1 s deals about 100 and shakes the camera. By 1.6 s the bomb object has
        // been destroyed.
        Assert.InRange(HeroHp(), 890, 910);
        Assert.True(CamShaker.instance.shake > 0);
        Host.Run(0.5f);
        Assert.True(thrown == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BoomerBladeCutsTheHeroUntilItFliesBackToHand()
    {
        Stage();
        GameObject blade = Prefab("blade", p =>
        {
            // A 2.5-radius trigger lets the blade cut the hero as it passes; stationaryTime 1
            // keeps it hovering before it returns.
            p.AddComponent<SphereCollider>().radius = 2.5f;
            p.GetComponent<Collider>().isTrigger = true;
            EnemyBoomerang b = p.AddComponent<EnemyBoomerang>();
            b.travelSpeed = 20;
            b.stationaryTime = 1;
        }).gameObject;
        EnemyAI_Boomer boomer = Spawn<EnemyAI_Boomer>(new Vector3(0, 0, 10), p =>
        {
            EnemyAI_Boomer ai = p.GetComponent<EnemyAI_Boomer>();
            ai.projectile = blade;
            ai.caster = p.transform;
            ai.weapon = Child(p, "axe");
        });

        Host.Run(3f);
        // Unlike the static shooters, the boomer has walked away from its spawn point.
        Assert.NotEqual(new Vector3(0, 0, 10), boomer.transform.position);
        Assert.True(boomer.GetComponent<Animator>().GetBool("attack"));
        boomer.gameObject.SendMessage("Attack");
        // The held axe hides while the blade is out.
        Assert.False(boomer.weapon.activeSelf);
        Host.Run(1.2f);
        // Below 800 means more than 200 damage, so the blade hits the hero more than once.
        Assert.True(HeroHp() < 800);
        Assert.False(boomer.weapon.activeSelf);
        Host.Run(1.5f);
        // By 2.7 s the blade is back: the axe shows again and no boomerang is left.
        Assert.True(boomer.weapon.activeSelf);
        Assert.Null(UnityEngine.Object.FindObjectOfType<EnemyBoomerang>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HealerMendsTheOthersOnItsTimer()
    {
        Stage();
        // The ally at (2,0,3) is 2 away, inside the healer's radius 5. isAHealer marks the healer
        // for its own health logic.
        EnemyAI_Healer healer = Spawn<EnemyAI_Healer>(new Vector3(0, 0, 3), p =>
        {
            p.GetComponent<EnemyAI_Healer>().radius = 5;
            p.GetComponent<EnemyStatus>().attackDelay = 3;
            p.GetComponent<EnemyHealth>().isAHealer = true;
        });
        EnemyAI_Basic ally = Spawn<EnemyAI_Basic>(new Vector3(2, 0, 3));
        // One frame lets both enemies finish starting before they are hit.
        Host.Frame();
        Hit(ally, 500);
        Hit(healer, 500);
        float allyHp = ally.GetComponent<EnemyHealth>().hpPercent();
        float healerHp = healer.GetComponent<EnemyHealth>().hpPercent();

        // One heal after the 3 s attackDelay raises the ally by 0.05 of its max hp. The healer's
        // own hp does not change.
        Host.Run(3.7f);
        Assert.Equal(allyHp + 0.05f, ally.GetComponent<EnemyHealth>().hpPercent(), 3);
        Assert.Equal(healerHp, healer.GetComponent<EnemyHealth>().hpPercent());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BiterLungesLatchesOnForThreeBitesAndLetsGo()
    {
        Stage();
        // Spawned at z 6, 4 short of the other enemies' spawn z of 10.
        EnemyAI_Biter biter = Spawn<EnemyAI_Biter>(new Vector3(0, 0, 6));
        Host.Run(2f);
        Assert.True(biter.GetComponent<Animator>().GetBool("attack"));

        biter.gameObject.SendMessage("Attack");
        // The lunge latches on within 0.3 s. The biter becomes a child of the hero and turns its
        // collider off while it clings.
        Host.Run(0.3f);
        Assert.Same(ActivePlayer.instance.transform, biter.transform.parent);
        Assert.False(biter.GetComponent<Collider>().enabled);
        Host.Run(7.5f);
        // Three bites of 100 each give exactly 700. The biter is then unparented and its collider
        // is back on.
        Assert.InRange(HeroHp(), 1000 - 3 * 100, 1000 - 3 * 100);
        Assert.Null(biter.transform.parent);
        Assert.True(biter.GetComponent<Collider>().enabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BiterHitInItsLungeStopsItAndChasesAgainTwoSecondsLater()
    {
        Stage();
        EnemyAI_Biter biter = Spawn<EnemyAI_Biter>(new Vector3(0, 0, 6));
        Host.Run(2f);
        biter.gameObject.SendMessage("Attack");
        // A hit during the lunge interrupts it. The hero is moved to z -10 so any later chase
        // shows as z falling.
        Hit(biter, 10);
        ActivePlayer.instance.transform.position = new Vector3(0, 0, -10);
        Vector3 held = biter.transform.position;
        // The biter stays put for 1.9 s and is chasing again by 2.4 s.
        Host.Run(1.9f);
        Assert.Equal(held, biter.transform.position);
        Host.Run(0.5f);
        Assert.True(biter.transform.position.z < held.z);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BurnTicksOnAnEnemyAndAmplifiesHits()
    {
        Stage();
        EnemyAI_Basic enemy = Spawn<EnemyAI_Basic>(new Vector3(0, 0, 10));
        GameObject burn = Host.MakePrefab("burn");
        burn.AddComponent<DebuffScript>();
        new GameObject("debuffs").AddComponent<DebuffManager>().debuf = burn;
        // 50 is the burn amplification carried by the hero's status.
        ActivePlayer.instance.GetComponent<PlayerStatus>().EF_burn_amplify = 50;
        Host.Frame();
        EnemyHealth health = enemy.GetComponent<EnemyHealth>();

        // A 3 s burn with value 20.
        DebuffManager.instance.InflictDebuff(enemy.transform, Debuff.burn, 3, 20);
        Host.Run(2.6f);
        // About 2.6 s of ticks take 0.06 of max hp and tint the body red.
        Assert.Equal(0.94f, health.hpPercent(), 3);
        Assert.Equal(Color.red, enemy.transform.Find("body").GetComponent<Renderer>().material.color);
        Hit(enemy, 100);
        // This 100 hit takes 0.18. The first test's 250 took 0.3, which is 0.12 per 100, so the
        // burn multiplies this hit by 1.5, in line with the amplify of 50.
        Assert.Equal(0.76f, health.hpPercent(), 3);
        // At 3.6 s the 3 s burn has ended, and the debuff and the red tint are gone.
        Host.Run(1f);
        Assert.Null(health.debuff);
        Assert.Equal(Color.white, enemy.transform.Find("body").GetComponent<Renderer>().material.color);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ChargerRamsTheHeroOnlyBetweenAttackAndAttackEnd()
    {
        Stage();
        EnemyAI_Charger charger = Spawn<EnemyAI_Charger>(new Vector3(0, 0, 10), p => p.GetComponent<EnemyAI_Charger>().stunduration = 1);
        EnemyHealth health = charger.GetComponent<EnemyHealth>();
        PlayerHealth hero = ActivePlayer.instance.GetComponent<PlayerHealth>();
        // The stun prefab and CharacterControl give PlayerHealth what it needs to stun the hero.
        hero.stun = Host.MakePrefab("stunned");
        hero.gameObject.AddComponent<CharacterControl>();
        Until(() => charger.GetComponent<Animator>().GetBool("attack"));
        // The charger stops at attackRange 2 and holds superarmor while its attack is ready.
        Assert.InRange(charger.transform.position.z, 1.9f, 2f);
        Assert.True(health.superarmor);

        // The ram's root motion carries the charger through the hero (and back after AttackEnd).
        Action<float> ram = step =>
        {
            for (int i = 0; i < 20; i++)
            {
                // 20 frames of 0.2 move it 4: from about z 2 through the hero at 0 to about -2.
                charger.transform.position += Vector3.forward * step;
                Host.Frame();
            }
        };
        charger.gameObject.SendMessage("Attack");
        ram(-0.2f);
        Assert.InRange(HeroHp(), 895, 905);
        Assert.True(hero.stunned);

        // AttackEnd closes the ram window and drops superarmor, so passing back over the hero
        // deals nothing.
        charger.gameObject.SendMessage("AttackEnd");
        Assert.False(health.superarmor);
        int hp = HeroHp();
        ram(0.2f);
        Assert.Equal(hp, HeroHp());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GiantMushroomDropsPoisonBombsNearTheHeroAndSpreadsFourShotsAroundItsFacing()
    {
        Stage();
        GameObject bomb = Prefab("poison", p =>
        {
            MageSpell s = p.AddComponent<MageSpell>();
            s.particle = Host.MakePrefab("cloud");
            s.delay = 0.5f;
            s.range = 2;
        }).gameObject;
        Transform spore = Prefab("spore", p =>
        {
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<EnemyProjectile>();
        });
        EnemyAI_GiantMushroom mushroom = Spawn<EnemyAI_GiantMushroom>(new Vector3(0, 0, 5), p =>
        {
            EnemyAI_GiantMushroom ai = p.GetComponent<EnemyAI_GiantMushroom>();
            ai.poisonBomb = bomb;
            ai.projectile = spore;
            ai.caster = p.transform;
            ai.bombPos = new[] { Child(p, "b").transform };
            // The mushroom at z 5 faces the origin, so this point 5 ahead sits on the hero.
            // attackDelay 0.5 keeps its timer short.
            ai.bombPos[0].localPosition = new Vector3(0, 0, 5);
            p.GetComponent<EnemyStatus>().attackDelay = 0.5f;
        });

        Animator anim = mushroom.GetComponent<Animator>();
        // Its first timed choice is the spell, not the normal attack.
        Until(() => anim.GetBool("spell"));
        Assert.False(anim.GetBool("attack"));
        mushroom.gameObject.SendMessage("PoisonBombs");
        Assert.False(mushroom.GetComponent<EnemyHealth>().superarmor);
        Host.Run(0.6f);
        // The poison bombs strike after their 0.5 s delay for about 150.
        Assert.InRange(HeroHp(), 840, 860);

        mushroom.gameObject.SendMessage("Attack");
        // Four spores sit 15 degrees apart, symmetric about the facing with no shot straight
        // ahead.
        Assert.Equal(new[] { -22.5f, -7.5f, 7.5f, 22.5f }, Turns(mushroom));

        // While the game holds, the attack timer starts no attack.
        GameManager.instance.state = GAME_STATE.HOLD;
        Host.Run(0.4f);
        // Triggers set in the 0.4 s before the hold takes effect are cleared, so the check below
        // sees only ones set during the hold.
        anim.ResetTrigger("spell");
        anim.ResetTrigger("attack");
        Host.Run(1.5f);
        Assert.False(anim.GetBool("spell") || anim.GetBool("attack"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HuntersFiveWaySpreadFiresOneShotStraightAheadBetweenTwoPairs()
    {
        Stage();
        Transform arrow = Prefab("arrow", p =>
        {
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<EnemyProjectile>();
        });
        EnemyAI_Hunter hunter = Spawn<EnemyAI_Hunter>(new Vector3(0, 0, 10), p =>
        {
            EnemyAI_Hunter ai = p.GetComponent<EnemyAI_Hunter>();
            ai.isStatic = true;
            ai.type = HunterShootType.FiveSpread;
            ai.projectile = arrow;
            ai.caster = p.transform;
        });
        // One frame lets the hunter start before it is made to fire.
        Host.Frame();

        hunter.gameObject.SendMessage("Attack");
        // Unlike the mushroom's four, a fifth shot flies straight ahead at 0.
        Assert.Equal(new[] { -22.5f, -7.5f, 0f, 7.5f, 22.5f }, Turns(hunter));
        Assert.Empty(Host.Errors);
    }

    // The turn of each live projectile from the shooter's facing, in degrees, smallest first.
    static float[] Turns(Component shooter)
    {
        float facing = shooter.transform.eulerAngles.y;
        // (turn + 540) % 360 - 180 maps the difference into [-180, 180). With facing 180 and a
        // shot at 157.5, 517.5 % 360 is 157.5, minus 180 gives -22.5. Rounding to 0.1 degree
        // absorbs float error.
        float[] turns = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<EnemyProjectile>(), e => (float)Math.Round((e.transform.eulerAngles.y - facing + 540) % 360 - 180, 1));
        Array.Sort(turns);
        return turns;
    }

    static HopperParentObj Hopper(bool elite)
    {
        GameObject parent = Prefab("hopper", p =>
        {
            // The enemy body sits inside a HopperParentObj that carries it as core along the hop
            // and owns the landing warning.
            GameObject body = Enemy<EnemyAI_Hopper>(h =>
            {
                EnemyAI_Hopper ai = h.GetComponent<EnemyAI_Hopper>();
                ai.caster = h.transform;
                ai.shockwave = Host.MakePrefab("shockwave");
                ai.shockwaveRadius = 3;
                ai.eliteHopper = elite;
            });
            body.transform.SetParent(p.transform, false);
            HopperParentObj hop = p.AddComponent<HopperParentObj>();
            hop.core = body;
            hop.travelSpeed = 1;
            hop.warningArea = Host.MakePrefab("warning");
        }).gameObject;
        Transform at = new GameObject("at").transform;
        at.position = new Vector3(0, 0, 10);
        // Spawned at z 10 without turning it toward the origin.
        return MonsterSpawner.instance.SpawnEnemy(parent, at).GetComponent<HopperParentObj>();
    }

    [Fact]
    public void HopperLeapsOntoTheHeroAndItsLandingShockwaveHitsAndStuns()
    {
        Stage();
        HopperParentObj hopper = Hopper(false);
        EnemyAI_Hopper body = hopper.transform.GetChild(0).GetComponent<EnemyAI_Hopper>();
        Animator anim = body.GetComponent<Animator>();

        Until(() => anim.GetBool("hop"));
        // Sending Hop starts the leap at once and puts a warning on the target.
        body.gameObject.SendMessage("Hop");
        Assert.True(hopper.isHopping);
        Assert.NotNull(GameObject.Find("warning(Clone)"));
        Host.Run(0.5f);
        // Mid-leap the body is more than 3 up and the hero is still untouched.
        Assert.True(body.transform.localPosition.y > 3);
        Assert.Equal(1000, HeroHp());
        Host.Run(0.6f);
        Assert.False(hopper.isHopping);
        // The parent lands on the hero's spot at y 0.01. The shockwave deals about 100 and stuns,
        // and the warning is removed.
        Assert.Equal(new Vector3(0, 0.01f, 0), hopper.transform.position);
        Assert.InRange(HeroHp(), 895, 905);
        Assert.True(ActivePlayer.instance.GetComponent<PlayerHealth>().stunned);
        Assert.NotNull(GameObject.Find("shockwave(Clone)"));
        Assert.Null(GameObject.Find("warning(Clone)"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EliteHopperHitAfterItsFourHopChainStillHopsAgain()
    {
        Stage();
        HopperParentObj hopper = Hopper(true);
        // The stun prefab and CharacterControl let each landing stun the hero.
        ActivePlayer.instance.GetComponent<PlayerHealth>().stun = Host.MakePrefab("stunned");
        ActivePlayer.instance.gameObject.AddComponent<CharacterControl>();
        EnemyAI_Hopper body = hopper.transform.GetChild(0).GetComponent<EnemyAI_Hopper>();
        Animator anim = body.GetComponent<Animator>();
        // Four full hops, each waited on until it lands, make up the elite's chain.
        for (int i = 0; i < 4; i++)
        {
            Until(() => anim.GetBool("hop"));
            body.gameObject.SendMessage("Hop");
            Until(() => !hopper.isHopping);
        }

        Hit(body, 10);
        // A hit after the chain must not stop it from choosing to hop again.
        Until(() => anim.GetBool("hop"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void IceDragonRainsSixBurstsAroundTheHeroThreeSecondsAfterItsSpell()
    {
        Stage();
        GameObject burst = Prefab("iceBurst", p =>
        {
            MageSpell s = p.AddComponent<MageSpell>();
            s.particle = Host.MakePrefab("shards");
            s.delay = 0.5f;
            // Range 12 lets any burst reach the hero wherever it lands near him.
            s.range = 12;
        }).gameObject;
        EnemyAI_IceDragon dragon = Spawn<EnemyAI_IceDragon>(new Vector3(0, 0, 10), p =>
        {
            EnemyAI_IceDragon ai = p.GetComponent<EnemyAI_IceDragon>();
            ai.iceRainCaster = p.transform;
            ai.iceRain = Host.MakePrefab("iceRain");
            ai.iceBurst = burst;
        });

        Until(() => dragon.GetComponent<Animator>().GetBool("spell"));
        dragon.gameObject.SendMessage("IceRainLaunch");
        // After launching the rain the dragon has no superarmor.
        Assert.False(dragon.GetComponent<EnemyHealth>().superarmor);
        // The bursts appear between 2.9 and 3.1 s after launch: six of them, all within 8 of the
        // hero on x and z, and none has struck yet.
        Host.Run(2.9f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<MageSpell>());
        Host.Run(0.2f);
        MageSpell[] bursts = UnityEngine.Object.FindObjectsOfType<MageSpell>();
        Assert.Equal(6, bursts.Length);
        Assert.All(bursts, b => Assert.True(Mathf.Abs(b.transform.position.x) <= 8 && Mathf.Abs(b.transform.position.z) <= 8));
        Assert.Equal(1000, HeroHp());
        // All six strike together; the first leaves the hero invulnerable to the rest.
        Host.Run(0.5f);
        Assert.InRange(HeroHp(), 895, 905);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void IceDragonRestsAtEachWanderPointThenHeadsStraightForTheNext()
    {
        Stage();
        // attackDelay 60 keeps the dragon from casting, so only its wandering is seen.
        EnemyAI_IceDragon dragon = Spawn<EnemyAI_IceDragon>(new Vector3(0, 0, 10), p => p.GetComponent<EnemyStatus>().attackDelay = 60);
        Animator anim = dragon.GetComponent<Animator>();
        // The speed parameter goes 1 while it walks to a point and 0 once it arrives.
        Until(() => anim.GetFloat("speed") == 1);
        Until(() => anim.GetFloat("speed") == 0);
        Vector3 rest = dragon.transform.position;
        // It rests at the point for at least 0.9 s.
        Host.Run(0.9f);
        Assert.Equal(rest, dragon.transform.position);
        Until(() => dragon.transform.position != rest);
        Vector3 from = dragon.transform.position;
        Host.Run(0.2f);
        Vector3 way = (dragon.transform.position - from).normalized;
        Host.Run(0.2f);
        // Two 0.2 s legs measured from the same start point the same way, so it heads in a
        // straight line to the next point.
        Assert.True(Vector3.Dot(way, (dragon.transform.position - from).normalized) > 0.999f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SeekerLocksAHuntersShotOntoAHeroWhoSteppedAside()
    {
        Stage();
        Transform shot = Prefab("arrow", p =>
        {
            p.AddComponent<SphereCollider>().isTrigger = true;
            EnemyProjectile proj = p.AddComponent<EnemyProjectile>();
            proj.travelSpeed = 5;
            proj.destroyTime = 4;
            // destroyToPool false makes the arrow be destroyed, not pooled, which lets the last
            // assert find none left.
            proj.destroyToPool = false;
            GameObject seeker = Child(p, "seeker");
            seeker.transform.localPosition = new Vector3(0, 0, 4);
            // A 2-radius trigger 4 ahead of the arrow senses the hero before the arrow reaches
            // him.
            seeker.AddComponent<SphereCollider>().radius = 2;
            seeker.GetComponent<Collider>().isTrigger = true;
            seeker.AddComponent<EnemyProjectile_Seeker>();
        });
        EnemyAI_Hunter hunter = Spawn<EnemyAI_Hunter>(new Vector3(0, 0, 10), p =>
        {
            EnemyAI_Hunter ai = p.GetComponent<EnemyAI_Hunter>();
            ai.isStatic = true;
            ai.projectile = shot;
            ai.caster = Child(p, "caster").transform;
            ai.caster.localPosition = new Vector3(0, 0, 2);
        });

        Host.Run(2.5f);
        hunter.gameObject.SendMessage("Attack");
        // The hero steps aside to x 2 after the shot leaves the caster at z 8.
        ActivePlayer.instance.transform.position = new Vector3(2, 0, 0);
        Host.Run(2.5f);
        // At speed 5 the arrow needs about 1.6 s for 8, and it still hits for about 100 within 2.5
        // s.
        Assert.InRange(HeroHp(), 895, 905);
        Assert.Null(UnityEngine.Object.FindObjectOfType<EnemyProjectile>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AHitHeroWhosePartHasNoRendererShowsTheBlinkCoroutinesFaultInTheErrors()
    {
        Stage();
        // Removes the renderer on the hero's third part; Destroy takes effect by the end of the
        // next frame.
        UnityEngine.Object.Destroy(ActivePlayer.instance.transform.GetChild(2).GetComponent<MeshRenderer>());
        EnemyAI_Basic enemy = Spawn<EnemyAI_Basic>(new Vector3(0, 0, 10));
        Host.Frame();

        EnemyGroundSlam slam = new GameObject("slam").AddComponent<EnemyGroundSlam>();
        slam.radius = 2;
        // A 2-radius slam at the origin deals 100 from the enemy to the hero.
        slam.SetDamage(enemy.transform, 100);

        Assert.InRange(HeroHp(), 895, 905);
        Assert.IsType<NullReferenceException>(Assert.Single(Host.Errors));
    }

    [Fact]
    public void SlamsBurstsAndPondsDebuffTheHeroTheyTouch()
    {
        Stage();
        GameObject chill = Host.MakePrefab("chill");
        chill.AddComponent<PlayerDebuff>().type = DebuffType.freeze;
        Func<int> debuffs = () => UnityEngine.Object.FindObjectsOfType<PlayerDebuff>().Length;
        EnemyAI_Basic enemy = Spawn<EnemyAI_Basic>(new Vector3(0, 0, 10));
        Host.Frame();

        EnemyGroundSlam slam = new GameObject("slam").AddComponent<EnemyGroundSlam>();
        // At (2,0,0) with radius 2, the hero at the origin sits right on the edge and is still
        // hit.
        slam.transform.position = new Vector3(2, 0, 0);
        slam.radius = 2;
        slam.debuff = chill;
        slam.debuffDuration = 3;
        slam.SetDamage(enemy.transform, 100);
        Assert.InRange(HeroHp(), 895, 905);
        // Each debuff applied adds one PlayerDebuff object, so the count tracks applications.
        Assert.Equal(1, debuffs());

        Transform burst = Prefab("burst", p =>
        {
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<ElementalBurst>().lifetime = 0.5f;
            p.GetComponent<ElementalBurst>().debuff = chill;
        });
        UnityEngine.Object.Instantiate(burst, Vector3.zero, Quaternion.identity);
        // Lasting 0.5 s at the hero's spot, the burst adds one debuff on contact and one more by
        // 0.5 s, then nothing once it is gone.
        Host.Run(0.1f);
        Assert.Equal(2, debuffs());
        Host.Run(0.4f);
        Assert.Equal(3, debuffs());
        Host.Run(1f);
        Assert.Equal(3, debuffs());

        Transform pond = Prefab("pond", p =>
        {
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<ElementalPond>().lifetime = 5;
            p.GetComponent<ElementalPond>().debuff = chill;
        });
        int n = debuffs();
        // Spawned 5 away, the pond touches nothing and stays active.
        Transform spawned = EZ_Pooling.EZ_PoolManager.Spawn(pond, new Vector3(0, 0, 5), Quaternion.identity);
        Host.Run(0.1f);
        Assert.True(spawned.gameObject.activeSelf);
        // Moved onto the hero, it applies one debuff and deactivates itself within 0.1 s.
        spawned.position = Vector3.zero;
        Host.Run(0.1f);
        Assert.False(spawned.gameObject.activeSelf);
        Assert.Equal(n + 1, debuffs());
        // Its next spawn lasts its own lifetime.
        Assert.Same(spawned, EZ_Pooling.EZ_PoolManager.Spawn(pond, new Vector3(0, 0, 5), Quaternion.identity));
        // 4.9 s is under its lifetime of 5 counted from the new spawn.
        Host.Run(4.9f);
        Assert.True(spawned.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASoulCurseRunsOutOnAnEnemyThatDoesNotGuard()
    {
        Stage();
        // A curse prefab with no stack objects.
        HpBarManager.instance.cursePrefab = Prefab("curse", p => p.AddComponent<SoulCurse>().stacks = new GameObject[0]).gameObject;
        // guardWhenBlock false is the "does not guard" case.
        EnemyHealth health = Spawn<EnemyAI_Basic>(new Vector3(0, 0, 10), p => p.GetComponent<EnemyHealth>().guardWhenBlock = false).GetComponent<EnemyHealth>();
        Host.Frame();
        // The curse ends between 1.9 and 2.1 s, in line with the first argument 2, and its
        // SoulCurse object is destroyed with it.
        health.ApplyCurse(2, 5);
        Host.Run(1.9f);
        Assert.NotNull(health.curse);
        Host.Run(0.2f);
        Assert.Null(health.curse);
        Assert.Null(UnityEngine.Object.FindObjectOfType<SoulCurse>());
        Assert.Empty(Host.Errors);
    }
}
