using UnityEngine;

/// <summary>
/// The companion's combat status: its level from the saved pet progress and its ultimate.
/// </summary>
public class PetStatus : MonoBehaviour {

	public int level;
	public float ult_cd; //ultimate cooldown in seconds

	/// <summary>
	/// The pet in combat is the one stored in "selectedPet"; its level comes from GameDataManager.
	/// </summary>
	public void InitStatus (PlayerStatus master)
	{
		GameDataManager gdm = GameDataManager.instance;
		switch (PlayerPrefs.GetString("selectedPet"))
		{
			case "fox":
				level = gdm.fox_level;
				break;
			case "golem":
				level = gdm.golem_level;
				break;
			case "fairy":
				level = gdm.fairy_level;
				break;
		}
	}

	/// <summary>
	/// Plays the ultimate and restarts its cooldown through GameManager.UltSuccess.
	/// </summary>
	public void CommenceUlt ()
	{
		GetComponent<Animator>().SetTrigger("ult");
		GameManager.instance.UltSuccess();
	}
}
