/*
 * Exercises the menu's inventory window, the hero's equipment panel, the consumable quick slots
 * and the costume viewer through their public calls and UI taps. Data builds the data singletons
 * on one inactive object and activates it once all are wired; Menu puts the main menu and
 * inventory window on top of that, and Hero adds the level 30 Alaster model and the status
 * window's equipment panel. Child finds or creates each object along a path, so the helpers lay
 * out every UI tree by name. The checks read labels, PlayerPrefs and GameDataManager's gold,
 * rubies and saved slots.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    // The T on the object at path under root, making the objects on the way.
    internal static T Child<T>(Component root, string path) where T : Component
    {
        Transform t = root.transform;
        // Walks the path one name at a time, e.g. 'viewer/icon' finds or makes 'viewer' under root
        // and then 'icon' under that.
        foreach (string n in path.Split('/'))
        {
            Transform c = t.Find(n);
            if (c == null)
            {
                c = new GameObject(n).transform;
                c.SetParent(t, false);
            }
            t = c;
        }
        // Reuses the component if the object already has one, otherwise adds it; Child<Transform>
        // therefore just finds or makes the object.
        return t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
    }

    static Equipment Gear(string id, EquipmentType type, int levelReq)
    {
        Equipment e = ScriptableObject.CreateInstance<Equipment>();
        e.id = id;
        e.m_name = id;
        e.type = type;
        e.levelReq = levelReq;
        e.sellPrice = 500;
        // Weapons get ATK 100 and every other type DEF 100; every piece sells for 500.
        e.mainOption1.option = type == EquipmentType.weapon ? Options.ATK : Options.DEF;
        e.mainOption1.value = 100;
        return e;
    }

    static Item Stock(string id, int sellPrice)
    {
        Item i = ScriptableObject.CreateInstance<Item>();
        i.id = i.m_name = id;
        // Stack 99 and a value of 50 with percentValue set; the mission test's heals follow from
        // these.
        i.stack = 99;
        i.value = 50;
        i.percentValue = true;
        i.sellPrice = sellPrice;
        return i;
    }

    // The data singletons as the first scene holds them: GameDataManager, DailyQuest and InventoryManager
    // with its databases (gear, the ironbar material, the redpot potion).
    internal static void Data()
    {
        GameObject go = new GameObject("data");
        // Kept inactive until every component is wired, so none of them wakes with empty fields.
        go.SetActive(false);
        GameDataManager gdm = go.AddComponent<GameDataManager>();
        go.AddComponent<AttributeModifiers>();
        gdm.mainData = go.AddComponent<PlayerAttributes>();
        gdm.consume = go.AddComponent<PlayerConsumable>();
        InventoryManager im = go.AddComponent<InventoryManager>();
        im.equipmentSheet = ScriptableObject.CreateInstance<EquipmentSheet>();
        im.equipmentSheet.equipments = new List<Equipment>
        {
            Gear("aarmor", EquipmentType.armor, 1), Gear("aweapon", EquipmentType.weapon, 1),
            Gear("a30armor_r", EquipmentType.armor, 30), Gear("a40armor_r", EquipmentType.armor, 40),
            Gear("a30weapon_r", EquipmentType.weapon, 30), Gear("a10weapon_r", EquipmentType.weapon, 10),
            Gear("e30weapon_r", EquipmentType.weapon, 30)
        };
        im.equipDatabase = go.AddComponent<EquipmentDatabase>();
        im.materialDatabase = go.AddComponent<ItemDatabase>();
        im.materialDatabase.database = new List<Item> { Stock("ironbar", 10) };
        // Two ItemDatabase components share the object; the manager tells them apart by the
        // references set here.
        im.consumeDatabase = go.AddComponent<ItemDatabase>();
        im.consumeDatabase.database = new List<Item> { Stock("redpot", 20) };
        go.AddComponent<DailyQuest>();
        go.SetActive(true);
    }

    // The menu with its inventory window: a grid of four slot buttons, the viewer and the seller.
    internal static InventoryGUI Menu()
    {
        Data();
        MainMenu menu = new GameObject("menu").AddComponent<MainMenu>();
        menu.invFullNotif = Child<Animator>(menu, "full");
        GameObject go = new GameObject("inventory");
        // The window stays inactive until its slots, viewer and seller are all assigned.
        go.SetActive(false);
        InventoryGUI gui = menu.inventory = go.AddComponent<InventoryGUI>();
        gui.slots = new InventoryGUIButton[4];
        for (int i = 0; i < 4; i++)
        {
            // The first slot creates the scroll and grid parents; later slots reuse them.
            InventoryGUIButton b = gui.slots[i] = Child<InventoryGUIButton>(gui, "scroll/grid/slot (" + i + ")");
            b.gameObject.AddComponent<BoxCollider>();
            Child<UISprite>(b, "icon");
            Child<UILabel>(b, "label");
        }
        gui.viewer = Child<Transform>(gui, "viewer").gameObject;
        gui.icon = Child<UISprite>(gui, "viewer/icon");
        gui.nameLabel = Child<UILabel>(gui, "viewer/name");
        gui.descLabel = Child<UILabel>(gui, "viewer/desc");
        gui.optionLabel = Child<UILabel>(gui, "viewer/options");
        gui.equipButton = Child<Transform>(gui, "viewer/equip").gameObject;
        gui.sellButton = Child<Transform>(gui, "viewer/sell").gameObject;
        gui.seller = Child<InventorySeller>(gui, "seller");
        gui.seller.amountLabel = Child<UILabel>(gui, "seller/amount");
        gui.seller.moneyLabel = Child<UILabel>(gui, "seller/money");
        go.SetActive(true);
        return gui;
    }

    static string SlotLabel(InventoryGUI gui, int i)
    {
        return gui.slots[i].transform.Find("label").GetComponent<UILabel>().text;
    }

    [Fact]
    public void ATappedStackSellsTheChosenAmountForGoldAndLeavesTheSave()
    {
        Host.Reset();
        InventoryGUI gui = Menu();
        // 12 iron bars, each selling for 10 gold.
        InventoryManager.instance.AddItem("ironbar", ItemCategory.material, 12);
        gui.ShowMaterial();
        Host.Frame();
        Assert.Equal("12", SlotLabel(gui, 0));

        Assert.True(UICamera.Tap(gui.slots[0].gameObject));
        Assert.Equal("ironbar", gui.nameLabel.text);
        gui.Sell();
        // Dec10 and then two Add10 end at 12, the amount held, so the seller stops at the stack
        // size.
        gui.seller.Dec10();
        gui.seller.Add10();
        gui.seller.Add10();
        Assert.Equal("12", gui.seller.amountLabel.text);
        gui.seller.Dec1();
        // One Dec1 leaves 11, and 11 × 10 = 110 gold.
        Assert.Equal("110", gui.seller.moneyLabel.text);
        gui.seller.Confirm();

        Assert.Equal(110, GameDataManager.instance.gold);
        // 12 - 11 = 1 left in the slot.
        Assert.Equal("1", SlotLabel(gui, 0));
        UICamera.Tap(gui.slots[0].gameObject);
        gui.Sell();
        gui.seller.Confirm();
        // The last bar adds 10 more, making 120.
        Assert.Equal(120, GameDataManager.instance.gold);
        // Tap returns false once the slot is empty.
        Assert.False(UICamera.Tap(gui.slots[0].gameObject));
        Host.Run(2.1f);
        Assert.Equal("^^", PlayerPrefs.GetString("inventory"));
        Assert.Empty(Host.Errors);
    }

    static GameObject Weapon(string id)
    {
        GameObject p = Host.MakePrefab(id);
        // Each weapon model carries two aura children, glow5 and glow10.
        p.AddComponent<WeaponAura>().auras = new[] { Child<Transform>(p.transform, "glow5").gameObject, Child<Transform>(p.transform, "glow10").gameObject };
        return p;
    }

    // Alaster at level 30 on the menu: his model (GearChanger over the registry, costumes 0 and 2,
    // the weapons with their auras) and the status window's equipment panel.
    internal static PlayerEquip Hero(InventoryGUI gui)
    {
        PlayerPrefs.SetString("selected", "alaster");
        PlayerPrefs.SetString("alaster_attributes", "{\"level\":30}");
        GearChangeManager reg = new GameObject("registry").AddComponent<GearChangeManager>();
        // Costume ids 0 and 2 sit at indexes 0 and 1, so a lookup by id 2 lands on index 1.
        reg.alasterCostume = new[] { new CostumeData { id = 0, mesh_body = new Mesh() }, new CostumeData { id = 2, mesh_body = new Mesh() } };
        reg.alasterWeapon = new[]
        {
            new WeaponData { id = "aweapon" }, new WeaponData { id = "a30weapon_r", prefab1 = Weapon("sword30") },
            new WeaponData { id = "a10weapon_r", prefab1 = Weapon("sword10") }
        };

        GameObject hero = new GameObject("hero");
        hero.SetActive(false);
        hero.AddComponent<PlayerStatus>().enabled = false;
        GearChanger gear = hero.AddComponent<GearChanger>();
        for (int i = 0; i < 3; i++)
        {
            // Three bones; the costume test reads the first one's enabled state.
            hero.AddComponent<DynamicBone>();
        }
        gear.swordHolder = Child<Transform>(hero.transform, "hand");
        gear.hair = Child<SkinnedMeshRenderer>(hero.transform, "hair");
        gear.face = Child<SkinnedMeshRenderer>(hero.transform, "face");
        gear.body = Child<SkinnedMeshRenderer>(hero.transform, "body");
        Child<TweenScale>(hero.transform, "wings");
        gear.wyvernWing = Child<SkinnedMeshRenderer>(hero.transform, "wings/wing");
        gear.alasterCape = Child<Transform>(hero.transform, "cape").gameObject;
        gear.alasterCelesCape = Child<Transform>(hero.transform, "celesCape").gameObject;
        gear.alasterCelesDecor = Child<Transform>(hero.transform, "celesDecor").gameObject;
        hero.SetActive(true);
        MainMenu.instance.charRef = hero.GetComponent<PlayerStatus>();

        PlayerStatusWindow window = MainMenu.instance.statusWindow = new GameObject("status").AddComponent<PlayerStatusWindow>();
        // All six stat fields share one label.
        window.level = window.hp = window.mp = window.damage = window.defense = window.critical = Child<UILabel>(window, "stats");
        window.details = Child<Transform>(window, "details").gameObject;
        window.abilities = Child<Transform>(window, "abilities").gameObject;
        PlayerEquip equip = gui.playerEquip = Child<PlayerEquip>(window, "equip");
        equip.source = GameDataManager.instance.mainData;
        equip.t_armor = Child<UISprite>(equip, "armor");
        equip.t_glove = Child<UISprite>(equip, "glove");
        equip.t_shoes = Child<UISprite>(equip, "shoes");
        equip.t_weapon = Child<UISprite>(equip, "weapon");
        foreach (UISprite s in new[] { equip.t_armor, equip.t_glove, equip.t_shoes, equip.t_weapon })
        {
            Child<UILabel>(s, "Label");
        }
        equip.viewer = Child<Transform>(equip, "viewer");
        foreach (string n in new[] { "name", "level/val", "desc", "mainA", "mainB", "subA", "subB", "subC", "socketA/Label", "socketB/Label" })
        {
            Child<UILabel>(equip.viewer, n);
        }
        Child<UISprite>(equip.viewer, "icon");
        Child<UISprite>(equip.viewer, "socketA/isi");
        Child<UISprite>(equip.viewer, "socketB/isi");
        // The viewer starts hidden, as it is before any piece is inspected.
        equip.viewer.gameObject.SetActive(false);
        equip.transmogInfo = Child<UILabel>(equip, "skin");
        equip.toggleAura = Child<UIToggle>(equip, "aura");
        Host.Frame();
        return equip;
    }

    static int TapAndEquip(InventoryGUI gui, int slot)
    {
        gui.ShowEquipment();
        UICamera.Tap(gui.slots[slot].gameObject);
        gui.Equip();
        // Returns how many pieces remain in the inventory after the equip attempt.
        return InventoryManager.instance.equipmentData.Count;
    }

    [Fact]
    public void WearingAPieceSwapsItWithTheWornOneAndSavesItWithTheHero()
    {
        Host.Reset();
        InventoryGUI gui = Menu();
        PlayerEquip equip = Hero(gui);
        InventoryManager im = InventoryManager.instance;
        im.AddItem("a30armor_r", ItemCategory.equip, -1);
        im.AddItem("a40armor_r", ItemCategory.equip, -1);
        im.AddItem("e30weapon_r", ItemCategory.equip, -1);

        gui.ShowEquipment();
        UICamera.Tap(gui.slots[0].gameObject);
        // Slot 0 holds a30armor_r: level 30 and the DEF 100 that Gear gives armor.
        Assert.StartsWith("Level 30\nDefense + 100", gui.optionLabel.text);
        // 3 pieces drop to 2: the worn piece leaves the list and the starting armor is not added
        // back.
        Assert.Equal(2, TapAndEquip(gui, 0));
        Assert.Equal("a30armor_r", equip.GetArmor().id);
        Assert.Equal(2, TapAndEquip(gui, 0)); // level 40 is above the hero's 30
        Assert.Equal(2, TapAndEquip(gui, 1)); // Edna's weapon
        Assert.Contains("a30armor_r", PlayerPrefs.GetString("alaster_attributes"));

        // With the inventory marked full, the first Unequip is refused and the full notice is
        // shown.
        im.equipmentFull = true;
        equip.InspectArmor();
        equip.Unequip();
        Assert.Equal("a30armor_r", equip.GetArmor().id);
        Assert.True(MainMenu.instance.invFullNotif.gameObject.activeSelf);
        im.equipmentFull = false;
        equip.Unequip();
        Assert.Equal("aarmor", equip.GetArmor().id);
        // Back to 3 once the armor returns to the list.
        Assert.Equal(3, im.equipmentData.Count);
        Assert.DoesNotContain("a30armor_r", PlayerPrefs.GetString("alaster_attributes"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AWornWeaponShowsOnTheHeroWithItsAuraTheSkinCanGoAndTheAuraHide()
    {
        Host.Reset();
        InventoryGUI gui = Menu();
        PlayerEquip equip = Hero(gui);
        Transform hand = MainMenu.instance.charRef.GetComponent<GearChanger>().swordHolder;
        Assert.Equal(0, hand.childCount);
        InventoryManager.instance.AddItem("a30weapon_r", ItemCategory.equip, 99);

        TapAndEquip(gui, 0);
        Host.Frame();
        // The worn weapon's model is cloned under the hand.
        Assert.Equal("sword30(Clone)", hand.GetChild(0).name);
        Assert.True(hand.GetChild(0).Find("glow10").gameObject.activeSelf);
        Assert.False(hand.GetChild(0).Find("glow5").gameObject.activeSelf);

        // Hiding the aura is saved as hideAura 1 and turns glow10 off at once.
        equip.ToggleAura();
        Assert.Equal(1, PlayerPrefs.GetInt("hideAura"));
        Assert.False(hand.GetChild(0).Find("glow10").gameObject.activeSelf);

        // The skin is set through PlayerPrefs and applied by SetWeapon.
        PlayerPrefs.SetString("transmog_alaster", "a10weapon_r");
        MainMenu.instance.charRef.GetComponent<GearChanger>().SetWeapon();
        Host.Frame();
        equip.InspectWeapon();
        Assert.Equal("Skin : a10weapon_r", equip.transmogInfo.text);
        Assert.Equal("sword10(Clone)", hand.GetChild(0).name);
        equip.RemoveTransmog();
        Host.Frame();
        Assert.Equal("sword30(Clone)", hand.GetChild(0).name);
        // The aura stays hidden when the weapon's own model comes back.
        Assert.False(hand.GetChild(0).Find("glow10").gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    static ConsumableGUIButton QuickSlot(ConsumeSlot slot, SceneState scene)
    {
        // Each quick slot is a tappable button with icon, Label and fx children.
        ConsumableGUIButton b = new GameObject("slot" + slot).AddComponent<ConsumableGUIButton>();
        b.slot = slot;
        b.scene = scene;
        b.gameObject.AddComponent<BoxCollider>();
        Child<UISprite>(b, "icon");
        Child<UILabel>(b, "Label");
        Child<Transform>(b, "fx");
        return b;
    }

    static string Count(ConsumableGUIButton b)
    {
        return Child<UILabel>(b, "Label").text;
    }

    // The stock a quick slot starts with, as the last mission left it.
    static void SavedSlot(int amount)
    {
        GameDataManager.instance.consume.ChangeItem(ConsumeSlot.A, InventoryManager.instance.consumeDatabase.GetItem("redpot"), amount);
    }

    [Fact]
    public void AQuickSlotTakesUpToFivePotionsFromTheInventoryIsRestockedAndEmptied()
    {
        Host.Reset();
        InventoryGUI gui = Menu();
        InventoryManager.instance.AddItem("redpot", ItemCategory.consume, 12);
        SavedSlot(2);
        ConsumableGUIButton a = QuickSlot(ConsumeSlot.A, SceneState.menu), b = QuickSlot(ConsumeSlot.B, SceneState.menu);
        gui.ShowConsume();
        Host.Frame();
        Assert.Equal("2", Count(a));

        // Restock fills slot A from 2 to 5, taking 3 of the 12 and leaving 9.
        a.Restock();
        Assert.Equal("5", Count(a));
        Assert.Equal("9", SlotLabel(gui, 0));
        // Emptying the slot gives its 5 back: 9 + 5 = 14.
        a.RemoveSelected();
        Assert.Equal("", Count(a));
        Assert.Equal("14", SlotLabel(gui, 0));
        // Tapping the potion stack and then slot B fills B with 5, leaving 9 again.
        UICamera.Tap(gui.slots[0].gameObject);
        UICamera.Tap(b.gameObject);

        Assert.Equal("5", Count(b));
        Assert.Equal("9", SlotLabel(gui, 0));
        PlayerConsumable saved = GameDataManager.instance.LoadConsumableData();
        // The saved consumables show A empty and B holding 5 potions.
        Assert.Equal(0, saved.amountA);
        Assert.Equal("redpot", saved.slotB.id);
        Assert.Equal(5, saved.amountB);
        Host.Run(2.1f);
        // After the 2-second save delay the inventory record carries 9.
        Assert.Contains("\"amount\":9", PlayerPrefs.GetString("inventory"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void InAMissionAPressDrinksOneWithItsCooldownAndTheSlotIsRestockedAfter()
    {
        // EnemyTests.Stage provides the mission scene and hero; Data adds the data singletons to
        // it.
        EnemyTests.Stage();
        Data();
        InventoryManager.instance.AddItem("redpot", ItemCategory.consume, 10);
        SavedSlot(3);
        ConsumableGUIButton a = QuickSlot(ConsumeSlot.A, SceneState.mission);
        Host.Frame();
        ActivePlayer.instance.GetComponent<PlayerHealth>().TakeSpecialDmg(800);

        UICamera.Tap(a.gameObject);
        // With value 50 and percentValue, 700 and then 1000 match 500 per drink on a 1000 maximum:
        // 200 + 500 = 700, and 700 + 500 is held at 1000.
        Assert.Equal(700, EnemyTests.HeroHp());
        // A second tap straight away is refused, so the count stays at 2.
        UICamera.Tap(a.gameObject);
        Assert.Equal("2", Count(a));
        // After 0.5 the next tap drinks, leaving 1 of the saved 3.
        Host.Run(0.5f);
        UICamera.Tap(a.gameObject);
        Assert.Equal(1000, EnemyTests.HeroHp());
        Assert.Equal(1, GameDataManager.instance.LoadConsumableData().amountA);

        // Restocking after the mission refills the slot to 5 from the inventory: 4 taken, 10 - 4 =
        // 6 left.
        a.AfterClearRestock();
        Assert.Equal(5, GameDataManager.instance.LoadConsumableData().amountA);
        Assert.Equal(6, InventoryManager.instance.consumeDatabase.GetItem("redpot").amount);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void InAMissionACleanserFromSlotBMakesTheHeroImmune()
    {
        EnemyTests.Stage();
        Data();
        Item cleanser = Stock("cleanser", 20);
        cleanser.type = ItemType.cleanser;
        GameDataManager.instance.consume.ChangeItem(ConsumeSlot.B, cleanser, 1);
        PlayerHealth health = ActivePlayer.instance.GetComponent<PlayerHealth>();
        health.immuneFx = Host.MakePrefab("immune");
        health.immuneFx.AddComponent<FollowObject>();
        health.gameObject.AddComponent<CharacterControl>();
        ConsumableGUIButton b = QuickSlot(ConsumeSlot.B, SceneState.mission);
        Host.Frame();

        UICamera.Tap(b.gameObject);
        Assert.True(health.immune);
        // Slot B's single cleanser is used up.
        Assert.Equal(0, GameDataManager.instance.LoadConsumableData().amountB);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheWornCostumeIsPutOnTheHeroAndBrowsingBackToNoneTakesItsCapeOff()
    {
        Host.Reset();
        // 2 is a costume id, found at index 1 of the registry.
        PlayerPrefs.SetInt("costume_alaster", 2);
        Hero(Menu());
        GearChanger gear = MainMenu.instance.charRef.GetComponent<GearChanger>();
        CostumeData[] costumes = GearChangeManager.instance.alasterCostume;

        Assert.Same(costumes[1].mesh_body, gear.body.sharedMesh);
        Assert.True(gear.alasterCape.activeSelf);
        Assert.True(gear.GetComponent<DynamicBone>().enabled);
        // Id 0 is the costume worn without the cape.
        gear.ChangeCostumeById(0);
        Assert.Same(costumes[0].mesh_body, gear.body.sharedMesh);
        Assert.False(gear.alasterCape.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ACostumeBoughtForRubiesIsOwnedAndWornOnceSelected()
    {
        Host.Reset();
        CostumeSelector cs = ShopTests.Costumes();
        MainMenu.instance.costumeViewer = cs.gameObject;
        MainMenu.instance.gameObject.AddComponent<BackFunction>();
        GameDataManager.instance.ruby = 99;
        GearChanger gear = MainMenu.instance.charRef.GetComponent<GearChanger>();

        cs.OpenViewer();
        cs.Next();
        cs.Next();
        // The costume two steps on costs 100 rubies, more than the 99 held, so Buy leaves it
        // locked and the rubies untouched.
        Assert.Equal("100 Ruby", cs.priceRuby.text);
        cs.Buy();
        Assert.True(cs.locked.activeSelf);
        Assert.Equal(99, GameDataManager.instance.ruby);
        cs.Previous();
        cs.Buy();
        // One step back the purchase goes through, spending 99 - 24 = 75 rubies.
        Assert.Equal(24, GameDataManager.instance.ruby);
        // Ownership is saved per costume, here under costume_alaster_1.
        Assert.Equal(1, PlayerPrefs.GetInt("costume_alaster_1"));
        Assert.True(cs.unlocked.activeSelf);

        // Select wears the costume, saves 1 as the worn choice and closes the viewer.
        cs.Select();
        Assert.Equal(1, PlayerPrefs.GetInt("costume_alaster"));
        Assert.Same(GearChangeManager.instance.alasterCostume[1].mesh_body, gear.body.sharedMesh);
        Assert.False(cs.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
