/*
 * Exercises the blacksmith window end to end. Smith builds the menu scene and the window's object
 * tree, databases, gold and anvil, then each test adds items, taps slots and calls the window's
 * public actions. The tests then check gold, material amounts, labels, stat counters and the
 * stored equipment. Stored reads an inventory entry back by parsing its JSON into a fresh
 * Equipment, so the checks see what the inventory saved. Hammer and Host.Run move time forward
 * before any result is read. Random.InitState fixes the roll where a test needs a failure, and
 * every test ends by requiring Host.Errors to be empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test reads and writes the shared instances of InventoryManager, GameDataManager, MainMenu
/// and DailyQuest, and the assembly turns off parallel test runs.
/// </summary>
public class BlacksmithTests
{
    /// <summary>
    /// Returns InventoryTests.Child's component of type T at the slash-separated path under root;
    /// all the wiring helpers below go through it.
    /// </summary>
    static T C<T>(Component root, string path) where T : Component
    {
        return InventoryTests.Child<T>(root, path);
    }

    /// <summary>
    /// The game object that holds C's Transform at path.
    /// </summary>
    static GameObject G(Component root, string path)
    {
        return C<Transform>(root, path).gameObject;
    }

    /// <summary>
    /// The results are thrown away, so only what InventoryTests.Child does along each path counts;
    /// it is used to place the many labels, sprites, buttons and effects listed in Smith.
    /// </summary>
    static void Add<T>(Component root, params string[] paths) where T : Component
    {
        foreach (string p in paths)
        {
            C<T>(root, p);
        }
    }

    /// <summary>
    /// Gear with a sell price of 1000 and one main option of value 100: ATK on weapons, DEF on
    /// every other type. The id and m_name are the same string, so a label built from either shows
    /// the id, as in "a30glove_e + 11".
    /// </summary>
    static Equipment Gear(string id, EquipmentType type, Rarity rarity, int levelReq)
    {
        Equipment e = ScriptableObject.CreateInstance<Equipment>();
        e.id = e.m_name = id;
        e.type = type;
        e.rarity = rarity;
        e.levelReq = levelReq;
        e.sellPrice = 1000;
        e.mainOption1.option = type == EquipmentType.weapon ? Options.ATK : Options.DEF;
        e.mainOption1.value = 100;
        return e;
    }

    /// <summary>
    /// An item button linked back to the menu, with a BoxCollider, an icon sprite and a label; the
    /// tests read enhance levels such as "+11" or "+1" from that label.
    /// </summary>
    static BlacksmithItemButton Slot(BlacksmithMenu bs, Component root, string path)
    {
        BlacksmithItemButton b = C<BlacksmithItemButton>(root, path);
        b.parent = bs;
        b.gameObject.AddComponent<BoxCollider>();
        C<UISprite>(b, "icon");
        C<UILabel>(b, "label");
        return b;
    }

    // The menu scene with the blacksmith window as the scene holds it: Alaster at level 30 and the
    // inventory (InventoryTests), the gear and material databases, 60 inventory slots, the anvil;
    // 100,000 gold and stage progress 12.
    static BlacksmithMenu Smith()
    {
        Host.Reset();
        InventoryGUI gui = InventoryTests.Menu();
        GameDataManager.instance.stageProgress = 12;
        PlayerEquip equip = InventoryTests.Hero(gui);
        InventoryManager im = InventoryManager.instance;
        EquipmentSheet sheet = ScriptableObject.CreateInstance<EquipmentSheet>();
        // A common and a rare level-30 armor cover upgrade caps, dismantling and crafting; an epic
        // level-30 glove covers upgrades, appraisal and sockets; the epic level-60 weapon covers
        // transcendence.
        sheet.equipments = new List<Equipment>
        {
            Gear("a30armor_c", EquipmentType.armor, Rarity.common, 30), Gear("a30armor_r", EquipmentType.armor, Rarity.rare, 30),
            Gear("a30glove_e", EquipmentType.glove, Rarity.epic, 30), Gear("a60weapon_e", EquipmentType.weapon, Rarity.epic, 60)
        };
        (im.equipDatabase = im.gameObject.AddComponent<EquipmentDatabase>()).Init(sheet);
        List<Item> mats = new List<Item>();
        // Every material and jewel the tests count, each stacking to 99; the jewel ids are
        // "jewel_" plus the suffixes given to the jewel window's sprites below.
        foreach (string id in "dull_gem shining_gem radiant_gem goldbar hide jewel_courage_c jewel_courage_r jewel_courage_e jewel_protection_c jewel_protection_r jewel_protection_e jewel_endurance_c jewel_endurance_r jewel_endurance_e".Split(' '))
        {
            Item i = ScriptableObject.CreateInstance<Item>();
            i.id = i.m_name = id;
            i.stack = 99;
            i.value = 80;
            mats.Add(i);
        }
        im.materialDatabase = im.gameObject.AddComponent<ItemDatabase>();
        im.materialDatabase.database = mats;
        im.materialDatabase.Init();
        // 100,000 gold is the base that every gold assertion subtracts from.
        GameDataManager.instance.AddGold(100000);

        GameObject go = new GameObject("blacksmith");
        // In Unity an object that starts inactive gets no Awake from the components added to it
        // until it is activated, which here comes after every field below is set.
        go.SetActive(false);
        BlacksmithMenu bs = MainMenu.instance.blacksmithMenu = go.AddComponent<BlacksmithMenu>();
        bs.playerEquipReference = equip;
        bs.inventoryReference = gui;
        bs.scrollView = C<UIScrollView>(bs, "scroll");
        bs.dismantleNotif = G(bs, "prompt");
        // The label sits two levels down, at bulk/Sprite/Label, so the notice object is the "bulk"
        // object; the bulk-dismantle test reads its text through that path.
        bs.bulkDismantleNotif = C<UILabel>(bs, "bulk/Sprite/Label").transform.parent.parent.gameObject;
        bs.equip = G(bs, "equip");
        bs.blueprint = G(bs, "blueprints");
        bs.tier2 = new[] { G(bs, "blueprints/t2") };
        bs.tier3 = new[] { G(bs, "blueprints/t3") };
        bs.bsButtons = G(bs, "tabs");
        bs.socketBtn = G(bs, "jewels/socket");
        bs.appraiseFlash = C<UISprite>(bs, "flash");
        bs.btnLock_subA = C<UILabel>(bs, "lockA/Label");
        bs.btnLock_subB = C<UILabel>(bs, "lockB/Label");
        bs.btnLock_subC = C<UILabel>(bs, "lockC/Label");
        bs.lockIcons = new[] { C<UISprite>(bs, "lockA/icon"), C<UISprite>(bs, "lockB/icon"), C<UISprite>(bs, "lockC/icon") };
        Add<UILabel>(bs, "Title/Label");
        foreach (EquipmentType t in new[] { EquipmentType.armor, EquipmentType.glove, EquipmentType.shoes, EquipmentType.weapon })
        {
            // There are four worn-gear slots, named by type, such as "equip/armor", which the
            // second test taps to pick the hero's armor.
            BlacksmithItemButton b = Slot(bs, bs, "equip/" + t);
            b.isEquipGear = true;
            b.type = t;
        }
        bs.inventoryTable = C<Transform>(bs, "inv");
        bs.invetory = bs.inventoryTable.gameObject;
        // There are sixty inventory slots, "slot (0)" to "slot (59)"; Tap(bs, i) taps the i-th
        // child of this table.
        for (int i = 0; i < 60; i++)
        {
            Slot(bs, bs.inventoryTable, "slot (" + i + ")");
        }

        Transform up = bs.upgradeInspector = C<Transform>(bs, "up");
        Add<UILabel>(up, "icon/Label", "info/mainA", "info/mainB", "info/subA", "info/subB", "info/subC", "transcendInfo/tier", "transcendInfo/rarity",
            "transcendInfo/upgrade", "transcendInfo/rate", "transcendInfo/nameL", "BtnAppraise/price/val", "BtnUpgrade/rate/val", "BtnUpgrade/price/val", "Booster/Sprite/x");
        Add<UISprite>(up, "icon/Sprite", "transcendInfo/icon_base/Sprite", "transcendInfo/icon_catalyst/Sprite", "transcendInfo/icon_catalyst/Flash", "Booster/Sprite");
        Add<Transform>(up, "transcendInfo/warning", "MaxUpgrade", "BtnProceed", "RelicOnly", "MaxTranscend", "BtnTranscend", "Booster/Label");
        Add<UIButton>(up, "Booster", "BtnAppraise");
        Add<ParticleSystem>(up, "transcendInfo/icon_catalyst/Transcend_Start", "transcendInfo/icon_catalyst/Transcend_Disperse");
        Add<TweenAlpha>(up, "transcendInfo/icon_catalyst/Flash");
        Transform dis = bs.dismantleInspector = C<Transform>(bs, "dis");
        Add<UILabel>(dis, "icon/Label", "Result/1/amount", "Result/2/amount", "BtnDismantle/price/val");
        Add<UISprite>(dis, "icon/Sprite", "Result/1/icon", "Result/2/icon");
        Add<UIButton>(dis, "BtnDismantle");
        Transform craft = bs.craftingInspector = C<Transform>(bs, "craft");
        Add<UISprite>(craft, "info/icon");
        Add<UILabel>(craft, "info/Label", "info/mainA", "info/mainB", "info/setA", "info/setB", "BtnCraft/price/val");
        for (int i = 1; i <= 4; i++)
        {
            Add<UISprite>(craft, "materials/" + i + "/icon");
            Add<UILabel>(craft, "materials/" + i + "/Label");
        }
        Transform sock = bs.socketingInspector = C<Transform>(bs, "sock");
        Add<UISprite>(sock, "icon/Sprite", "1/slot/icon", "1/flash", "2/slot/icon", "2/flash");
        Add<UILabel>(sock, "icon/Label", "1/value", "2/value");
        Add<TweenPosition>(sock, "1/trail", "2/trail");
        Transform win = bs.socketingWindow = C<Transform>(bs, "jewels");
        Add<UILabel>(win, "Info/name", "Info/desc");
        Add<Transform>(win, "Info/RedOpt", "Info/OrangeOpt", "Info/PurpleOpt", "Jewels/highlight");
        string[] jewels = { "courage_c", "courage_r", "courage_e", "protection_c", "protection_r", "protection_e", "endurance_c", "endurance_r", "endurance_e" };
        // The nine jewel buttons go courage, protection, endurance, each common, rare and epic, so
        // "Jewel 1" is jewel_courage_c and "Jewel 2" is jewel_courage_r, which the socketing test
        // relies on.
        for (int i = 0; i < 9; i++)
        {
            C<UISprite>(win, "Jewels/Jewel " + (i + 1) + "/Sprite").spriteName = "jewel_" + jewels[i];
            Add<UILabel>(win, "Jewels/Jewel " + (i + 1) + "/amount");
            Add<BsJewels>(win, "Jewels/Jewel " + (i + 1));
        }

        // The anvil lives on its own object, outside the blacksmith window.
        Anvil anvil = bs.anvil = new GameObject("anvil").AddComponent<Anvil>();
        anvil.gameObject.AddComponent<AudioSource>();
        anvil.blocker = G(anvil, "blocker");
        anvil.closeBtn = G(anvil, "close");
        anvil.spark = C<ParticleSystem>(anvil, "spark");
        anvil.resultFlash = C<ParticleSystem>(anvil, "result");
        anvil.tr_vfx = C<ParticleSystem>(anvil, "vfx");
        anvil.whiteFlash = C<Animator>(anvil, "white");
        anvil.trFlash = C<Animator>(anvil, "trFlash");
        anvil.successLabel = C<Animator>(anvil, "success");
        anvil.failLabel = C<Animator>(anvil, "fail");
        anvil.anvil = C<Animator>(anvil, "hammer");
        // The listener type is looked up by name in Anvil's assembly and put on the hammer object,
        // the same object that Hammer sends its Punch messages to.
        anvil.anvil.gameObject.AddComponent(typeof(Anvil).Assembly.GetType("AnvilAnimatorListener"));
        anvil.icon = C<UISprite>(anvil, "icon");
        Add<UILabel>(anvil, "icon/Label", "FrontPanel/Transcend/Result/enhance");
        Add<TweenScale>(anvil, "FrontPanel/Transcend/Result/enhance");
        Add<UISprite>(anvil, "FrontPanel/Transcend/Result");
        Add<Animator>(anvil, "FrontPanel/Transcend/Result/optA", "FrontPanel/Transcend/Result/optB", "FrontPanel/Transcend/Result/optC");
        Add<UILabel>(anvil, "FrontPanel/Transcend/Result/optA", "FrontPanel/Transcend/Result/optB", "FrontPanel/Transcend/Result/optC");
        Host.Frame();
        return bs;
    }

    /// <summary>
    /// Uses Find rather than C, so the path must already exist; a missing one gives null and the
    /// GetComponent call throws.
    /// </summary>
    static string Text(Component root, string path)
    {
        return root.transform.Find(path).GetComponent<UILabel>().text;
    }

    /// <summary>
    /// Reads activeSelf, so an object switched on under a hidden parent still counts as shown.
    /// </summary>
    static bool Shown(Component root, string path)
    {
        return root.transform.Find(path).gameObject.activeSelf;
    }

    static void Tap(BlacksmithMenu bs, int slot)
    {
        UICamera.Tap(bs.inventoryTable.GetChild(slot).gameObject);
    }

    /// <summary>
    /// Parses the saved JSON of inventory entry i into a new Equipment, so the checks are made on
    /// what was stored rather than on the window's objects.
    /// </summary>
    static Equipment Stored(int i)
    {
        Equipment e = ScriptableObject.CreateInstance<Equipment>();
        JsonUtility.FromJsonOverwrite(InventoryManager.instance.equipmentData[i], e);
        return e;
    }

    static int Amount(string id)
    {
        return InventoryManager.instance.materialDatabase.GetItem(id).amount;
    }

    static int Gold()
    {
        return GameDataManager.instance.gold;
    }

    // The hammer's animation hits the anvil three times, then the result is revealed.
    static void Hammer(Anvil a)
    {
        for (int i = 0; i < 3; i++)
        {
            a.anvil.SendMessage("Punch");
        }
        Host.Run(0.5f);
    }

    [Fact]
    public void AChosenGemMakesTheUpgradeSureAndIsUsedUpTheLevelRisesAndTheDailyQuestCounts()
    {
        BlacksmithMenu bs = Smith();
        // Daily task slot 0 is set to upgrades, so PlayerPrefs "task0_progress" can be checked to
        // go from its default of 0 to 1.
        DailyQuest.instance.tasks[0] = QuestType.upgrade;
        InventoryManager.instance.AddItem("a30glove_e", ItemCategory.equip, 99);
        InventoryManager.instance.AddItem("dull_gem", ItemCategory.material, 1);
        Host.Frame();
        bs.OpenUpgrade();
        Tap(bs, 0);
        // The glove's next level costs 2,500 at a 20 % rate; browsing the booster picks the dull
        // gem, shown as +80 in green, for a sure 100 %.
        Assert.Equal("2,500", Text(bs.upgradeInspector, "BtnUpgrade/price/val"));
        Assert.Equal("20%", Text(bs.upgradeInspector, "BtnUpgrade/rate/val"));
        bs.BrowseBooster();
        Assert.Equal("20[00ff00](+80)[-]%", Text(bs.upgradeInspector, "BtnUpgrade/rate/val"));

        // Gold and the gem are taken at once, before the hammer: 100,000 − 2,500 = 97,500, and no
        // dull gem is left.
        bs.Upgrade();
        Assert.Equal(97500, Gold());
        Assert.Equal(0, Amount("dull_gem"));
        Hammer(bs.anvil);
        Assert.Equal("a30glove_e + 11", Text(bs.anvil, "icon/Label"));
        Assert.True(bs.anvil.successLabel.gameObject.activeSelf);
        Assert.Equal(11, Stored(0).enhanceLevel);
        Assert.Equal("+11", Text(bs.inventoryTable, "slot (0)/label"));
        Assert.Equal(1, GameDataManager.instance.stat_upSuccess);
        Assert.Equal(1, PlayerPrefs.GetInt("task0_progress"));
        // With the gem used up, the rate goes back to 20 %, now for the level after +11.
        Assert.Equal("20%", Text(bs.upgradeInspector, "BtnUpgrade/rate/val"));

        bs.anvil.Close();
        Random.InitState(1); // a roll above the 20 % of +11
        bs.Upgrade();
        Hammer(bs.anvil);
        Assert.True(bs.anvil.failLabel.gameObject.activeSelf);
        Assert.Equal("a30glove_e + 11", Text(bs.anvil, "icon/Label"));
        Assert.Equal(11, Stored(0).enhanceLevel);
        Assert.Equal(1, GameDataManager.instance.stat_upFail);
        // The failed try still costs gold: 97,500 − 94,700 = 2,800 for the level after +11, while
        // the stored level stays at 11.
        Assert.Equal(94700, Gold());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AWornPieceIsUpgradedOnTheHeroAndTheRarityCapsTheLevel()
    {
        BlacksmithMenu bs = Smith();
        InventoryGUI gui = MainMenu.instance.inventory;
        // The first piece is equipped through the inventory window, and blacksmith slot 0 then
        // holds a piece already at its cap: MaxUpgrade is shown and BtnUpgrade is hidden.
        InventoryManager.instance.AddItem("a30armor_c", ItemCategory.equip, -1);
        InventoryManager.instance.AddItem("a30armor_r", ItemCategory.equip, 99);
        gui.ShowEquipment();
        UICamera.Tap(gui.slots[0].gameObject);
        gui.Equip();
        bs.OpenUpgrade();
        Tap(bs, 0);
        Assert.True(Shown(bs.upgradeInspector, "MaxUpgrade"));
        Assert.False(Shown(bs.upgradeInspector, "BtnUpgrade"));

        // Tapping the worn slot equip/armor selects the hero's piece instead. Its upgrade costs
        // 1,000 (100,000 − 99,000) and shows on the hero's armor as +1 once GetData reloads it.
        UICamera.Tap(bs.transform.Find("equip/armor").gameObject);
        Assert.True(Shown(bs.upgradeInspector, "BtnUpgrade"));
        bs.Upgrade();
        Hammer(bs.anvil);
        Assert.Equal(99000, Gold());
        Assert.Equal("+1", Text(bs, "equip/armor/label"));
        PlayerAttributes hero = GameDataManager.instance.mainData;
        hero.GetData();
        Assert.Equal(1, hero.GetArmor().enhanceLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AppraisalRerollsTheSubOptionsNotLockedAndTheRarityLimitsTheLocks()
    {
        BlacksmithMenu bs = Smith();
        InventoryManager.instance.AddItem("a30glove_e", ItemCategory.equip, -1);
        InventoryManager.instance.AddItem("a30armor_r", ItemCategory.equip, -1);
        Equipment before = Stored(0);
        bs.OpenAppraisal();
        Tap(bs, 0);
        // A lock raises the epic glove's 3,000 appraisal: one lock adds a tenth (3,300, charged
        // below), two add three tenths (3,900, in green), and three leave nothing to reroll.
        Assert.Equal("3,000", Text(bs.upgradeInspector, "BtnAppraise/price/val"));
        bs.LockA();
        bs.LockB();
        Assert.Equal("[00ff00]3,900[-]", Text(bs.upgradeInspector, "BtnAppraise/price/val"));
        bs.LockC();
        Assert.Equal("[ff5500]All stat locked[-]", Text(bs.upgradeInspector, "BtnAppraise/price/val"));
        // With every sub option locked, Appraise charges nothing and gold stays at 100,000.
        bs.Appraise();
        Assert.Equal(100000, Gold());
        // Unlocking C and B leaves only A locked, so 3,300 is charged (100,000 − 96,700).
        bs.LockC();
        bs.LockB();
        bs.Appraise();
        Assert.Equal(96700, Gold());
        // The stored data is read after 1.5 s of frames: the locked first sub option keeps its
        // value and the second changes.
        Host.Run(1.5f);
        Equipment after = Stored(0);
        Assert.Equal(before.subOption1.value, after.subOption1.value);
        Assert.NotEqual(before.subOption2.value, after.subOption2.value);
        Assert.Equal(1, GameDataManager.instance.stat_appraise);

        // The rare armor starts at 2,500 and one lock makes 2,750; a second lock already counts as
        // all locked, so the rare armor allows fewer locks than the epic glove.
        Tap(bs, 1);
        Assert.Equal("2,500", Text(bs.upgradeInspector, "BtnAppraise/price/val"));
        bs.LockA();
        Assert.Equal("[00ff00]2,750[-]", Text(bs.upgradeInspector, "BtnAppraise/price/val"));
        bs.LockB();
        Assert.Equal("[ff5500]All stat locked[-]", Text(bs.upgradeInspector, "BtnAppraise/price/val"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ADismantledPieceLeavesForItsMaterialsAndAnEpicAsksFirst()
    {
        BlacksmithMenu bs = Smith();
        InventoryManager.instance.AddItem("a30armor_c", ItemCategory.equip, -1);
        InventoryManager.instance.AddItem("a30glove_e", ItemCategory.equip, -1);
        bs.OpenDismantle();
        Tap(bs, 0);
        // Dismantling the common armor costs 500 and gives 3 to 6 gold bars, the same count that
        // Result/1 shows.
        Assert.Equal("500", Text(bs.dismantleInspector, "BtnDismantle/price/val"));
        bs.Dismantle();
        Host.Run(1.1f);
        Assert.Equal(99500, Gold());
        Assert.Equal("goldbar", bs.dismantleInspector.Find("Result/1/icon").GetComponent<UISprite>().spriteName);
        Assert.InRange(Amount("goldbar"), 3, 6);
        Assert.Equal(Amount("goldbar").ToString(), Text(bs.dismantleInspector, "Result/1/amount"));
        Assert.Single(InventoryManager.instance.equipmentData);
        Assert.Equal(1, GameDataManager.instance.stat_dismantle);

        // Slot 0 is now the epic glove, so Dismantle only opens the dismantleNotif prompt.
        // Cancelling it leaves the glove stored and gold at 99,500.
        Tap(bs, 0);
        bs.Dismantle();
        Assert.True(bs.dismantleNotif.activeSelf);
        bs.CancelDismantle();
        Host.Run(1.1f);
        Assert.Single(InventoryManager.instance.equipmentData);
        Assert.Equal(99500, Gold());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DismantlingAllCommonsGrantsTheirMaterialsOnceAndListsThemInThePopup()
    {
        BlacksmithMenu bs = Smith();
        GetItemNotification popup = new GameObject("reward").AddComponent<GetItemNotification>();
        popup.popup = G(popup, "popup");
        popup.prizeBoxPart = G(popup, "box");
        popup.itemsLabel = C<UILabel>(popup, "popup/items");
        InventoryManager im = InventoryManager.instance;
        im.AddItem("a30armor_c", ItemCategory.equip, -1);
        im.AddItem("a30glove_e", ItemCategory.equip, -1);
        im.AddItem("a30armor_c", ItemCategory.equip, -1);
        bs.OpenDismantle();
        // Slot 2, a common piece, is selected first; it is dismantled in the bulk run, which is
        // why BtnDismantle is hidden afterwards.
        Tap(bs, 2);
        bs.DismantleAllCommon();
        // Two commons at 500 each make the 1,000 G named in the prompt.
        Assert.Equal("Dismantle all Common gears?\n([ffff00]1,000 G[-])", Text(bs.bulkDismantleNotif.transform, "Sprite/Label"));
        bs.ProceedBulkDismantle();

        Assert.Equal(99000, Gold());
        Assert.Equal("a30glove_e", Stored(0).id);
        Assert.Single(im.equipmentData);
        Assert.Equal("goldbar x" + Amount("goldbar"), popup.itemsLabel.text);
        // Materials come once per piece: 2 × (3 to 6) gives 6 to 12 gold bars, listed in the popup
        // as "goldbar xN".
        Assert.InRange(Amount("goldbar"), 6, 12);
        Assert.True(popup.popup.activeSelf);
        Assert.False(bs.bulkDismantleNotif.activeSelf);
        Assert.False(Shown(bs.dismantleInspector, "BtnDismantle"));
        // The stat counts pieces, so the bulk run adds 2.
        Assert.Equal(2, GameDataManager.instance.stat_dismantle);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ABlueprintShowsWhatItNeedsAndCraftingTakesItAllForTheNewPiece()
    {
        BlacksmithMenu bs = Smith();
        CraftingGUIButton blueprint = C<CraftingGUIButton>(bs, "blueprints/t2/a30armor_r");
        blueprint.parent = bs;
        blueprint.id = "a30armor_r";
        blueprint.cost = 2000;
        // Of the four material rows, two are set: one common-rarity piece and five gold bars; the
        // inspector shows each as held/needed.
        blueprint.materials = new CraftingGUIButton.MaterialNeed[4];
        blueprint.materials[0].material = CraftMaterials.common;
        blueprint.materials[0].amount = 1;
        blueprint.materials[1].material = CraftMaterials.goldbar;
        blueprint.materials[1].amount = 5;
        InventoryManager im = InventoryManager.instance;
        im.AddItem("a30armor_c", ItemCategory.equip, -1);
        im.AddItem("goldbar", ItemCategory.material, 3);
        bs.OpenCrafting();
        // In this setup OpenCrafting shows the tier-2 blueprints and leaves tier 3 hidden.
        Assert.True(bs.tier2[0].activeSelf);
        Assert.False(bs.tier3[0].activeSelf);

        UICamera.Tap(blueprint.gameObject);
        Assert.Equal("1/1", Text(bs.craftingInspector, "materials/1/Label"));
        Assert.Equal("3/5", Text(bs.craftingInspector, "materials/2/Label"));
        Assert.False(Shown(bs.craftingInspector, "BtnCraft"));
        // 3 + 4 = 7 bars covers the 5 needed, and a fresh tap refreshes the inspector so BtnCraft
        // appears.
        im.AddItem("goldbar", ItemCategory.material, 4);
        UICamera.Tap(blueprint.gameObject);
        Assert.True(Shown(bs.craftingInspector, "BtnCraft"));

        // With the equipment inventory flagged full, Craft only shows the full-inventory notice
        // and takes no gold.
        im.equipmentFull = true;
        bs.Craft();
        Assert.True(MainMenu.instance.invFullNotif.gameObject.activeSelf);
        Assert.Equal(100000, Gold());
        im.equipmentFull = false;
        bs.Craft();
        // Crafting takes 2,000 gold, 5 of the 7 bars (2 left) and the common armor, so the new
        // rare armor is the only stored piece.
        Hammer(bs.anvil);
        Assert.Equal("a30armor_r", Text(bs.anvil, "icon/Label"));
        Assert.Equal(98000, Gold());
        Assert.Equal(2, Amount("goldbar"));
        Assert.Equal("a30armor_r", Stored(0).id);
        Assert.Single(im.equipmentData);
        Assert.Equal(1, GameDataManager.instance.stat_craft);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AJewelGoesIntoSocketAGivesItsOptionAndIsUsedUp()
    {
        BlacksmithMenu bs = Smith();
        InventoryManager.instance.AddItem("a30glove_e", ItemCategory.equip, -1);
        InventoryManager.instance.AddItem("jewel_courage_c", ItemCategory.material, 2);
        bs.OpenSocketing();
        Tap(bs, 0);
        Assert.Equal("[888888]empty socket slot", Text(bs.socketingInspector, "1/value"));
        bs.SelectSlotA();
        // Jewel 2, the rare courage jewel, is not held, so the socket button stays hidden; Jewel
        // 1, the common one, turns the button on.
        UICamera.Tap(bs.socketingWindow.Find("Jewels/Jewel 2").gameObject);
        Assert.False(bs.socketBtn.activeSelf);
        UICamera.Tap(bs.socketingWindow.Find("Jewels/Jewel 1").gameObject);
        Assert.Equal("[ffffff]jewel_courage_c", Text(bs.socketingWindow, "Info/name"));
        Assert.True(bs.socketBtn.activeSelf);

        // Confirming closes the jewel window and takes one jewel at once (2 to 1); the socket is
        // checked in the stored data only after the 1 s run.
        bs.ConfirmSocket();
        Assert.False(bs.socketingWindow.gameObject.activeSelf);
        Assert.Equal(1, Amount("jewel_courage_c"));
        Host.Run(1f);
        Equipment e = Stored(0);
        // Any of the three courage options can come out, so the label is checked against
        // OptionLabel for whatever option and value were stored.
        Assert.Contains(e.socket1.option, new[] { Options.Burst, Options.Conserve, Options.Recharge });
        Assert.Equal(Options.None, e.socket2.option);
        Assert.Equal(bs.playerEquipReference.OptionLabel(e.socket1.option, e.socket1.value), Text(bs.socketingInspector, "1/value"));
        Assert.Equal("1", Text(bs.socketingWindow, "Jewels/Jewel 1/amount"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ARelicRisesWithASureCatalystAndAWeakCatalystIsUsedUpToo()
    {
        BlacksmithMenu bs = Smith();
        InventoryManager im = InventoryManager.instance;
        // Two equal epic level-60 weapons: slot 0 is the relic and slot 1 the catalyst, with the
        // common armor in slot 2.
        im.AddItem("a60weapon_e", ItemCategory.equip, 199);
        im.AddItem("a60weapon_e", ItemCategory.equip, 199);
        im.AddItem("a30armor_c", ItemCategory.equip, -1);
        Equipment before = Stored(0);
        bs.OpenTranscendence();
        Tap(bs, 0);
        Assert.True(Shown(bs.upgradeInspector, "BtnProceed"));
        bs.SelectCatalyst();
        Tap(bs, 1);
        // At 110 % the rise is sure; the catalyst weapon is used up, leaving the relic and the
        // armor.
        Assert.Equal("Success Rate : 110%", Text(bs.upgradeInspector, "transcendInfo/rate"));
        bs.Transcend();
        Host.Run(9f);
        Equipment after = Stored(0);
        // The relic goes to +21 and its first sub option rises; the anvil's result panel shows
        // both.
        Assert.Equal(21, after.enhanceLevel);
        Assert.True(after.subOption1.value > before.subOption1.value);
        Assert.Equal("+21", Text(bs.anvil, "FrontPanel/Transcend/Result/enhance"));
        Assert.Equal(bs.playerEquipReference.OptionLabel(after.subOption1.option, after.subOption1.value), Text(bs.anvil, "FrontPanel/Transcend/Result/optA"));
        Assert.Equal(2, im.equipmentData.Count);
        Assert.True(bs.anvil.closeBtn.activeSelf);

        // On the second try the common armor, now in slot 1, is the catalyst, at only 21 %.
        bs.anvil.Close();
        Tap(bs, 0);
        bs.SelectCatalyst();
        Tap(bs, 1);
        Assert.Equal("Success Rate : 21%", Text(bs.upgradeInspector, "transcendInfo/rate"));
        Random.InitState(1); // a failed roll, then a degrade
        bs.Transcend();
        Host.Run(9f);
        // The failed roll drops the relic from 21 to 20, and the weak catalyst is used up too,
        // leaving only the relic.
        Assert.Equal(20, Stored(0).enhanceLevel);
        Assert.Single(im.equipmentData);
        Assert.Empty(Host.Errors);
    }
}
