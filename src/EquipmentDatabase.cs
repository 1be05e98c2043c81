using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lookup of equipment assets by id, filled from the equipment sheet.
/// </summary>
public class EquipmentDatabase : MonoBehaviour {

	Dictionary<string, Equipment> dict = new Dictionary<string, Equipment>();

	/// <summary>
	/// Intialization, filling dictionary with the sheet's definitions
	/// </summary>
	public void Init(EquipmentSheet sheet)
	{
		// Init runs only once; a duplicate id in the sheet makes Dictionary.Add throw.
		if(dict.Count > 0) return;

		foreach (Equipment equip in sheet.equipments)
		{
			//add equipment to dictionary, equipment ID as key
			dict.Add(equip.id, equip);
		}
	}

	/// <summary>
	/// Gets the equipment by id; the shared asset itself, so changes on it are seen by every holder
	/// </summary>
	public Equipment GetItem(string key)
	{
		return dict[key];
	}
}
