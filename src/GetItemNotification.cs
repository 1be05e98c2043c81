using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reward popup. AddItem grants the reward and lists it; Show opens the popup with every item
/// added since it last opened. A costume is granted by its caller, so it is only listed.
/// </summary>
public class GetItemNotification : MonoBehaviour {

	public static GetItemNotification instance;

	public GameObject popup;
	public GameObject prizeBoxPart; //shown when the rewards come from the prize box
	public UILabel itemsLabel;

	List<string> lines = new List<string>();

	void Awake()
	{
		instance = this;
	}

	public void AddItem(string id, string name, int amount, ItemCategory category)
	{
		switch (id)
		{
		case "gold":
			GameDataManager.instance.AddGold(amount);
			break;
		case "ruby":
			GameDataManager.instance.AddRuby(amount);
			break;
		case "costume":
			break;
		default:
			InventoryManager.instance.AddItem(id, category, amount);
			if (string.IsNullOrEmpty(name) && category == ItemCategory.material)
			{
				name = InventoryManager.instance.materialDatabase.GetItem(id).m_name;
			}
			break;
		}
		lines.Add(name + " x" + amount);
	}

	public void Show(bool fromPrizeBox)
	{
		itemsLabel.text = string.Join("\n", lines);
		lines.Clear();
		prizeBoxPart.SetActive(fromPrizeBox);
		popup.SetActive(true);
	}

	void OnClick()
	{
		popup.SetActive(false);
	}
}
