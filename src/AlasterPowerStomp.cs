/*
 * A stomp that shakes the camera on start, then runs five ticks 0.12 seconds apart. Each tick
 * damages enemies and opens chests within radius 8, rolling damage within ±5% and a fresh 0 to 99
 * crit roll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class AlasterPowerStomp : MonoBehaviour {

	public LayerMask layerMask;

	Transform source;
	float damage, critical;

	public void SetDamage(Transform src, float dmg, float crit)
	{
		damage = dmg;
		critical = crit;
		source = src;
		CamShaker.instance.EarthQuake (0.5f, 1);
		// Scheduled through the MovementEffects Timing runner rather than this component's
		// StartCoroutine.
		Timing.RunCoroutine (CommenceAttack ());
	}

	IEnumerator <float> CommenceAttack()
	{
		for (int i = 0; i < 5; i++) {
			float finDmg = Random.Range (0.95f * damage, 1.05f * damage);
			float critRdm = Random.Range (0, 100);
			bool critHit = critRdm <= critical;

			Collider[] victims = Physics.OverlapSphere (transform.position, 8f, layerMask);
			foreach (var item in victims) {
				if (item.CompareTag ("Enemy")) {
					bool dead;
					item.GetComponent<EnemyHealth> ().TakeDamage (source, finDmg, critHit, 0.5f, false, out dead);
				}
				if (item.CompareTag ("Chest"))
					item.GetComponent<TreasureChest> ().Open ();

				// The crit effect shows for every collider in range, chests included, not only
				// enemies.
				if (critHit)
					HudManager.instance.CritFx (item.transform, true, AttackType.blow);
			}
			yield return Timing.WaitForSeconds (0.12f);

		}

	}
}
