using UnityEngine;

/// <summary>
/// Glow on a weapon model, one object a tier of five enhancement levels: auras[0] from +5,
/// auras[1] from +10 and so on, the last kept for every higher level.
/// </summary>
public class WeaponAura : MonoBehaviour {

	public GameObject[] auras;

	GameObject current;

	// Used when the weapon is made, so the player's "hideAura" choice holds for the new model.
	public void SetEnhancementAura(int stage)
	{
		SetAura(stage);
		if (PlayerPrefs.GetInt("hideAura") == 1)
		{
			DisableAura();
		}
	}

	public void SetAura(int lv)
	{
		int tier = Mathf.Min(lv / 5, auras.Length);
		current = tier > 0 ? auras[tier - 1] : null;
		foreach (GameObject a in auras)
		{
			a.SetActive(a == current);
		}
	}

	public void EnableAura()
	{
		if (current) current.SetActive(true);
	}

	public void DisableAura()
	{
		if (current) current.SetActive(false);
	}
}
