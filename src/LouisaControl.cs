using UnityEngine;

/// <summary>
/// Louisa's control: her four strikes (each a LouisaAssassinate, live until its animation's
/// EndSkill) and the awaken skill that turns the full rage gauge into rage mode.
/// </summary>
public class LouisaControl : HeroControl {

	public LouisaAssassinate[] strikes = new LouisaAssassinate[4];

	protected override void Cast(int num, float damage, float critical)
	{
		// A strike rolls its crit once, and every hit it lands shares that roll.
		bool crit = Random.Range(0, 100) <= critical;
		Instantiate(strikes[num - 1], transform.position, transform.rotation).SetDamage(transform, damage, crit);
	}
}
