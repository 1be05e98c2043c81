using UnityEngine;

/// <summary>
/// The menu's status window of the hero in MainMenu.charRef: its stat labels, the detail and
/// ability panels, and the defence tooltip shown while its button is hovered.
/// </summary>
public class PlayerStatusWindow : MonoBehaviour {

	public UILabel level;
	public UILabel hp;
	public UILabel mp;
	public UILabel damage;
	public UILabel defense;
	public UILabel critical;

	public GameObject details;
	public GameObject abilities;
	public GameObject defTooltip;

	// Refills the labels from the hero, e.g. after a piece of gear was taken off.
	public void Init()
	{
		PlayerStatus p = MainMenu.instance.charRef;
		level.text = p.level.ToString();
		hp.text = Mathf.RoundToInt(p.hp).ToString();
		mp.text = Mathf.RoundToInt(p.mp).ToString();
		damage.text = Mathf.RoundToInt(p.damage).ToString();
		defense.text = Mathf.RoundToInt(p.defense).ToString();
		critical.text = p.critical.ToString("F1") + "%";
	}

	public void ShowDefTooltip()
	{
		defTooltip.SetActive(true);
	}

	public void HideDefTooltip()
	{
		defTooltip.SetActive(false);
	}

	public void HideDetails()
	{
		details.SetActive(false);
	}

	public void HideAbilities()
	{
		abilities.SetActive(false);
	}
}
