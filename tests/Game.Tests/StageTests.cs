/*
 * Builds a whole stage scene by hand from bare GameObjects and components, then plays it on the
 * host's simulated clock and checks waves, portals, results, drops, damage and saved data. Build
 * is the shared entry point: it loads the scene and stands up an inactive data object with
 * managers and databases. It then adds the cameras, HUD, rooms and waves, spawner, drop manager, a
 * GameManager whose children carry the UI paths it looks up, and last the conversation listener.
 * Static helpers make named child paths and prefabs for popups, drops, the hero, enemies and the
 * dialogue UI. Each test calls Host.Reset before Build, then drives time with Host.Run and
 * Host.Frame and taps buttons through UICamera.
 */
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

public class StageTests
{
    /// <summary>
    /// Filled by Build and read by the test that called it. Every test builds afresh after
    /// Host.Reset.
    /// </summary>
    GameManager gm;
    GameDataManager gdm;
    GameObject portal;

    /// <summary>
    /// Walks a slash-separated path under parent, reusing a direct child of each name found by
    /// Transform.Find and creating any missing one, and returns the last object. A second call with
    /// the same path returns the same object, which is how "panel/line" lands under the panel made
    /// earlier. With a null parent the first part becomes a new root object.
    /// </summary>
    static GameObject Go(Transform parent, string path)
    {
        foreach (string part in path.Split('/'))
        {
            // A null or destroyed parent counts as false, so every remaining part is created
            // fresh.
            Transform t = parent ? parent.Find(part) : null;
            if (!t)
            {
                t = new GameObject(part).transform;
                t.parent = parent;
            }
            parent = t;
        }
        return parent.gameObject;
    }

    /// <summary>
    /// Adds a new component at the path. If the object already exists it gains another component,
    /// not a replacement.
    /// </summary>
    static T Add<T>(Transform parent, string path) where T : Component
    {
        return Go(parent, path).AddComponent<T>();
    }

    static Material Mat()
    {
        // Each call gives a separate material on a null shader. The debuff test reads and tints a
        // renderer's color through it.
        return new Material((Shader)null);
    }

    static Item NewItem(string id)
    {
        Item item = ScriptableObject.CreateInstance<Item>();
        // Id and display name are the same string. A stack of 999 leaves room for the inventory
        // counts the tests add.
        item.id = item.m_name = id;
        item.stack = 999;
        return item;
    }

    static Transform Popup()
    {
        // One popup prefab with five digit sprites, ten empty number sprites, an icon and a label.
        // Build reuses this single transform for all nine HUD popup kinds.
        GameObject p = Host.MakePrefab("popup");
        DamageHUD d = p.AddComponent<DamageHUD>();
        d.digit = new UI2DSprite[5];
        for (int i = 0; i < 5; i++) d.digit[i] = Add<UI2DSprite>(p.transform, "d" + i);
        d.number = new Sprite[10];
        Add<UISprite>(p.transform, "icon");
        Add<UILabel>(p.transform, "label");
        return p.transform;
    }

    static Transform Drop(DropItemType type)
    {
        // A drop prefab with a rigidbody and sphere collider, filed as a material. The boss test
        // re-files one copy as equipment.
        GameObject d = Host.MakePrefab("drop");
        d.AddComponent<Rigidbody>();
        d.AddComponent<SphereCollider>();
        DropItem item = d.AddComponent<DropItem>();
        item.type = type;
        item.category = ItemCategory.material;
        return d.transform;
    }

    static GameObject Hero()
    {
        // The Alaster prefab the GameManager is given: tag Hero on layer 8, four skinned parts,
        // 1000 hp, no block and move speed 6. The one-second invulnerability is why the defence
        // test's second immediate hit changes nothing.
        GameObject h = Host.MakePrefab("alaster");
        h.tag = "Hero";
        h.layer = 8;
        for (int i = 0; i < 4; i++) Add<SkinnedMeshRenderer>(h.transform, "part" + i).sharedMaterial = Mat();
        h.AddComponent<Animator>();
        h.AddComponent<AudioSource>();
        h.AddComponent<Rigidbody>();
        h.AddComponent<CapsuleCollider>();
        PlayerHealth health = h.AddComponent<PlayerHealth>();
        health.invulnerableTime = 1;
        health.hitclip = new[] { new AudioClip() };
        health.stun = Host.MakePrefab("stunFx");
        PlayerStatus s = h.AddComponent<PlayerStatus>();
        s.character = Character.Alaster;
        s.hp = 1000;
        s.block = 0;
        s.moveSpeed = 6;
        s.skill = h.AddComponent<SkillDatabase>();
        h.AddComponent<ActivePlayer>();
        // The weapon collider is a child of the hero, assigned to the control script.
        h.AddComponent<AlasterControl>().weapon = Add<BoxCollider>(h.transform, "weapon");
        return h;
    }

    internal static GameObject Enemy<T>(string name) where T : EnemyAI
    {
        // Visible to the rest of the test assembly. The Enemy tag is what Enemies() searches for,
        // and layer 10 keeps enemies apart from the hero's layer 8.
        GameObject e = Host.MakePrefab(name);
        e.tag = "Enemy";
        e.layer = 10;
        Add<MeshRenderer>(e.transform, "body").sharedMaterial = Mat();
        e.AddComponent<Animator>();
        e.AddComponent<AudioSource>();
        e.AddComponent<Rigidbody>();
        e.AddComponent<CapsuleCollider>();
        e.AddComponent<EnemyStatus>();
        e.AddComponent<EnemyHealth>();
        e.AddComponent<T>();
        return e;
    }

