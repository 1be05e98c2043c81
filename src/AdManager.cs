// The plain stand-in for the rewarded-ad service: no ad network here, so an ad is always ready
// and counts as watched at once; the reward that follows is the game's own.
using UnityEngine;

/// <summary>
/// The game's front for rewarded ads; each watched ad hands its reward back to the caller.
/// </summary>
public class AdManager : MonoBehaviour {

	public static AdManager instance;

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
	}

	public bool IsReady ()
	{
		return true;
	}

	//result screen: the ad for bonus gold
	public void BonusGold ()
	{
		GameManager.instance.ApplyBonusGold();
	}

	//prize box: the ad that moves its clock an hour on
	public void AdvanceOneHour ()
	{
		PrizeBox.instance.AdvanceOneHour();
	}
}
