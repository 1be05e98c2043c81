using UnityEngine;

/// <summary>
/// Alaster's control: his four skills (Shield Blow, Power Stomp, Shield Rush, Hurricane) and the
/// awaken skill that turns the full rage gauge into rage mode.
/// </summary>
public class AlasterControl : HeroControl {

	public AlasterShieldBlow shieldBlow;
	public AlasterPowerStomp powerStomp;
	public AlasterShieldRush shieldRush;
	public AlasterHurricane hurricane;

	protected override void Cast(int num, float damage, float critical)
	{
		Vector3 p = transform.position;
		Quaternion r = transform.rotation;
		switch (num) {
			case 1: Instantiate(shieldBlow, p, r).SetDamage(transform, damage, critical); break;
			case 2: Instantiate(powerStomp, p, r).SetDamage(transform, damage, critical); break;
			case 3: Instantiate(shieldRush, p, r).SetDamage(transform, damage, critical); break;
			case 4: Instantiate(hurricane, p, r).SetDamage(transform, damage, critical); break;
		}
	}
}
