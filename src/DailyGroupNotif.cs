using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The badge on a menu group of daily features. Each feature raises its own slot (1 daily
/// quest, 2 daily booster), and the badge shows while any slot is raised.
/// </summary>
public class DailyGroupNotif : MonoBehaviour {

	public GameObject notifier;

	List<int> slots = new List<int>();

	public void AddNotif (int i)
	{
		if (!slots.Contains(i))
		{
			slots.Add(i);
		}
		notifier.SetActive(true);
	}

	public void RemoveNotif (int i)
	{
		slots.Remove(i);
		notifier.SetActive(slots.Count > 0);
	}
}
