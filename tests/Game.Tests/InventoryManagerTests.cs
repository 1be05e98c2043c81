/*
 * Checks InventoryManager's stacking, stack and equipment limits, its delayed saving and its
 * survival across scene loads. LoadTitle registers a 'title' scene that builds the manager with a
 * one-sword equipment sheet and one-item material and consume databases, loads it, runs a frame
 * and returns the singleton. Saved entries are JSON strings, which Amount parses into a fresh Item
 * to read the amount.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InventoryManagerTests
{
    static InventoryManager LoadTitle()
    {
        Host.Scenes["title"] = () =>
        {
            InventoryManager im = new GameObject("InventoryManager").AddComponent<InventoryManager>();
            Equipment sword = ScriptableObject.CreateInstance<Equipment>();
            sword.id = "sword";
            sword.type = EquipmentType.weapon;
            sword.levelReq = 1;
            sword.mainOption1 = new EquipmentOption { option = Options.ATK, value = 20f };
            im.equipmentSheet = ScriptableObject.CreateInstance<EquipmentSheet>();
            im.equipmentSheet.equipments = new List<Equipment> { sword };
            im.equipDatabase = Host.MakePrefab("EquipmentDatabase").AddComponent<EquipmentDatabase>();
            im.materialDatabase = Database("MaterialDatabase", "ironbar");
            im.consumeDatabase = Database("ConsumeDatabase", "medred");
        };
        Host.LoadScene("title");
        Host.Frame();
        // Returns the singleton rather than the object the scene built, so a manager left from an
        // earlier load is what the caller gets.
        return InventoryManager.instance;
    }

    static ItemDatabase Database(string name, string id)
    {
        Item item = ScriptableObject.CreateInstance<Item>();
        item.id = id;
        // Every database item stacks to 10 per entry.
        item.stack = 10;
        ItemDatabase db = Host.MakePrefab(name).AddComponent<ItemDatabase>();
        db.database = new List<Item> { item };
        return db;
    }

    static int Amount(string json)
    {
        Item item = ScriptableObject.CreateInstance<Item>();
        JsonUtility.FromJsonOverwrite(json, item);
        return item.amount;
    }

    [Fact]
    public void AddingAnItemAgainStacksIntoItsEntry()
    {
        Host.Reset();
        InventoryManager im = LoadTitle();

        im.AddItem("ironbar", ItemCategory.material, 3);
        // 3 + 4 = 7, kept in one entry rather than two.
        im.AddItem("ironbar", ItemCategory.material, 4);
        im.AddItem("medred", ItemCategory.consume, 2);

        Assert.Equal(7, Amount(Assert.Single(im.materialData)));
        Assert.Equal(2, Amount(Assert.Single(im.consumeData)));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnAdditionPastTheStackLimitIsRefused()
    {
        Host.Reset();
        InventoryManager im = LoadTitle();

        im.AddItem("medred", ItemCategory.consume, 8);
        // 8 + 3 = 11 would exceed the stack of 10, so the second call adds nothing.
        im.AddItem("medred", ItemCategory.consume, 3);

        Assert.Equal(8, Amount(Assert.Single(im.consumeData)));
    }

    [Fact]
    public void EquipmentStopsAtSixtyPiecesUntilOneIsRemoved()
    {
        Host.Reset();
        InventoryManager im = LoadTitle();

        for (int i = 0; i < 61; i++)
        {
            im.AddItem("sword", ItemCategory.equip, -1);
        }
        // The 61st addition is refused at 60 pieces.
        Assert.Equal(60, im.equipmentData.Count);

        // Removing one frees a place, so one more fits and the count is 60 again.
        im.RemoveAt(0, ItemCategory.equip);
        im.AddItem("sword", ItemCategory.equip, -1);
        Assert.Equal(60, im.equipmentData.Count);
    }

    [Fact]
    public void TheInventoryIsSavedTwoSecondsAfterTheLastChangeAndLoadedBack()
    {
        Host.Reset();
        InventoryManager im = LoadTitle();

        im.AddItem("ironbar", ItemCategory.material, 3);
        Host.Run(1.5f);
        im.AddItem("medred", ItemCategory.consume, 2);
        // The save waits 2 seconds from the last change: 1.9 after the second add is too early,
        // though 3.4 have passed since the first.
        Host.Run(1.9f);
        Assert.False(PlayerPrefs.HasKey("inventory"));

        // 0.2 more makes 2.1 since the last change, so the key is written now.
        Host.Run(0.2f);
        string saved = PlayerPrefs.GetString("inventory");
        Host.Reset();
        // The saved string is written back after Reset and before the scene is loaded again.
        PlayerPrefs.SetString("inventory", saved);
        im = LoadTitle();
        Assert.Equal(3, Amount(Assert.Single(im.materialData)));
        Assert.Equal(2, im.consumeDatabase.GetItem("medred").amount);
    }

    [Fact]
    public void TheSceneLoadedAgainKeepsTheLiveAmountsOfTheSharedDatabases()
    {
        Host.Reset();
        InventoryManager im = LoadTitle();
        im.AddItem("ironbar", ItemCategory.material, 3);
        // The 2.1 run lets the 3 be saved; the later 4 stays unsaved, making the live amount 7.
        Host.Run(2.1f);
        im.AddItem("ironbar", ItemCategory.material, 4);
        ItemDatabase materials = im.materialDatabase;
        Host.Scenes["title"] = () =>
        {
            GameObject copy = new GameObject("InventoryManager");
            // The second manager is configured while inactive and shares the first one's material
            // database.
            copy.SetActive(false);
            copy.AddComponent<InventoryManager>().materialDatabase = materials;
            copy.SetActive(true);
        };
        Host.LoadScene("title");
        Host.Frame();

        // The first manager stays the instance and keeps the live 7, not the 3 last saved.
        Assert.Same(im, InventoryManager.instance);
        Assert.Equal(7, materials.GetItem("ironbar").amount);
        Assert.Equal(7, Amount(Assert.Single(im.materialData)));
    }
}
