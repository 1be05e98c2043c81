using UnityEngine;

/// <summary>
/// Item definition asset; the same object keeps the live stock amount, and the whole object is
/// serialized to JSON for saving.
/// </summary>
[CreateAssetMenu(fileName = "Equipment", menuName = "Inventory/Item", order = 1)]
public class Item : ScriptableObject {
	
	public string id; //this item unique ID
	public string m_name; //this item name
	public int amount; //amount count this item exist on stock
	public ItemType type; //item type

	[TextArea()]
	public string description; //item description

	/// <summary>
	/// AddItem rejects any addition that would take the amount past this limit.
	/// </summary>
	public int stack; //limit how many item can be stocked

	public float value; //item value
	public bool percentValue; //if value in percent format?
	public float cooldown; //time needed to reuse this consumable

	public int sellPrice; //this item price

	public string GetJsonData(){
		return JsonUtility.ToJson(this);
	}
}
