using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu's inventory window. Its consumable view is a list of items read from the JSON strings
/// in InventoryManager, in the same order, so a view index is also an index into the stored list.
/// </summary>
public class InventoryGUI : MonoBehaviour {

	List<Item> consume = new List<Item>();

	// One flag per ItemCategory; false once the stored list has changed, so the view of that
	// category is rebuilt on its next refresh.
	bool[] sorted = new bool[3];

	Item inspected;
	int inspectedIndex;
	// Index of the item last looked up by returnItemById.
	int foundIndex;

	Item slotItem;
	ConsumeSlot slotInspected;

	public Item GetInspectedItem()
	{
		return inspected;
	}

	/// <summary>
	/// Returns the consumable with this id, or null when none is held; its index is kept for
	/// DeleteByFoundId and ChangeFoundConsumableData.
	/// </summary>
	public Item returnItemById(string id)
	{
		RefreshConsume();
		foundIndex = consume.FindIndex(x => x.id == id);
		return foundIndex < 0 ? null : consume[foundIndex];
	}

	public void ChangeConsumableData(string json)
	{
		ChangeConsumeAt(inspectedIndex, json);
	}

	public void ChangeFoundConsumableData(string json)
	{
		ChangeConsumeAt(foundIndex, json);
	}

	/// <summary>
	/// Writes the entry back and sets the database amount to match, as ReduceConsume does.
	/// </summary>
	void ChangeConsumeAt(int index, string json)
	{
		Item e = ScriptableObject.CreateInstance<Item>();
		JsonUtility.FromJsonOverwrite(json, e);
		InventoryManager.instance.ChangeDataAt(index, json, ItemCategory.consume);
		InventoryManager.instance.consumeDatabase.SetSavedValue(e.id, e.amount);
	}

	public void DeleteItem(ItemCategory cat)
	{
		DeleteAt(inspectedIndex, cat);
		inspected = null;
	}

	public void DeleteByFoundId(ItemCategory cat)
	{
		DeleteAt(foundIndex, cat);
	}

	/// <summary>
	/// The removal shifts later indices, so the id map is rebuilt by the next RefreshConsume.
	/// </summary>
	void DeleteAt(int index, ItemCategory cat)
	{
		if (cat == ItemCategory.consume)
		{
			InventoryManager.instance.DeleteConsumable(consume[index].id);
		}
		InventoryManager.instance.RemoveAt(index, cat);
	}

	/// <summary>
	/// Inspects the item held in a consumable slot; the inventory selection is dropped so the next
	/// slot click does not assign anything.
	/// </summary>
	public void InspectBringConsume(Item e, ConsumeSlot slot)
	{
		inspected = null;
		slotItem = e;
		slotInspected = slot;
	}

	public void RefreshConsume()
	{
		if (sorted[(int)ItemCategory.consume]) return;

		consume.Clear();
		foreach (string json in InventoryManager.instance.consumeData)
		{
			Item e = ScriptableObject.CreateInstance<Item>();
			JsonUtility.FromJsonOverwrite(json, e);
			consume.Add(e);
		}
		InventoryManager.instance.RefactorConsumable(consume);
		sorted[(int)ItemCategory.consume] = true;
	}

	public void SetSortFalse(ItemCategory cat)
	{
		sorted[(int)cat] = false;
	}
}
