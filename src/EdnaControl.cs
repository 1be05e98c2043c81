using System.Collections;
using UnityEngine;

/// <summary>
/// Edna's control: her four fire skills on charge buttons (SkillButtonEdna), her burn chance, and
/// Pyro Storm, her awaken skill that turns the full rage gauge into rage mode.
/// </summary>
public class EdnaControl : HeroControl {

	// Chance that her hits burn; her first passive adds to it.
	public float burnChance;

	public EdnaBurningField burningField;
	public AlasterHurricane pyroWave;
	public AlasterShieldRush flameRush;
	public AlasterHurricane firestorm;
	int charges;

	public override void AllSkillInitialized()
	{
		base.AllSkillInitialized();
		for (int i = 1; i <= 4; i++) {
			if (Skill(i).level > 0) StartCoroutine(InitCharges(i));
		}
	}

	protected override void Unlock(int num)
	{
		base.Unlock(num);
		StartCoroutine(InitCharges(num));
	}

	/// <summary>
	/// Waits for the end of the next frame, by which a button just shown has run its own setup; it
	/// starts with one charge.
	/// </summary>
	IEnumerator InitCharges(int num)
	{
		yield return null;
		yield return new WaitForEndOfFrame();
		skillBtn[num - 1].GetComponent<SkillButtonEdna>().Init(Skill(num).cooldown);
	}

	protected override bool Ready(int num)
	{
		SkillButtonEdna sb = skillBtn[num - 1].GetComponent<SkillButtonEdna>();
		if (!sb.IsReady()) HudManager.instance.PopCooldown(transform, 3f, sb.remainingTime);
		return sb.IsReady();
	}

	/// <summary>
	/// A cast spends every charge the button holds; each one adds the skill's damage in Cast.
	/// </summary>
	protected override void StartCooldown(int num, float cooldown)
	{
		SkillButtonEdna sb = skillBtn[num - 1].GetComponent<SkillButtonEdna>();
		charges = sb.level;
		sb.Use();
	}

	protected override void Cast(int num, float damage, float critical)
	{
		damage *= charges;
		Vector3 p = transform.position;
		Quaternion r = transform.rotation;
		switch (num) {
			case 1: Instantiate(burningField, p, r).SetDamage(transform, damage, critical); break;
			case 2: Instantiate(pyroWave, p, r).SetDamage(transform, damage, critical); break;
			case 3: Instantiate(flameRush, p, r).SetDamage(transform, damage, critical); break;
			case 4: Instantiate(firestorm, p, r).SetDamage(transform, damage, critical); break;
		}
	}

	public void BtnPyroStormPressed()
	{
		BtnAwakenPressed();
	}
}
