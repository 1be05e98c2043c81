using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The "collider" child of Edna's pyro wave: keeps the enemies inside it, and the wave's Burn
/// animation event sets them burning at her burn chance.
/// </summary>
public class EdnaPyroWave : MonoBehaviour {

	public float duration = 3f;
	// Share of Edna's damage dealt by each burn tick.
	public float burnDamage = 0.5f;

	List<Transform> inside = new List<Transform>();

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Enemy")) inside.Add(other.transform);
	}

	void OnTriggerExit(Collider other)
	{
		inside.Remove(other.transform);
	}

	public void Burn()
	{
		PlayerStatus ps = ActivePlayer.instance.GetComponent<PlayerStatus>();
		float chance = ps.GetComponent<EdnaControl>().burnChance;
		foreach (Transform t in inside) {
			if (t && Random.Range(0, 100) < chance)
				DebuffManager.instance.InflictDebuff(t, Debuff.burn, duration, ps.damage * burnDamage);
		}
	}
}