    static GameObject DialogueUi()
    {
        // Child paths mirror the ECDialogueUI fields. The skip button's click calls Skip on the UI
        // through an NGUI EventDelegate, which the talk test taps.
        GameObject p = Host.MakePrefab("dialogue");
        Transform t = p.transform;
        p.AddComponent<AudioSource>();
        ECDialogueUI ui = p.AddComponent<ECDialogueUI>();
        ui.dialoguePanel = Add<UIPanel>(t, "panel").gameObject;
        ui.dialoguePanel.AddComponent<TweenAlpha>();
        ui.line = Add<UILabel>(t, "panel/line");
        ui.line.gameObject.AddComponent<TypewriterEffect>();
        ui.nameLbl = Add<UILabel>(t, "panel/name");
        ui.endLineNotifier = Go(t, "panel/end");
        ui.portrait = Add<UITexture>(t, "panel/portrait");
        ui.skipBtn = Add<UIButton>(t, "panel/skip").gameObject;
        ui.skipBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(ui, "Skip"));
        ui.skipAll = Add<UILabel>(t, "panel/skipAll");
        // The response object holds Yes and No children, each with a label.
        ui.response = Go(t, "response");
        Add<UILabel>(t, "response/Yes/label");
        Add<UILabel>(t, "response/No/label");
        ui.blocker = Add<UISprite>(t, "blocker").gameObject;
        return p;
    }

    // A stage scene "1-0-5" (stage 1, progress 1): rooms[r][w] enemies in wave w of room r, the
    // opening talk if talk, the hero (Alaster) with the pet if pet is set.
    internal void Build(int[][] rooms, bool talk = false, string pet = "")
    {
        // Loading the scene first gives everything below a fresh scene named 1-0-5. The hero and
        // pet choice go into PlayerPrefs, and an empty pet string means no pet.
        Host.LoadScene("1-0-5");
        PlayerPrefs.SetString("selected", "alaster");
        PlayerPrefs.SetString("selectedPet", pet);

        GameObject data = new GameObject("data");
        // Unity defers Awake and OnEnable on an inactive object. Keeping data off until
        // SetActive(true) below means its components start only after every reference is assigned.
        data.SetActive(false);
        gdm = data.AddComponent<GameDataManager>();
        gdm.mainData = data.AddComponent<PlayerAttributes>();
        gdm.expTable = data.AddComponent<EXPDataTable>();
        gdm.expTable.table = new EXPDataTable.LevelUp[20];
        // Level L needs 100·L exp, as the exp tests expect: 100 to leave level 1, 600 to leave
        // level 6 and 700 to leave level 7.
        for (int i = 0; i < 20; i++) gdm.expTable.table[i].nextLevelExp = 100 * (i + 1);
        gdm.consume = data.AddComponent<PlayerConsumable>();
        gdm.conversation = data.AddComponent<ECConversationManager>();
        gdm.dialogueUI = DialogueUi();
        data.AddComponent<AttributeModifiers>().Hp = 10;
        InventoryManager im = data.AddComponent<InventoryManager>();
        im.materialDatabase = data.AddComponent<ItemDatabase>();
        // These three materials are what the drop tests look for by id. The boss test copies this
        // list into a larger database.
        im.materialDatabase.database = new List<Item> { NewItem("ironbar"), NewItem("cloth"), NewItem("voids") };
        im.consumeDatabase = data.AddComponent<ItemDatabase>();
        im.consumeDatabase.database = new List<Item> { NewItem("medred") };
        data.AddComponent<DifficultyManager>();
        data.AddComponent<TimedBuff>();
        data.AddComponent<AdManager>();
        data.AddComponent<DailyQuest>();
        // One conversation titled with the hero, the scene name and index 0. It has a single root
        // line whose script calls MaxFury(), which is registered as a Lua function at the end of
        // Build. The talk test expects it to fill the fury bar.
        DialogueDatabase db = ScriptableObject.CreateInstance<DialogueDatabase>();
        Conversation c = new Conversation { id = 1, Title = "alaster/1-0-5/0" };
        c.dialogueEntries.Add(new DialogueEntry { id = 0, conversationID = 1, isRoot = true, DialogueText = "Here they come.", userScript = "MaxFury()" });
        db.conversations.Add(c);
        data.AddComponent<DialogueSystemController>().initialDatabase = db;
        data.SetActive(true);
        // Set after the data object is live. Clearing the stage is expected to raise progress to
        // 2, and failing leaves it at 1.
        gdm.stageProgress = 1;

        GameObject ui = new GameObject("UI Root");
        ui.AddComponent<ECUIRoot>();
        ui.AddComponent<Camera>();
        ui.AddComponent<UICamera>();
        // The main camera is a child named cam under the CombatCamera rig. The defence test checks
        // that its local position is back at zero after a shake.
        GameObject cam = Go(new GameObject("rig").AddComponent<CombatCamera>().transform, "cam");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<CamShaker>();

        HudManager hud = new GameObject("hud").AddComponent<HudManager>();
        // All nine popup kinds share the one Popup transform, while the notices share a plain
        // prefab.
        hud.damageEnemy = hud.damagePlayer = hud.heal = hud.healMp = hud.exp = hud.money = hud.cooldown = hud.lowMp = hud.item = Popup();
        hud.ruby = hud.guard = hud.resist = Host.MakePrefab("notice").transform;
        HpBarManager bars = new GameObject("bars").AddComponent<HpBarManager>();
        bars.hudRoot = ui;
        bars.hpBarPrefab = Host.MakePrefab("hpbar");
        bars.hpBarPrefab.AddComponent<UI2DSprite>();
        bars.hpBarPrefab.AddComponent<HpBarFollow>().hpBar = Add<UISlider>(bars.hpBarPrefab.transform, "bar");
        GameObject hudObjects = new GameObject("hud objects");
        // Kept inactive while its table child and components are added, then enabled in one step.
        hudObjects.SetActive(false);
        Add<UITable>(hudObjects.transform, "table");
        hudObjects.AddComponent<BuffNotif>().notifPrefab = Host.MakePrefab("notif");
        hudObjects.GetComponent<BuffNotif>().notifPrefab.AddComponent<UISprite>();
        hudObjects.AddComponent<BattleLog>().logs = new TweenAlpha[0];
        hudObjects.SetActive(true);
        RadarSystem radar = new GameObject("radar").AddComponent<RadarSystem>();
        radar.enemy = Host.MakePrefab("enemyIcon");
        radar.enemy.AddComponent<RadarIcon>();
        radar.portal = Host.MakePrefab("portalIcon");
        radar.portal.AddComponent<RadarIcon>();

        Add<AudioSource>(new GameObject("music").AddComponent<MainCamSound>().transform, "bgm");
        GameObject enemy = Enemy<EnemyAI_Fighter>("goblin");
        StageData stage = new GameObject("stage").AddComponent<StageData>();
        stage.stageIndex = 1;
        stage.normal = new StageData.BaseStats { level = 1, dmg = 100, hp = 100, exp = 100, gold = 100 };
        // One StageData.Stage per room. For example, rooms {{1,1},{1}} gives room0 two waves of
        // one goblin and room1 one wave of one goblin.
        stage.roomData = new StageData.Stage[rooms.Length];
        for (int r = 0; r < rooms.Length; r++)
        {
            GameObject room = new GameObject("room" + r);
            Transform spawn = Go(room.transform, "spawn").transform;
            // Room r's hero spawn is at z = -2r. Room 1's is (0,0,-2), where the first test
            // expects the hero after the portal.
            spawn.position = new Vector3(0, 0, -2 * r);
            StageData.Waves[] waves = new StageData.Waves[rooms[r].Length];
            for (int w = 0; w < waves.Length; w++)
            {
                waves[w].burst = new StageData.BurstSpawn[rooms[r][w]];
                for (int i = 0; i < waves[w].burst.Length; i++)
                {
                    // Spawn numbers alternate 1, 2, 1, 2 by index. The first test expects burst 0
                    // (number 1) at the first spawn point (3,0,0).
                    waves[w].burst[i] = new StageData.BurstSpawn { enemyPrefab = enemy, spawnPosNumber = i % 2 + 1 };
                }
            }
            stage.roomData[r] = new StageData.Stage { room = room, playerSpawn = spawn, waves = waves };
            // Only room 0 is active at the start. Later rooms are expected to switch on as the
            // hero moves through portals.
            room.SetActive(r == 0);
        }
        // The portal is a trigger in room 0, 10 units along x, and stays hidden until the room's
        // last wave falls. The first test teleports the hero onto it to move on.
        portal = Go(stage.roomData[0].room.transform, "portal");
        portal.transform.position = new Vector3(10, 0, 0);
        portal.AddComponent<SphereCollider>().isTrigger = true;
        portal.AddComponent<Portal>();
        portal.SetActive(false);
        stage.roomData[0].portal = portal;
        // nextStageId is the stage the result's next button is expected to queue, checked through
        // PlayerPrefs loadLevel.
        new GameObject("rooms").AddComponent<RoomManager>().nextStageId = "1-0-6";
        MonsterSpawner spawner = new GameObject("spawner").AddComponent<MonsterSpawner>();
        spawner.spawnFx = Host.MakePrefab("spawnFx").transform;
        spawner.spawnPos = new[] { new GameObject("p1").transform, new GameObject("p2").transform };
        spawner.spawnPos[0].position = new Vector3(3, 0, 0);
        spawner.spawnPos[1].position = new Vector3(-3, 0, 0);
        ItemDropManager drops = new GameObject("drops").AddComponent<ItemDropManager>();
        drops.gold = Drop(DropItemType.gold);
        drops.ruby = Drop(DropItemType.ruby);
        // The pouch, void-soul and jewel drops share one item-type prefab. The soul test also
        // points the other three souls at it.
        drops.commonPouch = drops.voidSoul = drops.jewels = Drop(DropItemType.item);

        GameObject g = new GameObject("GameManager");
        // Inactive for the same reason as data: the GameManager starts only once every UI
        // reference below is in place.
        g.SetActive(false);
        Transform t = g.transform;
        g.AddComponent<AudioSource>();
        gm = g.AddComponent<GameManager>();
        gm.alaster = Hero();
        gm.pet_Fox = Host.MakePrefab("fox");
        // The fox pet gets an ultimate cooldown of 20 and its button gets a cooldown sprite and an
        // up/down attack sprite pair.
        gm.pet_Fox.AddComponent<PetStatus>().ult_cd = 20;
        gm.pet_Fox.AddComponent<ActivePet>();
        gm.pet_ult_btn = Add<VCButtonBase>(t, "petBtn");
        gm.pet_ult_btn.gameObject.AddComponent<SkillButton>();
        Add<UISprite>(t, "petBtn/cooldown");
        Add<UISprite>(t, "petBtn/Attack(up)/Attack(down)");
        gm.pet_ult_btn.transform.Find("Attack(up)").gameObject.AddComponent<UISprite>();
        gm.screenFade = Add<Animator>(t, "fade");
        gm.hitFx = Add<Animator>(t, "hitFx");
        gm.blink = Add<Animator>(t, "blink");
        gm.pauseMenu = Go(t, "pause").transform;
        // The exit button calls Abandon. The pause test expects the first tap to show confirm and
        // the second to abandon the stage.
        Add<UIButton>(t, "pause/BtnExit").onClick.Add(new EventDelegate(gm, "Abandon"));
        Go(t, "pause/BtnExit/Label");
        Go(t, "pause/BtnExit/confirm").SetActive(false);
        gm.pauseMenu.gameObject.SetActive(false);
        gm.pauseBtn = Go(t, "pauseBtn");
        gm.bossHpBar = Go(t, "boss");
        Add<UILabel>(t, "boss/Label");
        Add<UISprite>(t, "boss/Foreground").gameObject.AddComponent<UISpriteAnimation>();
        gm.bossHpBar.AddComponent<UISprite>();
        HpBarFollow bossBar = gm.bossHpBar.AddComponent<HpBarFollow>();
        bossBar.boss = true;
        bossBar.hpBar = Add<UISlider>(t, "boss/bar");
        gm.bossTheme = new AudioClip();
        gm.ednaControlUI = Go(t, "edna");
        gm.alasterControlUI = Go(t, "alasterUI");
        Add<VCButtonBase>(t, "alasterUI/BtnAttack");
        // Four skill buttons A to D, each with a cooldown sprite and a SkillButton, found by the
        // names BtnSkillA to BtnSkillD.
        foreach (char skill in "ABCD")
        {
            Add<UISprite>(t, "alasterUI/BtnSkill" + skill + "/cooldown");
            Add<VCButtonBase>(t, "alasterUI/BtnSkill" + skill).gameObject.AddComponent<SkillButton>();
        }
        gm.louisaControlUI = Go(t, "louisa");
        gm.soulControlUI = Go(t, "soul");
        gm.fixedDpad = Add<VCAnalogJoystickBase>(t, "fixed").gameObject;
        gm.dynamicDpad = Add<VCAnalogJoystickBase>(t, "dynamic").gameObject;
        gm.portraitTex = Add<UITexture>(t, "portrait");
        gm.playerLevel = Add<UILabel>(t, "level");
        // The hp and mp bars each get a value label, a slider and a PlayerCombatStatusBar. The
        // tests read hp/value text such as "950/1000".
        foreach (string bar in new[] { "hp", "mp" })
        {
            Add<UILabel>(t, bar + "/value");
            t.Find(bar).gameObject.AddComponent<UISlider>();
            t.Find(bar).gameObject.AddComponent<PlayerCombatStatusBar>();
        }
        gm.playerHpBar = t.Find("hp");
        gm.playerMpBar = t.Find("mp");
        gm.playerExpBar = Add<UISlider>(t, "exp").transform;
        gm.furyBar = Add<UISlider>(t, "fury").transform;
        gm.furyReady = Go(t, "furyReady");
        gm.furyGlow = Go(t, "furyGlow");
        gm.furyTweenColor = Add<UISprite>(t, "furyTween").gameObject.AddComponent<TweenColor>();
        gm.waveText = Add<UILabel>(t, "wave");
        gm.stageClear = Go(t, "clear");
        gm.stageClear.AddComponent<TweenPosition>();
        gm.stageClear.AddComponent<TweenPosition>();
        gm.clearBg = Add<TweenScale>(t, "clearBg");
        gm.m_result = Add<UIPanel>(t, "result").gameObject.AddComponent<TweenAlpha>();
        gm.m_result.gameObject.AddComponent<AudioSource>();
        // The value labels the result panel counts up, plus the win and lose labels the tests
        // switch between.
        foreach (string label in new[] { "time/val", "kill/val", "exp/val", "gold/val", "win", "lose" })
        {
            Add<UILabel>(t, "result/" + label);
        }
        // The menu button calls GoToMapSelect, its double child DoubleGold, next GoToNextStage and
        // bonus BonusGold. Next and bonus start hidden, like the panel itself.
        Add<UIButton>(t, "result/menu").onClick.Add(new EventDelegate(gm, "GoToMapSelect"));
        Add<UIButton>(t, "result/menu/double").onClick.Add(new EventDelegate(gm, "DoubleGold"));
        Add<UIButton>(t, "result/next").onClick.Add(new EventDelegate(gm, "GoToNextStage"));
        Add<UIButton>(t, "result/bonus").onClick.Add(new EventDelegate(gm, "BonusGold"));
        Go(t, "result/next").SetActive(false);
        Go(t, "result/bonus").SetActive(false);
        gm.m_result.gameObject.SetActive(false);
        // Consume slots A and B sit under a deep path inside the GameManager, the same path the
        // potion test taps. Both are marked for the mission scene.
        foreach (ConsumeSlot slot in new[] { ConsumeSlot.A, ConsumeSlot.B })
        {
            string path = "UI Root/GUI mid/Control GUI/BtnConsume" + slot;
            Add<UISprite>(t, path + "/icon");
            Add<UILabel>(t, path + "/Label");
            ConsumableGUIButton b = t.Find(path).gameObject.AddComponent<ConsumableGUIButton>();
            b.scene = SceneState.mission;
            b.slot = slot;
        }
        g.SetActive(true);

        // Made after the GameManager. Begin follows the talk flag, and MaxFury is listed so the
        // opening line's script can call it.
        GameConversationListener talks = new GameObject("talks").AddComponent<GameConversationListener>();
        talks.begin = talk;
        talks.LuaFunctions = new[] { "MaxFury" };
    }

    Transform Result(string path)
    {
        return gm.m_result.transform.Find(path);
    }

    static GameObject[] Enemies()
    {
        return GameObject.FindGameObjectsWithTag("Enemy");
    }

    /// <summary>
    /// 9999 damage from the active player is far over the stage's base enemy hp of 100. The death
    /// flag is not used.
    /// </summary>
    static void Kill(GameObject enemy)
    {
        bool dead;
        enemy.GetComponent<EnemyHealth>().TakeDamage(ActivePlayer.instance.transform, 9999, false, 0, false, out dead);
    }

    [Fact]
    public void RoomsAndWavesLeadToAClearedStageAndItsResult()
    {
        Host.Reset();
        // Room 0 has two waves of one enemy each, room 1 one wave of one, and the opening talk is
        // on.
        Build(new[] { new[] { 1, 1 }, new[] { 1 } }, talk: true);
        // Two frames let the scene start and the hero spawn at the origin before anything is
        // checked.
        Host.Frame();
        Host.Frame();

        Assert.NotNull(ActivePlayer.instance);
        Assert.Equal(Vector3.zero, ActivePlayer.instance.transform.position);
        // The talk holds the game: HOLD state, dialogue panel shown and no enemies spawned yet.
        Assert.Equal(GAME_STATE.HOLD, gm.state);
        Assert.True(ECDialogueUI.instance.dialoguePanel.activeSelf);
        Host.Run(3f);
        Assert.Equal("Here they come.", ECDialogueUI.instance.line.text);
        Assert.Equal(1f, gm.furyBar.GetComponent<UISlider>().value);
        Assert.Empty(Enemies());

        // Skipping ends the talk. After 2.5 s the game is expected to be playing, with wave 1 of 2
        // and its single enemy at the first spawn point.
        UICamera.Tap(ECDialogueUI.instance.skipBtn);
        Host.Run(2.5f);
        Assert.Equal(GAME_STATE.PLAYING, gm.state);
        Assert.Equal("Wave 1/2", gm.waveText.text);
        GameObject first = Assert.Single(Enemies());
        Assert.Equal(new Vector3(3, 0, 0), first.transform.position);

        Kill(first);
        Host.Run(2f);
        Assert.Equal("Wave 2/2", gm.waveText.text);
        Assert.Single(Enemies());
        // The portal stays hidden while room 0 still has a wave to fight.
        Assert.False(portal.activeSelf);

        Kill(Enemies()[0]);
        Host.Run(2f);
        Assert.True(portal.activeSelf);
        Assert.Single(Object.FindObjectsOfType<RadarIcon>());

        // Standing on the trigger moves the hero into room 1, whose spawn is (0,0,-2), and starts
        // its single wave.
        ActivePlayer.instance.transform.position = portal.transform.position;
        Host.Run(3f);
        Assert.Equal(new Vector3(0, 0, -2), ActivePlayer.instance.transform.position);
        Assert.True(GameObject.Find("room1"));
        Assert.Single(Enemies());

        Kill(Enemies()[0]);
        // The last kill in the last room wins the stage and opens the result panel.
        Host.Run(7f);
        Assert.True(gm.win);
        Assert.True(gm.m_result.gameObject.activeSelf);
        // The labels count up to the stage's values.
        Host.Run(6f);
        // Three kills at the stage's base exp of 100 give 300. The clear time is about nine
        // seconds of play.
        Assert.Equal("00:09", Result("time/val").GetComponent<UILabel>().text);
        Assert.Equal("3", Result("kill/val").GetComponent<UILabel>().text);
        Assert.Equal("300", Result("exp/val").GetComponent<UILabel>().text);
        // On a win the next button shows and the menu button stays hidden.
        Assert.True(Result("next").gameObject.activeSelf);
        Assert.False(Result("menu").gameObject.activeSelf);

        // The clear is counted once, all three kills are counted as slain, the clear time is
        // stored for stage index 0, and the new progress is saved as JSON in gamedata.
        Assert.Equal(2, gdm.stageProgress);
        Assert.Equal(1, gdm.stat_stageClear);
        Assert.Equal(3, gdm.stat_demonSlain);
        Assert.InRange(gdm.stageInfo[0].clearTime_normal, 8.5f, 9.5f);
        Assert.Contains("\"stageProgress\":2", PlayerPrefs.GetString("gamedata"));

        // Next goes through the load scene, with the stage queued from nextStageId.
        UICamera.Tap(Result("next").gameObject);
        Host.Run(1.5f);
        Assert.Equal("load", Application.loadedLevelName);
        Assert.Equal("1-0-6", PlayerPrefs.GetString("loadLevel"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PauseStopsTheClockAndAbandonAsksTwiceThenOffersRetry()
    {
        Host.Reset();
        Build(new[] { new[] { 1 } });
        Host.Run(2f);
        Host.Press(KeyCode.Escape);
        Host.Frame();
        // While paused, a second of Host.Run must leave the stage clock timeLoaded unchanged.
        float clock = gm.timeLoaded;
        Host.Run(1f);
        Assert.Equal(clock, gm.timeLoaded);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(GAME_STATE.HOLD, gm.state);

        GameObject exit = gm.pauseMenu.Find("BtnExit").gameObject;
        // The first tap on exit only shows confirm, so the stage is not yet lost.
        UICamera.Tap(exit);
        Assert.True(exit.transform.Find("confirm").gameObject.activeSelf);
        Assert.False(gm.lose);
        // Escape again closes the pause menu, hides confirm and resumes play.
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.False(gm.pauseMenu.gameObject.activeSelf);
        Assert.False(exit.transform.Find("confirm").gameObject.activeSelf);
        Assert.Equal(GAME_STATE.PLAYING, gm.state);

        Host.Press(KeyCode.Escape);
        Host.Frame();
        // Two taps in one pause: the first arms confirm, the second abandons, counting one
        // failure.
        UICamera.Tap(exit);
        UICamera.Tap(exit);
        Assert.True(gm.lose);
        Assert.Equal(1, gdm.stat_stageFail);
        Host.Run(2f);
        // After the result delay, a click and a frame bring up the lose result: no win label, menu
        // and double shown, next hidden, progress still 1.
        Host.Click();
        Host.Frame();
        Assert.False(Result("win").gameObject.activeSelf);
        Assert.True(Result("menu").gameObject.activeSelf);
        Assert.True(Result("menu/double").gameObject.activeSelf);
        Assert.False(Result("next").gameObject.activeSelf);
        Assert.Equal(1, gdm.stageProgress);

        // Double gold leaves through the load scene and queues the same stage, 1-0-5.
        UICamera.Tap(Result("menu/double").gameObject);
        Host.Run(1.5f);
        Assert.Equal("load", Application.loadedLevelName);
        Assert.Equal("1-0-5", PlayerPrefs.GetString("loadLevel"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AKillPaysExperienceByTheLevelGapAndItsDropsFlyToTheHero()
    {
        Host.Reset();
        // The hero starts at level 6 with 550 exp. The room has twelve enemies and the fox pet
        // joins, spawning at (-2,0,-2) beside the hero.
        PlayerPrefs.SetString("alaster_attributes", "{\"level\":6,\"exp\":550,\"skillA_lv\":1}");
        Build(new[] { new[] { 12 } }, pet: "fox");
        Host.Run(2f);
        PlayerStatus hero = ActivePlayer.instance.GetComponent<PlayerStatus>();
        Assert.Equal(6, hero.level);
        Assert.Equal(new Vector3(-2, 0, -2), ActivePet.instance.transform.position);

        // Five levels over the enemy take a tenth off its 100 exp: 550 + 90 of 600, 40 of 700 left.
        Kill(Enemies()[0]);
        // The kill crosses 600, so the hero is level 7 with 40 of 700, and the bar reads 40/700 ≈
        // 0.0571, compared to four places.
        Assert.Equal(7, hero.level);
        Assert.Equal("7", gm.playerLevel.text);
        Assert.Equal(40f / 700f, gm.playerExpBar.GetComponent<UISlider>().value, 4);

        foreach (GameObject e in Enemies()) Kill(e);
        // Five seconds let the drops fly in and be picked up. None remain, all gold counts as
        // earned, and a material reaches the inventory.
        Host.Run(5f);
        Assert.Empty(Object.FindObjectsOfType<DropItem>());
        Assert.True(gdm.gold > 0);
        Assert.Equal(gdm.gold, gdm.stat_goldEarned);
        Assert.Contains(InventoryManager.instance.materialData, d => d.Contains("ironbar") || d.Contains("cloth"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PremiumDoubleLootAndTheDailyBoosterRaiseExperienceAndDrops()
    {
        Host.Reset();
        // Premium, double loot and one daily booster are switched on before Build. The booster
        // quota is expected to be used up when the stage starts.
        PlayerPrefs.SetInt("premium", 1);
        PlayerPrefs.SetInt("double_loot", 1);
        PlayerPrefs.SetInt("dailyBoosterQuota", 1);
        Build(new[] { new[] { 12 } }, pet: "fox");
        Host.Run(2f);
        Assert.Equal(0, PlayerPrefs.GetInt("dailyBoosterQuota"));
        PlayerStatus hero = ActivePlayer.instance.GetComponent<PlayerStatus>();

        // 100 exp, half again for premium and as much again for the booster: 250 of 100 needed.
        Kill(Enemies()[0]);
        // 250 exp at level 1 passes the 100 needed: level 2 with 150 of 200, so the bar reads
        // 0.75.
        Assert.Equal(2, hero.level);
        Assert.Equal(0.75f, gm.playerExpBar.GetComponent<UISlider>().value);

        foreach (GameObject e in Enemies()) Kill(e);
        DropItem[] drops = Object.FindObjectsOfType<DropItem>();
        int piles = System.Array.FindAll(drops, d => d.type == DropItemType.gold).Length;
        // With double loot, twelve kills leave more than twelve drops. Each gold pile is expected
        // to pay at least 65.
        Assert.True(drops.Length > 12);
        Host.Run(5f);
        Assert.True(gdm.gold >= 65 * piles);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheLastBossDropsGearAndAJewelIntoTheInventoryAndClearsTheStageOnceAsOneKill()
    {
        Host.Reset();
        Build(new[] { new[] { 1 } });
        // The gear (level 10 in a family-1 stage) and jewels that a final boss can roll.
        InventoryManager im = InventoryManager.instance;
        im.equipmentSheet = ScriptableObject.CreateInstance<EquipmentSheet>();
        im.equipmentSheet.equipments = new List<Equipment>();
        // Seven gear keys, each in two rarities, give fourteen equipment entries.
        foreach (string key in new[] { "a10armor", "a10glove", "a10shoes", "a10weapon", "e10weapon", "l10weapon", "s10weapon" })
        {
            foreach (string r in new[] { "_c", "_r" })
            {
                Equipment e = ScriptableObject.CreateInstance<Equipment>();
                e.id = e.m_name = key + r;
                im.equipmentSheet.equipments.Add(e);
            }
        }
        // A new database copies the three materials and adds nine jewels (three kinds in three
        // rarities). It is set up with Init before it replaces the old one.
        ItemDatabase materials = im.gameObject.AddComponent<ItemDatabase>();
        materials.database = new List<Item>(im.materialDatabase.database);
        foreach (string jewel in new[] { "courage", "protection", "endurance" })
        {
            foreach (string r in new[] { "_c", "_r", "_e" }) materials.database.Add(NewItem("jewel_" + jewel + r));
        }
        materials.Init();
        im.materialDatabase = materials;
        (im.equipDatabase = im.gameObject.AddComponent<EquipmentDatabase>()).Init(im.equipmentSheet);
        // The gear drop is re-filed as equipment, and jewels get their own item-type prefab.
        ItemDropManager.instance.gear = Drop(DropItemType.item);
        ItemDropManager.instance.gear.GetComponent<DropItem>().category = ItemCategory.equip;
        ItemDropManager.instance.jewels = Drop(DropItemType.item);
        // The enemy prefab is edited before anything spawns, so the spawned copy is a boss that
        // clears the stage when it dies.
        EnemyStatus boss = StageData.instance.roomData[0].waves[0].burst[0].enemyPrefab.GetComponent<EnemyStatus>();
        boss.boss = boss.clearOnDie = true;
        Host.Run(6f);

        Kill(Enemies()[0]);
        Host.Run(12f);
        // One gear piece and a jewel arrive, and the stage is won with exactly one clear and one
        // kill, though the boss's death also clears it.
        Assert.Single(im.equipmentData);
        Assert.Contains(im.materialData, d => d.Contains("jewel_"));
        Assert.True(gm.win);
        Assert.Equal(1, gdm.stat_stageClear);
        Assert.Equal("1", Result("kill/val").GetComponent<UILabel>().text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void KillsDropSoulsAndJewelsFromTheirNarrowBandsInAStageAndInTheMarch()
    {
        foreach (string scene in new[] { "1-0-5", "march" })
        {
            Host.Reset();
            Build(new[] { new[] { 1 } });
            // The stage's objects carried into a scene of that name, as the march scene holds them too.
            foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DontDestroyOnLoad(t);
            Host.LoadScene(scene);
            ItemDropManager drops = ItemDropManager.instance;
            drops.galeSoul = drops.glacialSoul = drops.infernoSoul = drops.voidSoul;
            Host.Frame();

            // Three thousand drops with 10 as the second argument let rare results appear. At
            // least one soul id and one jewel_ id must be among them.
            for (int i = 0; i < 3000; i++) drops.MonsterDrop(drops.transform, 10);
            DropItem[] items = Object.FindObjectsOfType<DropItem>();
            Assert.Contains(items, d => System.Array.IndexOf(new[] { "voids", "wind", "water", "fire" }, d.itemId) >= 0);
            Assert.Contains(items, d => d.itemId != null && d.itemId.StartsWith("jewel_"));
        }
    }

    [Fact]
    public void AChaptersLastStageClearedFirstPlaysItsClearStoryOnceBackInTheMenu()
    {
        Host.Reset();
        Build(new[] { new[] { 1 } });
        // No next stage and a clear-dialog flag mark this as a chapter's last stage. The story is
        // titled with the clear/ suffix followed by the scene name, 1-0-5.
        StageData.instance.hasClearDialog = true;
        RoomManager.instance.nextStageId = "";
        RoomManager.instance.clearDialogSuffix = "clear/";
        Conversation story = new Conversation { id = 2, Title = "clear/1-0-5" };
        story.dialogueEntries.Add(new DialogueEntry { id = 0, conversationID = 2, isRoot = true, DialogueText = "The first seal is broken." });
        DialogueManager.Instance.initialDatabase.conversations.Add(story);
        // Registers a builder the host runs when the menu scene loads. It makes a UI root and a
        // MainMenu.
        Host.Scenes["menu"] = () =>
        {
            new GameObject("UI Root").AddComponent<ECUIRoot>();
            new GameObject("MainMenu").AddComponent<MainMenu>();
        };
        Host.Run(6f);
        Kill(Enemies()[0]);
        Host.Run(14f);

        // From the result, the menu button queues the menu through the load scene.
        UICamera.Tap(Result("menu").gameObject);
        Host.Run(1.5f);
        Assert.Equal("menu", PlayerPrefs.GetString("loadLevel"));
        Host.LoadScene("menu");
        Host.Run(3f);
        Assert.Equal("The first seal is broken.", ECDialogueUI.instance.line.text);

        DialogueManager.StopConversation();
        // After the story is stopped, a second menu load must start no conversation, so it plays
        // only once.
        Host.LoadScene("menu");
        Host.Run(3f);
        Assert.False(DialogueManager.IsConversationActive);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DefenceGuardResistancesDebuffsAndStunActOnTheHero()
    {
        Host.Reset();
        Build(new[] { new[] { 1 } });
        // Set on the hero prefab before it spawns, so the live hero starts with defence 1000 and
        // ice resistance 100.
        gm.alaster.GetComponent<PlayerStatus>().defense = 1000;
        gm.alaster.GetComponent<PlayerStatus>().iceResist = 100;
        Host.Run(2f);
        GameObject hero = ActivePlayer.instance.gameObject;
        PlayerHealth health = hero.GetComponent<PlayerHealth>();
        PlayerStatus status = hero.GetComponent<PlayerStatus>();
        UILabel hp = gm.playerHpBar.Find("value").GetComponent<UILabel>();
        Transform enemy = Enemies()[0].transform;

        // Defence 1000 over the enemy's level point 2.3 is capped at 90 %.
        health.TakeDamage(enemy, 500);
        // With 90 % off, 500 leaves 50, so hp goes from 1000 to 950.
        Assert.Equal("950/1000", hp.text);
        // An immediate second hit falls inside the one-second invulnerability, so hp stays at 950.
        health.TakeDamage(enemy, 500);
        Assert.Equal("950/1000", hp.text);
        Host.Run(1.5f);
        // The hit's camera shake has run out and left the camera where it was.
        Assert.Equal(Vector3.zero, Camera.main.transform.localPosition);
        hero.SendMessage("OnGuard");
        // After 1.5 s the invulnerability is over, but guarding blocks this hit entirely.
        health.TakeDamage(enemy, 500);
        Assert.Equal("950/1000", hp.text);
        hero.SendMessage("OffGuard");

        GameObject burn = Host.MakePrefab("burn");
        burn.AddComponent<PlayerDebuff>().type = DebuffType.burn;
        // A burn of 100 over 3 s tints the skin red. It is expected to end at 920 hp with the skin
        // white again.
        Object.Instantiate(burn).GetComponent<PlayerDebuff>().InflictDebuff(hero.transform, 100, 3);
        Material skin = hero.GetComponentInChildren<SkinnedMeshRenderer>().material;
        Assert.Equal(Color.red, skin.color);
        Host.Run(3f);
        Assert.Equal("920/1000", hp.text);
        Assert.Equal(Color.white, skin.color);

        GameObject freeze = Host.MakePrefab("freeze");
        freeze.AddComponent<PlayerDebuff>().type = DebuffType.freeze;
        // Freeze leaves speed at 6 with ice resistance 100. The prefab's type is then changed to
        // poison, so the next copy halves speed to 3 until its 2 s run out.
        Object.Instantiate(freeze).GetComponent<PlayerDebuff>().InflictDebuff(hero.transform, 0, 2);
        Assert.Equal(6, status.moveSpeed);
        freeze.GetComponent<PlayerDebuff>().type = DebuffType.poison;
        Object.Instantiate(freeze).GetComponent<PlayerDebuff>().InflictDebuff(hero.transform, 0, 2);
        Assert.Equal(3, status.moveSpeed);
        Host.Run(2f);
        Assert.Equal(6, status.moveSpeed);

        health.Stun(1);
        Assert.True(health.stunned);
        Host.Run(1f);
        Assert.False(health.stunned);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void APotionHealsAndDeathFailsTheStage()
    {
        Host.Reset();
        Build(new[] { new[] { 1 } });
        Item potion = InventoryManager.instance.consumeDatabase.GetItem("medred");
        // A 50 % heal of max hp. Slot A holds 2 potions and the inventory a further 10.
        potion.value = 50;
        potion.percentValue = true;
        gdm.consume.ChangeItem(ConsumeSlot.A, potion, 2);
        InventoryManager.instance.AddItem("medred", ItemCategory.consume, 10);
        Host.Run(2f);
        PlayerHealth health = ActivePlayer.instance.GetComponent<PlayerHealth>();
        UILabel hp = gm.playerHpBar.Find("value").GetComponent<UILabel>();
        Transform enemy = Enemies()[0].transform;

        health.TakeDamage(enemy, 800);
        Assert.Equal("200/1000", hp.text);
        Transform slot = gm.transform.Find("UI Root/GUI mid/Control GUI/BtnConsumeA");
        UICamera.Tap(slot.gameObject);
        // 200 + 50 % of 1000 gives 700. Slot A drops from 2 to 1, and that count is saved in
        // consumable.
        Assert.Equal("700/1000", hp.text);
        Assert.Equal("1", slot.Find("Label").GetComponent<UILabel>().text);
        Assert.Contains("\"amountA\":1", PlayerPrefs.GetString("consumable"));

        Host.Run(1.5f);
        // After the invulnerability ends, a 5000 hit takes hp to 0 and loses the stage.
        health.TakeDamage(enemy, 5000);
        Assert.Equal("0/1000", hp.text);
        Assert.True(gm.lose);
        Host.Run(5f);
        Assert.Equal(1, gdm.stat_stageFail);
        Assert.False(Result("win").gameObject.activeSelf);
        Assert.True(Result("lose").gameObject.activeSelf);
        Assert.Equal(1, gdm.stageProgress);
        Host.Run(3f); // the result's counters end and the quick slot is restocked from the stock
        // From the stock of 10, slot A is expected to be refilled to 5.
        Assert.Contains("\"amountA\":5", PlayerPrefs.GetString("consumable"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheBonusButtonAddsHalfTheStageGoldAgainThroughAnAd()
    {
        Host.Reset();
        Build(new[] { new[] { 12 } }, pet: "fox");
        Host.Run(2f);
        foreach (GameObject e in Enemies()) Kill(e);
        Host.Run(7f);
        Host.Click();
        Host.Frame();
        int gold = gdm.gold;
        Assert.True(gold > 0);
        // The custom format "0,0" groups thousands and shows at least two digits: 1234 becomes
        // "1,234" and 5 becomes "05".
        Assert.Equal(string.Format("{0:0,0}", gold), Result("gold/val").GetComponent<UILabel>().text);

        UICamera.Tap(Result("bonus").gameObject);
        // Half is taken by integer division, so 125 gold becomes 125 + 62 = 187.
        Assert.Equal(gold + gold / 2, gdm.gold);
        Host.Run(5f); // the skipped count-up runs on to its end
        Assert.False(Result("bonus").gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void InABossRushOnlyTheLastWaveIsTheBossFightWithItsTheme()
    {
        Host.Reset();
        Build(new[] { new[] { 1, 1 } });
        RoomManager.instance.isBossRush = true;
        // Both waves spawn from the same prefab, so both enemies are bosses. In a boss rush only
        // the last wave is expected to count as the boss fight.
        StageData.instance.roomData[0].waves[0].burst[0].enemyPrefab.GetComponent<EnemyStatus>().boss = true;
        Host.Run(5f);
        Assert.Equal(GAME_STATE.PLAYING, gm.state);
        Assert.False(RoomManager.instance.isBossFight);

        Kill(Enemies()[0]);
        Host.Run(10f);
        Assert.Single(Enemies());
        Assert.True(RoomManager.instance.isBossFight);
        // The music object's bgm child is expected to switch to the boss theme when the boss fight
        // begins.
        Assert.Same(gm.bossTheme, MainCamSound.instance.transform.GetChild(0).GetComponent<AudioSource>().clip);
        Assert.Empty(Host.Errors);
    }
}
