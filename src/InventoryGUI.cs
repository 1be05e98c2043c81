using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu's inventory window: a grid of slot buttons showing one category at a time and a
/// viewer for the item tapped. Each view is a list of items read from the JSON strings in
/// InventoryManager, in the same order, so a view index is also an index into the stored list.
/// </summary>
public class InventoryGUI : MonoBehaviour {

	public InventoryGUIButton[] slots = new InventoryGUIButton[0];
	public GameObject viewer;
	public UISprite icon;
	public UILabel nameLabel;
	public UILabel descLabel;
	public UILabel optionLabel;
	public GameObject equipButton;
	public GameObject sellButton;
	public InventorySeller seller;
	public PlayerEquip playerEquip;

	public List<Equipment> eq = new List<Equipment>();
	List<Item> mat = new List<Item>();
	List<Item> consume = new List<Item>();

	// One flag per ItemCategory; false once the stored list has changed, so the view of that
	// category is rebuilt on its next refresh.
	bool[] sorted = new bool[3];
	ItemCategory tab;

	Item inspected;
	Equipment inspectedEquip;
	ItemCategory inspectedCat;
	int inspectedIndex;
	// Index of the item last looked up by returnItemById.
	int foundIndex;

	void OnEnable()
	{
		ShowTab(tab);
	}

	public void ShowEquipment()
	{
		ShowTab(ItemCategory.equip);
	}

	public void ShowMaterial()
	{
		ShowTab(ItemCategory.material);
	}

	public void ShowConsume()
	{
		ShowTab(ItemCategory.consume);
	}

	void ShowTab(ItemCategory cat)
	{
		tab = cat;
		SetSortFalse(cat);
		Refresh(cat);
	}

	void Refresh(ItemCategory cat)
	{
		if (cat == ItemCategory.equip) RefreshEquipment();
		else if (cat == ItemCategory.material) RefreshMaterial();
		else RefreshConsume();
	}

	/// <summary>
	/// Fills the grid when cat is the category shown; slots past the end of the list are emptied.
	/// </summary>
	void Draw(ItemCategory cat)
	{
		if (cat != tab) return;
		List<Item> items = cat == ItemCategory.material ? mat : consume;
		for (int i = 0; i < slots.Length; i++)
		{
			string id = null, label = string.Empty;
			if (cat == ItemCategory.equip && i < eq.Count)
			{
				id = eq[i].id;
				label = "+" + eq[i].enhanceLevel;
			}
			else if (cat != ItemCategory.equip && i < items.Count)
			{
				id = items[i].id;
				label = items[i].amount.ToString();
			}
			slots[i].AssignValue(id, label);
		}
	}

	public void Inspect(int index)
	{
		inspectedIndex = index;
		inspectedCat = tab;
		inspectedEquip = null;
		inspected = null;
		sellButton.SetActive(true);
		if (tab != ItemCategory.equip)
		{
			ShowItem(inspected = (tab == ItemCategory.material ? mat : consume)[index]);
			return;
		}

		Equipment e = inspectedEquip = eq[index];
		viewer.SetActive(true);
		equipButton.SetActive(true);
		icon.spriteName = e.id;
		nameLabel.text = e.m_name + " +" + e.enhanceLevel;
		descLabel.text = e.description;
		// Main options are shown with the enhancement applied, the others as stored.
		EquipmentOption main1 = e.mainOption1, main2 = e.mainOption2;
		main1.value = InventoryManager.GetEnhancedValue(main1.value, e.enhanceLevel);
		main2.value = InventoryManager.GetEnhancedValue(main2.value, e.enhanceLevel);
		string text = "Level " + e.levelReq;
		foreach (EquipmentOption o in new EquipmentOption[] { main1, main2, e.subOption1, e.subOption2, e.subOption3, e.socket1, e.socket2 })
		{
			if (o.option != Options.None) text += "\n" + playerEquip.OptionLabel(o.option, o.value);
		}
		optionLabel.text = text;
	}

	void ShowItem(Item e)
	{
		viewer.SetActive(true);
		equipButton.SetActive(false);
		icon.spriteName = e.id;
		nameLabel.text = e.m_name;
		descLabel.text = e.description;
		optionLabel.text = "x" + e.amount;
	}

	public void CloseViewer()
	{
		viewer.SetActive(false);
		inspected = null;
		inspectedEquip = null;
	}

	/// <summary>
	/// Only a consumable picked in the grid counts, so a quick slot click assigns nothing else.
	/// </summary>
	public Item GetInspectedItem()
	{
		return inspectedCat == ItemCategory.consume ? inspected : null;
	}

	/// <summary>
	/// Wears the inspected piece; the piece worn before goes back to the inventory unless it is
	/// the placeholder of an empty slot (level requirement 1). The hero must have the level the
	/// piece requires, and a weapon is made for one hero: its id starts with the hero's initial
	/// ("a30weapon_r" is Alaster's).
	/// </summary>
	public void Equip()
	{
		Equipment e = inspectedEquip;
		PlayerAttributes hero = playerEquip.source;
		if (hero.level < e.levelReq) return;
		if (e.type == EquipmentType.weapon && e.id[0] != hero.character.ToString().ToLower()[0]) return;

		InventoryManager.instance.RemoveAt(inspectedIndex, ItemCategory.equip);
		Equipment old = playerEquip.ChangeEquip(e.type, e);
		if (old.levelReq != 1) InventoryManager.instance.ReturnEquipToInventory(old);
		playerEquip.Save();
		CloseViewer();
		RefreshEquipment();
	}

