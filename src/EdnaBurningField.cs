/*
 * A burning field that gives a light camera shake, then hits everything within radius every
 * delayTime seconds. Enemies take damage rolled within ±5% plus a burn debuff scaled by that roll,
 * and chests open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class EdnaBurningField : MonoBehaviour {
	public float radius;
	public float delayTime;
	public float maxHit;
	public float burnDamage;
	public LayerMask layermask;

	float damage, critical;
	Transform source;

	public void SetDamage(Transform src, float dmg, float crit)
	{
		damage = dmg;
		critical = crit;
		source = src;
		CamShaker.instance.EarthQuake (0.2f, 0.1f);
		Timing.RunCoroutine (CommenceAttack ());
	}

	IEnumerator <float> CommenceAttack()
	{
		// Runs maxHit-1 ticks, so maxHit 5 gives 4 ticks.
		for (int i = 0; i < maxHit-1; i++) {
			float finDmg = Random.Range (0.95f * damage, 1.05f * damage);
			float critRdm = Random.Range (0, 100);
			bool critHit = critRdm <= critical;
			// Exceptions within a tick are caught, so the loop still waits and moves on to the
			// next tick.
			try {
				Collider[] victims = Physics.OverlapSphere (transform.position, radius, layermask);
				foreach (var item in victims) {
					if (item.CompareTag ("Enemy")) {
						
						bool dead;
						item.GetComponent<EnemyHealth> ().TakeDamage (source, finDmg, critHit, 0, false, out dead);
						// Burn scales with the rolled damage, so 100 with burnDamage 0.2 gives 20.
						DebuffManager.instance.InflictDebuff(item.transform, Debuff.burn, 3, finDmg * burnDamage);
						if (critHit)
							HudManager.instance.CritFx (item.transform, true, AttackType.blow);
					}
					if (item.CompareTag ("Chest"))
						item.GetComponent<TreasureChest> ().Open ();

				}
			}
			catch{}
			yield return Timing.WaitForSeconds (delayTime);

		}

	}
}
