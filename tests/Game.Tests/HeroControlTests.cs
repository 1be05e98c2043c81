/*
 * Drives each hero's combat controls through scripted fights and checks the results on the enemy's
 * HP, the MP label, the skill buttons, the HUD singletons and the hero's transform. Stage builds
 * one scene per test: the data singletons, a GameManager wired by hand while inactive, one control
 * GUI per character, the HUD singletons, a hero prefab that the test's callback edits before it is
 * cloned, and one enemy on layer 10 two units ahead. Tests reach the controls through Button,
 * which picks the GUI matching the hero's character. They then press buttons, broadcast animation
 * events or advance time through Host. Every test begins with Host.Reset before it builds its
 * stage.
 */
using System;
using UnityEngine;
using Xunit;

public class HeroControlTests
{
    /// <summary>
    /// Bit 10 of a layer mask, matching the enemy that Stage puts on layer 10, so skill prefabs
    /// given this mask can find that enemy.
    /// </summary>
    internal const int EnemyMask = 1 << 10;

    // A scene object whose component wakes only once set has given it its saved values.
    internal static T Make<T>(string name, Action<T> set = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        // On an inactive object AddComponent holds back Awake and OnEnable until SetActive(true),
        // which is what lets set run first.
        go.SetActive(false);
        // Parented with worldPositionStays false, so the new object keeps a zero local position
        // under the parent; Unity's bool test on the parent also treats a destroyed parent as
        // absent.
        if (parent) go.transform.SetParent(parent, false);
        T c = go.AddComponent<T>();
        set?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    static Transform Bar(string name)
    {
        // A slider with a 'value' label child, which Mp reads back; Stage uses this for both the
        // HP and the MP bar.
        UISlider bar = Make<UISlider>(name);
        Make<UILabel>("value", null, bar.transform);
        // The status bar component is added after its label child exists, because this object is
        // already active and the component wakes as soon as it is added.
        bar.gameObject.AddComponent<PlayerCombatStatusBar>();
        return bar.transform;
    }

    // The hero's control GUI: attack and skill buttons, each skill button with its cooldown parts.
    static GameObject ControlUI(bool edna)
    {
        var ui = new GameObject("Control GUI");
        Make<VCButtonBase>("BtnAttack", null, ui.transform);
        // One skill button per letter, BtnSkillA to BtnSkillD, the names Button looks up with
        // Transform.Find; BtnAttack sits beside them.
        foreach (char s in "ABCD")
        {
            VCButtonBase b = Make<VCButtonBase>("BtnSkill" + s, null, ui.transform);
            b.gameObject.AddComponent<BoxCollider>();
            Make<UISprite>("cooldown", null, b.transform);
            // The skill button component is added last, after its collider and child sprites,
            // since the active button object wakes the component the moment it is added.
            if (edna)
            {
                // Edna's buttons also get a 'charge' sprite holding a 'level' label, and the
                // SkillButtonEdna component instead of SkillButton.
                Make<UILabel>("level", null, Make<UISprite>("charge", null, b.transform).transform);
                b.gameObject.AddComponent<SkillButtonEdna>();
            }
            else
            {
                b.gameObject.AddComponent<SkillButton>();
            }
        }
        return ui;
    }

    static Transform Popup()
    {
        // One popup prefab carrying a damage HUD with seven digit sprites, all on the same object,
        // and ten number sprite slots left null.
        GameObject p = Host.MakePrefab("popup");
        DamageHUD hud = p.AddComponent<DamageHUD>();
        // ConvertAll over a fresh int array only serves to make one new component per element; the
        // ints themselves are ignored.
        hud.digit = Array.ConvertAll(new int[7], i => p.AddComponent<UI2DSprite>());
        hud.number = new Sprite[10];
        return p.transform;
    }

    /// <summary>
    /// A stage as GameManager holds it for a fight: the data singletons with the hero's saved
    /// record, the combat GUI and HUD, the hero spawned from its prefab, and an enemy 2 units
    /// ahead of the hero.
    /// </summary>
    internal static HeroControl Stage(Character c, Action<PlayerStatus, GameObject> hero, out EnemyHealth enemy)
    {
        // The data components are assigned inside set, before the data manager wakes; the
        // experience table gets 20 levels, each needing 100 to advance.
        Make<GameDataManager>("data", d =>
        {
            d.mainData = d.gameObject.AddComponent<PlayerAttributes>();
            d.consume = d.gameObject.AddComponent<PlayerConsumable>();
            d.expTable = d.gameObject.AddComponent<EXPDataTable>();
            d.expTable.table = Array.ConvertAll(new int[20], i => new EXPDataTable.LevelUp { nextLevelExp = 100 });
            d.gameObject.AddComponent<AttributeModifiers>();
        });
        // The manager's own Awake and Start play the stage's opening, which these tests skip.
        var gmGo = new GameObject("GameManager");
        gmGo.SetActive(false);
        // Awake never runs on this inactive object, so the singleton is assigned by hand; Button,
        // Mp and the tests all reach the manager through GameManager.instance.
        GameManager gm = GameManager.instance = gmGo.AddComponent<GameManager>();
        gm.state = GAME_STATE.PLAYING;
        gm.averageLevel = 1;
        gm.averageHp = 100000;
        gm.playerHpBar = Bar("hp");
        gm.playerMpBar = Bar("mp");
        gm.playerExpBar = Make<UISlider>("exp").transform;
        gm.furyBar = Make<UISlider>("fury").transform;
        gm.playerLevel = Make<UILabel>("level");
        gm.furyReady = new GameObject("furyReady");
        gm.furyGlow = new GameObject("furyGlow");
        gm.furyTweenColor = Make<TweenColor>("furyTween", t => t.enabled = false);
        gm.furyTweenColor.gameObject.AddComponent<UISprite>();
        // The hit and ready materials are one shared instance built with a null shader.
        gm.hitMat = gm.readyMat = new Material((Shader)null);
        // One GUI per character, assigned in the order Button indexes them; only Edna's gets the
        // charge parts.
        gm.alasterControlUI = ControlUI(false);
        gm.ednaControlUI = ControlUI(true);
        gm.louisaControlUI = ControlUI(false);
        gm.soulControlUI = ControlUI(false);
        gm.fixedDpad = Make<VCAnalogJoystickBase>("fixed pad").gameObject;
        gm.dynamicDpad = Make<VCAnalogJoystickBase>("free pad").gameObject;
        // One socket more than the ten souls a hero can hold, as SoulBeads allows.
        GameObject[] sockets = Array.ConvertAll(new int[11], i => new GameObject("socket"));
        foreach (GameObject socket in sockets)
        {
            // Each socket gets a 'bead' child, the object whose activeSelf the soul test checks.
            new GameObject("bead").transform.SetParent(socket.transform, false);
        }
        gm.soulBeads = Make<SoulBeads>("beads", b => b.beads = sockets).gameObject;

        Make<HudManager>("hud", h =>
        {
            // The same popup prefab is assigned to all four HUD popup fields.
            h.damageEnemy = h.cooldown = h.lowMp = h.healMp = Popup();
            h.resist = Host.MakePrefab("resist").transform;
        });
        // Screen effects are off here; the burning field test turns them back on for its crit.
        Make<CriticalFX>("crit", f => f.disableFx = true);
        Make<CamShaker>("cam");
        Make<BattleLog>("log", b => b.logs = new TweenAlpha[0]);
        Make<DebuffManager>("debuffs", d => d.debuf = Host.MakePrefab("burn").AddComponent<DebuffScript>().gameObject);
        Make<RadarSystem>("radar", r => r.enemy = Host.MakePrefab("icon").AddComponent<RadarIcon>().gameObject);

        // The prefab is named after the character, e.g. Character.Edna gives a prefab named
        // 'Edna'.
        GameObject prefab = Host.MakePrefab(c.ToString());
        prefab.AddComponent<Animator>();
        prefab.AddComponent<AudioSource>();
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<ActivePlayer>();
        prefab.AddComponent<PlayerHealth>();
        PlayerStatus ps = prefab.AddComponent<PlayerStatus>();
        ps.character = c;
        ps.hp = 1000;
        ps.mp = 100;
        ps.damage = 100;
        ps.moveSpeed = 6;
        ps.skill = prefab.AddComponent<SkillDatabase>();
        // All four tiers get the same values: damage modifier 2, cooldown 10, MP cost 40; with mp
        // 100 one cast leaves the 60/100 the tests expect.
        ps.skill.tier1 = ps.skill.tier2 = ps.skill.tier3 = ps.skill.tier4 = new SkillDatabase.Skill { name = "Skill", baseDamageModifier = 2, baseCooldown = 10, mpUsage = 40 };
        ps.skill.nextExp = new[] { 2, 2, 2, 2, 2, 2 };
        var weapon = new GameObject("weapon");
        weapon.transform.SetParent(prefab.transform, false);
        // The sword sits 1.5 units ahead of the hero; the enemy's radius 1 sphere is centred 2
        // units ahead, so its near surface is at 1, inside the sword's reach.
        weapon.transform.localPosition = new Vector3(0, 0, 1.5f);
        weapon.AddComponent<PlayerSword>();
        // Picks the control type by character; Soul, and any other value, falls through to
        // SoulControl.
        HeroControl control = c == Character.Alaster ? prefab.AddComponent<AlasterControl>() : c == Character.Edna ? prefab.AddComponent<EdnaControl>()
            : c == Character.Louisa ? prefab.AddComponent<LouisaControl>() : (HeroControl)prefab.AddComponent<SoulControl>();
        control.weapon = weapon.AddComponent<SphereCollider>();
        control.weapon.isTrigger = true;
        // The sword trigger stays disabled until a swing; the attack test checks it is off again
        // afterwards.
        control.weapon.enabled = false;
        // The callback edits the prefab before it is cloned, so its settings are carried into the
        // spawned hero.
        hero?.Invoke(ps, prefab);
        // Instantiating the component clones its whole prefab object at the origin and returns the
        // clone's HeroControl.
        control = UnityEngine.Object.Instantiate(control, Vector3.zero, Quaternion.identity);

        GameObject e = Host.MakePrefab("enemy");
        e.tag = "Enemy";
        // Layer 10 is the bit set in EnemyMask, and the tag marks the object as an enemy.
        e.layer = 10;
        e.AddComponent<SphereCollider>().radius = 1;
        e.AddComponent<Animator>();
        e.AddComponent<Rigidbody>();
        e.AddComponent<EnemyAI>();
        e.AddComponent<EnemyStatus>();
        enemy = e.AddComponent<EnemyHealth>();
        var body = new GameObject("body");
        body.transform.SetParent(e.transform, false);
        body.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        // The enemy clone stands at z = 2, straight ahead of the hero at the origin.
        enemy = UnityEngine.Object.Instantiate(enemy, new Vector3(0, 0, 2), Quaternion.identity);
        // The enemy's bar, kept in place as a boss's is.
        HpBarFollow bar = Make<HpBarFollow>("enemy hp", b => b.boss = true);
        bar.hpBar = bar.gameObject.AddComponent<UISlider>();
        // The bar follows the spawned clone, not the prefab, so it tracks the enemy in the scene.
        bar.SetTarget(enemy.transform);
        Host.Run(0.05f);
        return control;
    }

    internal static VCButtonBase Button(HeroControl c, string name)
    {
        GameManager gm = GameManager.instance;
        GameObject[] uis = { gm.alasterControlUI, gm.ednaControlUI, gm.louisaControlUI, gm.soulControlUI };
        // The cast requires Character's values to run 0 to 3 in the array's order: Alaster, Edna,
        // Louisa, Soul.
        return uis[(int)c.status.character].transform.Find(name).GetComponent<VCButtonBase>();
    }

    /// <summary>
    /// Text of the MP bar's 'value' label made by Bar, read as current/max, e.g. '60/100'.
    /// </summary>
    static string Mp() => GameManager.instance.playerMpBar.Find("value").GetComponent<UILabel>().text;

    static T SkillPrefab<T>(float radius = 0) where T : Component
    {
        GameObject p = Host.MakePrefab(typeof(T).Name);
        // Radius 0 leaves the skill prefab with no collider; any positive radius adds a trigger
        // sphere of that size.
        if (radius > 0)
        {
            SphereCollider c = p.AddComponent<SphereCollider>();
            c.radius = radius;
            c.isTrigger = true;
        }
        return p.AddComponent<T>();
    }

    internal static HeroControl Alaster(float mp, out EnemyHealth enemy)
    {
        // Sets the MP the stage starts with and gives both of Alaster's skill prefabs EnemyMask so
        // their hits can find the enemy layer.
        return Stage(Character.Alaster, (ps, p) =>
        {
            ps.mp = mp;
            AlasterControl c = p.GetComponent<AlasterControl>();
            c.shieldBlow = SkillPrefab<AlasterShieldBlow>();
            c.shieldBlow.layerMask = EnemyMask;
            c.powerStomp = SkillPrefab<AlasterPowerStomp>();
            c.powerStomp.layerMask = EnemyMask;
        }, out enemy);
    }

    [Fact]
    public void AlasterShieldBlowHurtsTheEnemyInReachSpendsMpAndStartsTheCooldown()
    {
        Host.Reset();
        HeroControl alaster = Alaster(100, out EnemyHealth enemy);

        // With 100 MP and the skill's cost of 40, one cast should leave the label at 60/100 and
        // put the button into cooldown.
        Button(alaster, "BtnSkillA").Press();
        Host.Run(0.2f);
        float hp = enemy.hpPercent();
        Assert.True(hp < 1f);
        Assert.Equal("60/100", Mp());
        Assert.False(Button(alaster, "BtnSkillA").GetComponent<SkillButton>().IsReady());

        // The skill's animation ends; the button still cools down, so a second press does nothing.
        Host.Broadcast("EnableMove");
        Button(alaster, "BtnSkillA").Press();
        Host.Run(0.2f);
        // The cooldown of 10 is far longer than the 0.4 run so far, so neither HP nor MP may
        // change on this second press.
        Assert.Equal(hp, enemy.hpPercent());
        Assert.Equal("60/100", Mp());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WithTooLittleMpTheSkillDoesNotStart()
    {
        Host.Reset();
        // 30 MP is below the 40 the skill costs.
        HeroControl alaster = Alaster(30, out EnemyHealth enemy);

        Button(alaster, "BtnSkillA").Press();
        Host.Run(0.2f);

        Assert.Equal(1f, enemy.hpPercent());
        // The 30 set on the status is also the bar's maximum here, so with nothing spent the label
        // reads 30/30.
        Assert.Equal("30/30", Mp());
        Assert.True(Button(alaster, "BtnSkillA").GetComponent<SkillButton>().IsReady());
    }

    [Fact]
    public void EdnaBurningFieldHurtsAndItsBurnKeepsBurningAfterTheField()
    {
        Host.Reset();
        HeroControl edna = Stage(Character.Edna, (ps, p) =>
        {
            EdnaBurningField field = p.GetComponent<EdnaControl>().burningField = SkillPrefab<EdnaBurningField>();
            field.radius = 4;
            field.delayTime = 0.5f;
            field.maxHit = 3;
            field.burnDamage = 0.2f;
            field.layermask = EnemyMask;
            // Critical 100 is set so the cast brings the crit that the CriticalFX settings below
            // react to.
            ps.critical = 100;
        }, out EnemyHealth enemy);
        // A skill's crit slows time once and turns the time break off; the slow motion still ends.
        CriticalFX.instance.disableFx = false;
        CriticalFX.instance.timeBreak = true;
        CriticalFX.instance.duration = 0.01f;

        Button(edna, "BtnSkillA").Press();
        // afterField is sampled at 1.2; the further 1.5 run must lower HP again, showing the burn
        // outlasts the field.
        Host.Run(1.2f);
        float afterField = enemy.hpPercent();
        Host.Run(1.5f);

        // Time scale must be back at the manager's base value once the slow motion has run its
        // 0.01 duration.
        Assert.Equal(GameManager.instance.baseTimeScale, Time.timeScale);
        Assert.True(afterField < 1f);
        Assert.True(enemy.hpPercent() < afterField);
        Assert.Equal("60/100", Mp());
        Assert.False(Button(edna, "BtnSkillA").GetComponent<SkillButtonEdna>().IsReady());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EdnaPyroWaveSetsWhatItHoldsBurningOnItsBurnEvent()
    {
        Host.Reset();
        // Saved before Stage builds the data singletons, so the record is there when they are
        // created.
        PlayerPrefs.SetString("edna_attributes", "{\"level\":5,\"skillA_lv\":1,\"skillB_lv\":1}");
        HeroControl edna = Stage(Character.Edna, (ps, p) =>
        {
            EdnaControl c = p.GetComponent<EdnaControl>();
            c.burnChance = 100;
            // The wave prefab has AlasterHurricane at its root, an animation listener, and a child
            // radius 3 trigger sphere carrying EdnaPyroWave.
            c.pyroWave = SkillPrefab<AlasterHurricane>();
            c.pyroWave.gameObject.AddComponent<AnimationEventListener>();
            GameObject wave = new GameObject("collider");
            wave.transform.SetParent(c.pyroWave.transform, false);
            wave.AddComponent<SphereCollider>().radius = 3;
            wave.GetComponent<SphereCollider>().isTrigger = true;
            wave.AddComponent<EdnaPyroWave>();
        }, out EnemyHealth enemy);

        Button(edna, "BtnSkillB").Press();
        Host.Run(0.2f);
        // Nothing is hurt until the listener receives the Burn event.
        Assert.Equal(1f, enemy.hpPercent());
        UnityEngine.Object.FindObjectOfType<AnimationEventListener>().SendMessage("Burn");
        Host.Run(1.5f);

        Assert.True(enemy.hpPercent() < 1f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LouisaStrikeHurtsWhatItTouches()
    {
        Host.Reset();
        // The first strike prefab gets a radius 3 trigger, wide enough to reach the enemy 2 units
        // away.
        HeroControl louisa = Stage(Character.Louisa, (ps, p) => p.GetComponent<LouisaControl>().strikes[0] = SkillPrefab<LouisaAssassinate>(3), out EnemyHealth enemy);

        Button(louisa, "BtnSkillA").Press();
        Host.Run(0.2f);

        Assert.True(enemy.hpPercent() < 1f);
        Assert.Equal("60/100", Mp());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AHeroWhoseGuardianDebuffLimitIsZeroIsStillParalyzed()
    {
        Host.Reset();
        HeroControl louisa = Stage(Character.Louisa, (ps, p) =>
        {
            // A limit of zero must not spare the hero from the paralysis applied below.
            ps.guardian_debuffLimit = 0;
            p.GetComponent<LouisaControl>().strikes[0] = SkillPrefab<LouisaAssassinate>(3);
        }, out EnemyHealth enemy);
        PlayerDebuff paralyze = Host.MakePrefab("paralyze").AddComponent<PlayerDebuff>();
        paralyze.type = DebuffType.paralyze;
        UnityEngine.Object.Instantiate(paralyze).InflictDebuff(louisa.transform, 0, 2);

        Button(louisa, "BtnSkillA").Press();
        Host.Run(0.2f);

        // Full enemy HP shows the paralysed hero could not cast the strike.
        Assert.Equal(1f, enemy.hpPercent());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ZeravSoulSnatchHurtsAndGathersASoulShownAsABead()
    {
        Host.Reset();
        HeroControl soul = Stage(Character.Soul, (ps, p) =>
        {
            SoulSoulSnatch snatch = p.GetComponent<SoulControl>().soulSnatch = SkillPrefab<SoulSoulSnatch>(3);
            snatch.finalHit = true;
            snatch.soulHitFx = Host.MakePrefab("soul fx");
        }, out EnemyHealth enemy);

        Button(soul, "BtnSkillA").Press();
        Host.Run(0.2f);

        Assert.True(enemy.hpPercent() < 1f);
        // One snatch adds exactly one soul, which lights bead 0 and leaves bead 1 dark.
        Assert.Equal(1, ((SoulControl)soul).soulAmount);
        GameObject[] beads = GameManager.instance.soulBeads.GetComponent<SoulBeads>().beads;
        Assert.True(beads[0].transform.Find("bead").gameObject.activeSelf);
        Assert.False(beads[1].transform.Find("bead").gameObject.activeSelf);
        // Drawing the beads let the hit go on to its effect.
        Assert.NotNull(GameObject.Find("soul fx(Clone)"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheAttackButtonSwingsTheSwordWhichHurtsAndFillsTheRageGauge()
    {
        Host.Reset();
        HeroControl alaster = Alaster(100, out EnemyHealth enemy);

        Button(alaster, "BtnAttack").Press();
        Host.Run(1f);

        Assert.True(enemy.hpPercent() < 1f);
        // A hit that lands must also raise the fury bar above zero.
        Assert.True(GameManager.instance.furyBar.GetComponent<UISlider>().value > 0f);
        Assert.False(alaster.weapon.enabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheHeroMovesWithTheChosenPadButNotWhileASkillHoldsIt()
    {
        Host.Reset();
        // 0 chooses the free pad, which is the one pushed below.
        PlayerPrefs.SetInt("fixedpad", 0);
        HeroControl alaster = Alaster(100, out EnemyHealth enemy);
        GameManager.instance.dynamicDpad.GetComponent<VCAnalogJoystickBase>().AxisX = 1;

        // Axis 1 at moveSpeed 6 allows up to 3 units in 0.5, and the check asks for more than 2.
        Host.Run(0.5f);
        float x = alaster.transform.position.x;
        Assert.True(x > 2f);

        Button(alaster, "BtnSkillA").Press();
        Host.Run(0.5f);
        Assert.Equal(x, alaster.transform.position.x);
        // Auto-target turned the hero to the enemy behind him.
        Assert.True(alaster.transform.forward.x < 0);

        // Ending the skill with EnableMove lets the pad move the hero again.
        Host.Broadcast("EnableMove");
        Host.Run(0.5f);
        Assert.True(alaster.transform.position.x > x);

        PlayerHealth health = alaster.GetComponent<PlayerHealth>();
        health.stun = new GameObject("stun");
        // After Stun(1), half a second of running must leave the position where it was.
        health.Stun(1);
        x = alaster.transform.position.x;
        Host.Run(0.5f);
        Assert.Equal(x, alaster.transform.position.x);
    }

    [Fact]
    public void ZeravAwakensOnAFullGaugeWithHisWingsShownUntilRageEnds()
    {
        Host.Reset();
        var wings = new GameObject("wings");
        HeroControl soul = Stage(Character.Soul, (ps, p) => p.GetComponent<SoulControl>().wings = wings, out EnemyHealth enemy);
        GameManager gm = GameManager.instance;
        gm.furyAuraSoul = Host.MakePrefab("aura").AddComponent<FollowObject>().gameObject;
        // Hidden first, so seeing it active later can only come from the awakening.
        wings.SetActive(false);

        // The awaken button's call does nothing until the gauge is full.
        gm.TriggerActivation();
        Assert.False(soul.status.furyActivated);
        // MaxFury fills the gauge, after which the same call awakens him.
        gm.MaxFury();
        gm.TriggerActivation();
        Assert.True(soul.status.furyActivated);
        Assert.True(wings.activeSelf);

        // 21 seconds is how long the test waits for the rage to run out and the wings to hide.
        Host.Run(21f);
        Assert.False(soul.status.furyActivated);
        Assert.False(wings.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FifteenSkillsInTheFlameWyvernCostumeSummonTheWyvern()
    {
        Host.Reset();
        PlayerPrefs.SetInt("costume_alaster", 6);
        Player_WyvernLord wyvern = Host.MakePrefab("wyvern").AddComponent<Player_WyvernLord>();
        wyvern.layerMask = EnemyMask;
        WyvernStack stack = Host.MakePrefab("stack").AddComponent<WyvernStack>();
        stack.number = stack.gameObject.AddComponent<UILabel>();
        HeroControl alaster = Stage(Character.Alaster, (ps, p) =>
        {
            // No cooldown and no MP cost on the first skill, so fifteen presses in a row can all
            // cast.
            ps.skill.tier1.baseCooldown = ps.skill.tier1.mpUsage = 0;
            ps.flameWyvern = wyvern.gameObject;
            ps.counter_flame = stack.gameObject;
            ps.max_flame = Host.MakePrefab("max");
            p.GetComponent<AlasterControl>().shieldBlow = SkillPrefab<AlasterShieldBlow>();
        }, out EnemyHealth enemy);
        Make<HpBarManager>("bars");

        // Before each press no wyvern exists; after the fifteenth exactly one must.
        for (int i = 1; i <= 15; i++)
        {
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Player_WyvernLord>());
            Button(alaster, "BtnSkillA").Press();
            Host.Run(0.1f);
            // Each cast is closed with the EnableMove broadcast before the next press.
            Host.Broadcast("EnableMove");
        }
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Player_WyvernLord>());
        // The wyvern has not hit at the moment it appears; after another second the enemy must
        // have lost HP.
        Assert.Equal(1f, enemy.hpPercent());
        Host.Run(1f);
        Assert.True(enemy.hpPercent() < 1f);
        Assert.Empty(Host.Errors);
    }
}
