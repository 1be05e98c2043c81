using System;
using UnityEngine;

/// <summary>
/// Timed loot and EXP boosters. Each running booster keeps its end time in PlayerPrefs
/// ("lootBuffEnd", "expBuffEnd", as DateTime.ToBinary text); CheckBuff turns the flags off and
/// drops the key once the time has passed.
/// </summary>
public class TimedBuff : MonoBehaviour {

	public static TimedBuff instance;

	public bool lootActive;
	public bool expActive;

	void Awake ()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(gameObject);
		}

		// GameManager reads the flags in its Awake, so they are right from the start.
		CheckBuff();
	}

	public void CheckBuff ()
	{
		lootActive = IsRunning("lootBuffEnd");
		expActive = IsRunning("expBuffEnd");
	}

	bool IsRunning (string key)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return false;
		}
		DateTime end = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(key)));
		if (DateTime.Now < end)
		{
			return true;
		}
		PlayerPrefs.DeleteKey(key);
		return false;
	}
}
