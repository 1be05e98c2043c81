/*
 * Exercises ItemDatabase in two xUnit facts, each of which resets the host, attaches the component
 * to a new GameObject, gives it a list of Item assets and calls Init before looking items up or
 * writing saved values.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ItemDatabaseTests
{
    static Item MakeItem(string id)
    {
        Item item = ScriptableObject.CreateInstance<Item>();
        item.id = id;
        // A nonzero start amount lets the first fact see Init reset it.
        item.amount = 5;
        return item;
    }

    [Fact]
    public void InitFillsFromTheListOnceAndUnknownIdsThrow()
    {
        Host.Reset();
        ItemDatabase db = new GameObject("db").AddComponent<ItemDatabase>();
        Item potion = MakeItem("medred");
        db.database = new List<Item> { potion };

        db.Init();
        Assert.Same(potion, db.GetItem("medred"));
        // Init zeroes each listed asset's amount, so the 5 set by MakeItem becomes 0.
        Assert.Equal(0, potion.amount);

        // A duplicate id plus a second Init must keep the first asset and must not throw.
        db.database.Add(MakeItem("medred"));
        db.Init();
        Assert.Same(potion, db.GetItem("medred"));
        Assert.Throws<KeyNotFoundException>(() => db.GetItem("nothing"));
    }

    [Fact]
    public void SetSavedValueWritesIntoTheSharedAsset()
    {
        Host.Reset();
        ItemDatabase db = new GameObject("db").AddComponent<ItemDatabase>();
        Item potion = MakeItem("medred");
        db.database = new List<Item> { potion };
        db.Init();

        // The write lands on the asset itself, so the reference the test holds reads 7.
        db.SetSavedValue("medred", 7);

        Assert.Equal(7, potion.amount);
    }
}
