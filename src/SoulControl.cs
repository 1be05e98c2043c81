using UnityEngine;

/// <summary>
/// Soul's (Zerav's) control: the souls his hits gather (up to 10, shown as beads), his four skills
/// (Soul Snatch, Soul Eruption, Violent Reap, Dread Chasm) and the awaken skill that turns the
/// full rage gauge into rage mode with wings shown until it ends.
/// </summary>
public class SoulControl : HeroControl {

	public GameObject wings;
	public SoulSoulSnatch soulSnatch;
	public SoulSoulEruption soulEruption;
	public SoulViolentReap violentReap;
	public SoulDreadChasm dreadChasm;

	// Set for each swing: an empowered slash deals soul damage and gathers a soul.
	[HideInInspector]
	public bool empoweredSlash;
	[HideInInspector]
	public int soulAmount;
	SoulBeads beads;
	SoulDreadChasm chasm;

	protected override void Awake()
	{
		base.Awake();
		beads = GameManager.instance.soulBeads.GetComponent<SoulBeads>();
	}

	protected override void Attack()
	{
		empoweredSlash = Random.Range(0, 100) < status.soulAtk_chance;
		base.Attack();
	}

	protected override void Cast(int num, float damage, float critical)
	{
		Vector3 p = transform.position;
		Quaternion r = transform.rotation;
		switch (num) {
			case 1: Instantiate(soulSnatch, p, r).SetDamage(transform, damage, critical); break;
			case 2: Instantiate(soulEruption, p, r).SetDamage(transform, damage, critical); break;
			case 3:
				// Violent Reap spends every soul held; each one adds to its damage.
				int souls = soulAmount;
				soulAmount = 0;
				beads.Draw(0);
				Instantiate(violentReap, p, r).SetDamage(transform, damage, critical, transform, souls, null, null);
				break;
			case 4:
				chasm = Instantiate(dreadChasm, p, r);
				chasm.SetDamage(transform, damage, critical);
				break;
		}
	}

	public void AddSoul()
	{
		if (soulAmount < 10) soulAmount++;
		beads.Draw(soulAmount);
	}

	/// <summary>
	/// Spends amt souls if he has them; Soul Reserve's chance keeps them.
	/// </summary>
	public bool CanUseSoul(int amt)
	{
		if (soulAmount < amt) return false;
		if (Random.Range(0, 100) >= status.soulReserve_chance) soulAmount -= amt;
		beads.Draw(soulAmount);
		return true;
	}

	/// <summary>
	/// Dread Chasm holds him until it ends.
	/// </summary>
	public void DreadChasmEnd()
	{
		chasm = null;
		EnableMove();
	}

	// A stun or death ends the chasm after its current pulse.
	public override void Stunned(bool state)
	{
		base.Stunned(state);
		if (state && chasm) chasm.ForceEnd();
	}
	public override void Ded()
	{
		base.Ded();
		if (chasm) chasm.ForceEnd();
	}

	public override void BtnAwakenPressed()
	{
		base.BtnAwakenPressed();
		wings.SetActive(true);
	}

	/// <summary>
	/// Called by PlayerStatus when rage mode ends.
	/// </summary>
	public void EndWings()
	{
		wings.SetActive(false);
	}
}
