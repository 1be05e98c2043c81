using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The badge on a menu group of daily features. Each feature raises its own slot (1 daily
/// quest, 2 daily booster), and the badge shows while any slot is raised. Once a challenge of the
/// group is entered, its other buttons wait.
/// </summary>
public class DailyGroupNotif : MonoBehaviour {

	public GameObject notifier;

	List<int> slots = new List<int>();
	bool entering;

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

	public bool IsEntering ()
	{
		return entering;
	}

	public void EnterChallengeStage ()
	{
		entering = true;
	}
}