	/// <summary>
	/// Opens the seller for the inspected stack; a gear piece is one.
	/// </summary>
	public void Sell()
	{
		if (inspectedCat == ItemCategory.equip) seller.Sell(this, 1, inspectedEquip.sellPrice);
		else seller.Sell(this, inspected.amount, inspected.sellPrice);
	}

	/// <summary>
	/// Pays sellPrice times amount in gold and takes the items out; a whole stack is deleted.
	/// </summary>
	public void InvSellerConfirm(int amount)
	{
		InventoryManager im = InventoryManager.instance;
		if (inspectedCat == ItemCategory.equip)
		{
			GameDataManager.instance.AddGold(inspectedEquip.sellPrice * amount);
			im.RemoveAt(inspectedIndex, ItemCategory.equip);
		}
		else
		{
			GameDataManager.instance.AddGold(inspected.sellPrice * amount);
			if (amount >= inspected.amount) DeleteByIndex(inspectedIndex, inspectedCat);
			else if (inspectedCat == ItemCategory.material) im.ReduceMaterial(inspected.id, amount);
			else im.ReduceConsume(inspected.id, amount);
		}
		CloseViewer();
		Refresh(tab);
	}

	public List<Equipment> GetEquipList()
	{
		RefreshEquipment();
		return eq;
	}

	public Equipment returnEquipById(string id)
	{
		RefreshEquipment();
		return eq.Find(x => x.id == id);
	}

	public Item returnMaterialById(string id)
	{
		RefreshMaterial();
		return mat.Find(x => x.id == id);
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

	public int FindIndexById(string id, ItemCategory cat)
	{
		Refresh(cat);
		if (cat == ItemCategory.equip) return eq.FindIndex(x => x.id == id);
		return (cat == ItemCategory.material ? mat : consume).FindIndex(x => x.id == id);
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
		DeleteByIndex(inspectedIndex, cat);
		inspected = null;
	}

	public void DeleteByFoundId(ItemCategory cat)
	{
		DeleteByIndex(foundIndex, cat);
	}

	public void DeleteMaterialByKey(string key)
	{
		DeleteByIndex(FindIndexById(key, ItemCategory.material), ItemCategory.material);
	}

	/// <summary>
	/// The removal shifts later indices, so the id map is rebuilt by the next refresh.
	/// </summary>
	public void DeleteByIndex(int index, ItemCategory cat)
	{
		if (cat == ItemCategory.consume)
		{
			InventoryManager.instance.DeleteConsumable(consume[index].id);
		}
		else if (cat == ItemCategory.material)
		{
			InventoryManager.instance.DeleteMaterial(mat[index].id);
		}
		InventoryManager.instance.RemoveAt(index, cat);
	}

	/// <summary>
	/// The view is refreshed first so the material id map matches the stored list.
	/// </summary>
	public void AddMaterial(string key, int amount)
	{
		RefreshMaterial();
		InventoryManager.instance.AddItem(key, ItemCategory.material, amount);
	}

	public void HardResetEquipBox()
	{
		SetSortFalse(ItemCategory.equip);
		RefreshEquipment();
	}

	/// <summary>
	/// Inspects the item held in a consumable slot; the inventory selection is dropped so the next
	/// slot click does not assign anything.
	/// </summary>
	public void InspectBringConsume(Item e, ConsumeSlot slot)
	{
		inspected = null;
		inspectedEquip = null;
		ShowItem(e);
		sellButton.SetActive(false);
	}

	public void RefreshEquipment()
	{
		if (sorted[(int)ItemCategory.equip]) return;

		ReadItems(InventoryManager.instance.equipmentData, eq);
		sorted[(int)ItemCategory.equip] = true;
		Draw(ItemCategory.equip);
	}

	public void RefreshMaterial()
	{
		if (sorted[(int)ItemCategory.material]) return;

		ReadItems(InventoryManager.instance.materialData, mat);
		InventoryManager.instance.RefactorMaterial(mat);
		sorted[(int)ItemCategory.material] = true;
		Draw(ItemCategory.material);
	}

	public void RefreshConsume()
	{
		if (sorted[(int)ItemCategory.consume]) return;

		ReadItems(InventoryManager.instance.consumeData, consume);
		InventoryManager.instance.RefactorConsumable(consume);
		sorted[(int)ItemCategory.consume] = true;
		Draw(ItemCategory.consume);
	}

	void ReadItems<T>(List<string> data, List<T> list) where T : ScriptableObject
	{
		list.Clear();
		foreach (string json in data)
		{
			T e = ScriptableObject.CreateInstance<T>();
			JsonUtility.FromJsonOverwrite(json, e);
			list.Add(e);
		}
	}

	public void SetSortFalse(ItemCategory cat)
	{
		sorted[(int)cat] = false;
	}
}
