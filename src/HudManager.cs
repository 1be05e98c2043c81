using UnityEngine;
using EZ_Pooling;

/// <summary>
/// Pops damage numbers and short notices above a target. Each popup is a pooled prefab spawned
/// offset units above the target; the prefab's own animation despawns it.
/// </summary>
public class HudManager : MonoBehaviour {

	public static HudManager instance;

	[Header("Numbers (DamageHUD)")]
	public Transform damageEnemy;
	public Transform damagePlayer;
	public Transform heal;
	public Transform healMp;
	public Transform exp;
	public Transform money;
	public Transform cooldown;
	public Transform lowMp;

	[Header("Notices")]
	public Transform ruby;
	public Transform guard;
	public Transform resist;
	public Transform bite;
	// Needs an "icon" UISprite child and a "label" UILabel child.
	public Transform item;

	void Awake()
	{
		instance = this;
	}

	Transform Spawn(Transform prefab, Transform t, float offset)
	{
		return EZ_PoolManager.Spawn(prefab, t.position + Vector3.up * offset, prefab.rotation);
	}

	void PopNumber(Transform prefab, Transform t, float offset, float value, bool critical)
	{
		Spawn(prefab, t, offset).GetComponent<DamageHUD>().Pop(value, critical);
	}

	public void PopDamageEnemy(Transform t, float offset, float dmg)
	{
		PopNumber(damageEnemy, t, offset, dmg, false);
	}

	/// <summary>
	/// The same popup as ordinary enemy damage, with its crit marker shown.
	/// </summary>
	public void PopCritical(Transform t, float offset, float dmg)
	{
		PopNumber(damageEnemy, t, offset, dmg, true);
	}

	/// <summary>
	/// The crit effect at the target, played by CriticalFX.
	/// </summary>
	public void CritFx(Transform t, bool overrideTimeBreak, AttackType type)
	{
		CriticalFX.instance.Crit(t.position, overrideTimeBreak, type);
	}

	public void PopDamagePlayer(Transform t, float offset, float dmg)
	{
		PopNumber(damagePlayer, t, offset, dmg, false);
	}

	public void PopHeal(Transform t, float offset, float amt)
	{
		PopNumber(heal, t, offset, amt, false);
	}

	public void PopHealMP(Transform t, float offset, float amt)
	{
		PopNumber(healMp, t, offset, amt, false);
	}

	public void PopExp(Transform t, float offset, int exp)
	{
		PopNumber(this.exp, t, offset, exp, false);
	}

	public void PopMoney(Transform t, float offset, int amt)
	{
		PopNumber(money, t, offset, amt, false);
	}

	/// <summary>
	/// Seconds left are rounded up, so 0.4 s shows as 1 rather than 0.
	/// </summary>
	public void PopCooldown(Transform t, float offset, float remaining)
	{
		PopNumber(cooldown, t, offset, Mathf.Ceil(remaining), false);
	}

	/// <summary>
	/// Shows the MP still missing for the cast, rounded up.
	/// </summary>
	public void PopLowMp(Transform t, float offset, float lacking)
	{
		PopNumber(lowMp, t, offset, Mathf.Ceil(lacking), false);
	}

	public void PopRuby(Transform t, float offset)
	{
		Spawn(ruby, t, offset);
	}

	public void PopGuard(Transform t, float offset)
	{
		Spawn(guard, t, offset);
	}

	public void PopResist(Transform t, float offset)
	{
		Spawn(resist, t, offset);
	}

	public void PopBite(Transform t)
	{
		Spawn(bite, t, 3);
	}

	/// <summary>
	/// Item pickups show the item's icon (sprite named by its id) and "name xN" just above the
	/// drop.
	/// </summary>
	public void PopItem(Transform t, string itemId, string name, int amount)
	{
		Transform pop = Spawn(item, t, 0);
		pop.Find("icon").GetComponent<UISprite>().spriteName = itemId;
		pop.Find("label").GetComponent<UILabel>().text = name + " x" + amount;
	}
}
