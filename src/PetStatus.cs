using UnityEngine;

/// <summary>
/// The companion's combat status: its level from the saved pet progress and its ultimate.
/// </summary>
public class PetStatus : MonoBehaviour {

	public string pet; // "fox", "golem" or "fairy": whose saved progress InitMenu reads
	public int level;
	public int exp;
	public int hunger;
	public float ult_cd; //ultimate cooldown in seconds

	// Skill values the pet menu shows.
	public float skill_valA;
	public float skill_valB;
	public float ult_valA;
	public float ult_valB;

	/// <summary>
	/// The pet in combat is the one stored in "selectedPet"; its level comes from GameDataManager.
	/// </summary>
	public void InitStatus (PlayerStatus master)
	{
		Load(PlayerPrefs.GetString("selectedPet"));
	}

	/// <summary>
	/// The menu's pet shows its own saved level, experience and hunger.
	/// </summary>
	public void InitMenu ()
	{
		Load(pet);
	}

	void Load (string key)
	{
		GameDataManager gdm = GameDataManager.instance;
		switch (key)
		{
			case "fox":
				level = gdm.fox_level;
				exp = gdm.fox_exp;
				hunger = gdm.fox_hunger;
				break;
			case "golem":
				level = gdm.golem_level;
				exp = gdm.golem_exp;
				hunger = gdm.golem_hunger;
				break;
			case "fairy":
				level = gdm.fairy_level;
				exp = gdm.fairy_exp;
				hunger = gdm.fairy_hunger;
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
