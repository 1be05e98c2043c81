using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data asset holding every equipment definition; EquipmentDatabase.Init reads it.
/// </summary>
[CreateAssetMenu(fileName = "EquipmentSheet", menuName = "Inventory/EquipmentSheet", order = 3)]
public class EquipmentSheet : ScriptableObject {

	public List<Equipment> equipments;
}
