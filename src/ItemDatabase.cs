using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lookup of item assets by id; the amount on each asset is the current stock amount.
/// </summary>
public class ItemDatabase : MonoBehaviour {

	public List<Item> database;

	Dictionary<string, Item> dict = new Dictionary<string, Item>();

	/// <summary>
	/// Intialization, filling dictionary with fixed value form database
	/// </summary>
	public void Init()
	{
		// Init runs only once; a duplicate id in the list makes Dictionary.Add throw.
		if(dict.Count > 0) return;

		foreach (Item item in database)
		{
			item.amount = 0;
			//add item to dictionary, item ID as key
			dict.Add(item.id, item);
		}
	}

	/// <summary>
	/// Gets the item by item id
	/// </summary>
	/// <returns>The item result</returns>
	/// <param name="key">Item ID</param>
	public Item GetItem(string key)
	{
		// An unknown id throws KeyNotFoundException rather than returning null.
		return dict[key];
	}

	/// <summary>
	/// Resets the amount of all item data to 0
	/// </summary>
	public void ResetAmountData()
	{
		foreach (Item item in dict.Values)
		{
			item.amount = 0;
		}
	}

	/// <summary>
	/// Sets the the saved value from external data (saved inventory on PlayerPref) on every item
	/// </summary>
	/// <param name="key">Item ID Key</param>
	/// <param name="newAmt">New amount to be replaced with previous value</param>
	public void SetSavedValue(string key, int newAmt)
	{
		// This writes into the shared asset, so every holder of this item sees the new amount.
		GetItem(key).amount = newAmt;
	}

}
