using System;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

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
        Host.Reset();
        Host.LoadScene("stage");
        GameObject cam = new GameObject("Main Camera");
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
        data.roomData = new[] { new StageData.Stage { waves = new StageData.Waves[3] } };
        for (int i = 0; i < 3; i++)
        {
            data.roomData[0].waves[i].burst = new StageData.BurstSpawn[0];
        }

        GameObject go = new GameObject("GameManager");
        go.SetActive(false);
        GameManager gm = go.AddComponent<GameManager>();
        gm.screenFade = gm.hitFx = go.AddComponent<Animator>();
        gm.pauseMenu = Child(go, "pause").transform;
        gm.pauseBtn = Child(go, "pauseBtn");
        gm.waveText = Child(go, "wave").AddComponent<UILabel>();
        gm.hitMat = gm.readyMat = new Material(Shader.Find("hit"));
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
        GameObject hpBar = Child(go, "hp");
        hpBar.AddComponent<UISlider>();
        Child(hpBar, "value").AddComponent<UILabel>();
        hpBar.AddComponent<PlayerCombatStatusBar>();
        gm.playerHpBar = hpBar.transform;
        gm.enabled = false;
        go.SetActive(true);
        gm.state = GAME_STATE.PLAYING;
        gm.averageLevel = 10;
        gm.averageDmg = 100;
        gm.averageHp = 1000;
        gm.averageGold = 10;

        Transform pop = Prefab("pop", p =>
        {
            DamageHUD d = p.AddComponent<DamageHUD>();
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
        hero.tag = "Hero";
        hero.layer = LayerMask.NameToLayer("Hero");
        hero.AddComponent<SphereCollider>();
        hero.AddComponent<Animator>();
        hero.AddComponent<AudioSource>();
        for (int i = 0; i < 4; i++)
        {
            Child(hero, "part" + i).AddComponent<MeshRenderer>();
        }
        PlayerStatus ps = hero.AddComponent<PlayerStatus>();
        ps.enabled = false;
        ps.level = 10;
        ps.hp = 1000;
        hero.AddComponent<PlayerHealth>().hitclip = new[] { new AudioClip() };
        hero.AddComponent<ActivePlayer>();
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
        point.LookAt(Vector3.zero);
        return MonsterSpawner.instance.SpawnEnemy(Enemy<T>(setup), point).GetComponent<T>();
    }

    internal static GameObject Enemy<T>(Action<GameObject> setup = null) where T : EnemyAI
    {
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
        return int.Parse(GameManager.instance.playerHpBar.Find("value").GetComponent<UILabel>().text.Split('/')[0]);
    }

    internal static void Hit(EnemyAI enemy, float damage, float knockback = 0)
    {
        bool dead;
        enemy.GetComponent<EnemyHealth>().TakeDamage(ActivePlayer.instance.transform, damage, false, knockback, false, out dead);
    }

    static Freeze Ice(EnemyAI enemy, float duration)
    {
        Freeze ice = new GameObject("ice").AddComponent<Freeze>();
        ice.transform.SetParent(enemy.transform, false);
        ice.duration = duration;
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
            p.GetComponent<EnemyStatus>().stageDmgModifier = 2;
        });
        EnemyStatus status = enemy.GetComponent<EnemyStatus>();

        Host.Run(0.5f);
        Assert.Equal(200f, status.damage);
        Assert.Equal(10f, enemy.transform.position.z);
        HpBarFollow bar = enemy.GetComponent<EnemyHealth>().hpBar;
        Vector3 shown = bar.transform.position;
        Host.Run(2.5f);
        Assert.NotEqual(shown, bar.transform.position);
        Assert.InRange(enemy.transform.position.z, 1.9f, 2f);
        Assert.True(enemy.GetComponent<Animator>().GetBool("attack"));

        enemy.gameObject.SendMessage("Attack");
        Assert.InRange(HeroHp(), 790, 810);
        Assert.True(ActivePlayer.instance.GetComponent<PlayerHealth>().stunned);

        Hit(enemy, 250, 3);
        Host.Run(1f);
        Assert.Equal(0.7f, bar.hpBar.value, 3);
        Assert.InRange(enemy.transform.position.z, 4.9f, 5f);
        int hp = HeroHp();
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
        Freeze ice = Ice(enemy, 2);
        Vector3 held = enemy.transform.position;
        Assert.True(enemy.isFrozen);
        Assert.Equal(0f, enemy.GetComponent<Animator>().speed);
        Assert.True(enemy.GetComponent<EnemyHealth>().superarmor);

        Host.Run(1.9f);
        Assert.Equal(held, enemy.transform.position);
        Host.Run(0.5f);
        Assert.False(enemy.isFrozen);
        Assert.True(ice == null);
        Assert.True(enemy.transform.position.z < held.z);

        ice = Ice(enemy, 10);
        Hit(enemy, 5000);
        Assert.False(enemy.isFrozen);
        Host.Frame();
        Assert.True(ice == null);
        Assert.Equal("Dead", enemy.tag);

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

        enemy.Pull(vortex, 1, 30);
        Host.Run(0.25f);
        Assert.InRange(Vector3.Distance(enemy.transform.position, vortex.position), 4.5f, 5.5f);
        Host.Run(0.5f);
        Assert.InRange(Vector3.Distance(enemy.transform.position, vortex.position), 0.6f, 1f);

        EnemyStatus status = enemy.GetComponent<EnemyStatus>();
        status.Ensnare(1);
        Assert.Equal(0f, status.moveSpeed);
        enemy.Pull(null, 0, 0);
        Vector3 held = enemy.transform.position;
        Host.Run(0.9f);
        Assert.Equal(held, enemy.transform.position);
        Host.Run(0.5f);
        Assert.False(status.snared);
        Assert.True(status.moveSpeed > 0);
        Assert.NotEqual(held, enemy.transform.position);

        status.QuickAntiPull();
        enemy.Pull(vortex, 1, 30);
        held = enemy.transform.position;
        Host.Run(0.5f);
        Assert.True(Vector3.Distance(enemy.transform.position, vortex.position) > Vector3.Distance(held, vortex.position));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HunterShotsFlyIntoTheHeroAndBurnHim()
    {
        Stage();
        GameObject burn = Host.MakePrefab("burn");
        burn.AddComponent<PlayerDebuff>().type = DebuffType.burn;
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
            ai.projectile = shot;
            ai.caster = Child(p, "caster").transform;
            ai.caster.localPosition = new Vector3(0, 0, 1.5f);
        });

        Host.Run(2.5f);
        Assert.True(hunter.GetComponent<Animator>().GetBool("attack"));
        hunter.gameObject.SendMessage("Attack");
        EnemyProjectile arrow = UnityEngine.Object.FindObjectOfType<EnemyProjectile>();
        Host.Run(0.5f);
        Assert.InRange(HeroHp(), 895, 905);
        Assert.False(arrow.gameObject.activeSelf);
        Host.Run(1f);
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
        Assert.Equal(new Vector3(0, 0.01f, 0), UnityEngine.Object.FindObjectOfType<MageSpell>().transform.position);
        Assert.NotNull(GameObject.Find("warning(Clone)"));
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
        Assert.True(thrown.core.transform.localPosition.y > 3);
        Host.Run(0.6f);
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
        Assert.NotEqual(new Vector3(0, 0, 10), boomer.transform.position);
        Assert.True(boomer.GetComponent<Animator>().GetBool("attack"));
        boomer.gameObject.SendMessage("Attack");
        Assert.False(boomer.weapon.activeSelf);
        Host.Run(1.2f);
        Assert.True(HeroHp() < 800);
        Assert.False(boomer.weapon.activeSelf);
        Host.Run(1.5f);
        Assert.True(boomer.weapon.activeSelf);
        Assert.Null(UnityEngine.Object.FindObjectOfType<EnemyBoomerang>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HealerMendsTheOthersOnItsTimer()
    {
        Stage();
        EnemyAI_Healer healer = Spawn<EnemyAI_Healer>(new Vector3(0, 0, 3), p =>
        {
            p.GetComponent<EnemyAI_Healer>().radius = 5;
            p.GetComponent<EnemyStatus>().attackDelay = 3;
            p.GetComponent<EnemyHealth>().isAHealer = true;
        });
        EnemyAI_Basic ally = Spawn<EnemyAI_Basic>(new Vector3(2, 0, 3));
        Host.Frame();
        Hit(ally, 500);
        Hit(healer, 500);
        float allyHp = ally.GetComponent<EnemyHealth>().hpPercent();
        float healerHp = healer.GetComponent<EnemyHealth>().hpPercent();

        Host.Run(3.7f);
        Assert.Equal(allyHp + 0.05f, ally.GetComponent<EnemyHealth>().hpPercent(), 3);
        Assert.Equal(healerHp, healer.GetComponent<EnemyHealth>().hpPercent());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BiterLungesLatchesOnForThreeBitesAndLetsGo()
    {
        Stage();
        EnemyAI_Biter biter = Spawn<EnemyAI_Biter>(new Vector3(0, 0, 6));
        Host.Run(2f);
        Assert.True(biter.GetComponent<Animator>().GetBool("attack"));

        biter.gameObject.SendMessage("Attack");
        Host.Run(0.3f);
        Assert.Same(ActivePlayer.instance.transform, biter.transform.parent);
        Assert.False(biter.GetComponent<Collider>().enabled);
        Host.Run(7.5f);
        Assert.InRange(HeroHp(), 1000 - 3 * 100, 1000 - 3 * 100);
        Assert.Null(biter.transform.parent);
        Assert.True(biter.GetComponent<Collider>().enabled);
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
        ActivePlayer.instance.GetComponent<PlayerStatus>().EF_burn_amplify = 50;
        Host.Frame();
        EnemyHealth health = enemy.GetComponent<EnemyHealth>();

        DebuffManager.instance.InflictDebuff(enemy.transform, Debuff.burn, 3, 20);
        Host.Run(2.6f);
        Assert.Equal(0.94f, health.hpPercent(), 3);
        Assert.Equal(Color.red, enemy.transform.Find("body").GetComponent<Renderer>().material.color);
        Hit(enemy, 100);
        Assert.Equal(0.76f, health.hpPercent(), 3);
        Host.Run(1f);
        Assert.Null(health.debuff);
        Assert.Equal(Color.white, enemy.transform.Find("body").GetComponent<Renderer>().material.color);
        Assert.Empty(Host.Errors);
    }
}
