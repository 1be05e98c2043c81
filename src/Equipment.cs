using UnityEngine;

/// <summary>
/// Gear piece definition asset; each owned piece is this object serialized to JSON, so the field
/// names are the inventory's save format.
/// </summary>
[CreateAssetMenu(fileName = "Equipment", menuName = "Inventory/Equipment", order = 2)]
public class Equipment : ScriptableObject {

	public string id; //this equipment unique ID
	public string m_name; //this equipment name

	[TextArea()]
	public string description; //equipment description

	public EquipmentType type; //gear part
	public Rarity rarity; //common one sub option, rare two, epic three
	public int levelReq; //required level
	public int enhanceLevel; //enhancement level

	public EquipmentOption mainOption1;
	public EquipmentOption mainOption2;
	public EquipmentOption subOption1;
	public EquipmentOption subOption2;
	public EquipmentOption subOption3;
	public EquipmentOption socket1;
	public EquipmentOption socket2;

	public int sellPrice; //this equipment price

	public string GetJsonData(){
		return JsonUtility.ToJson(this);
	}
}
