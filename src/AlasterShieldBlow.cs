/*
 * A single shield strike. SetDamage stores its inputs and starts a coroutine that damages every
 * enemy and opens every chest within radius 4 once. The coroutine then waits 0.1 seconds, shakes
 * the camera and drops the time scale to 0.1. Update restores the base time scale once 0.005
 * seconds of frame time have passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class AlasterShieldBlow : MonoBehaviour {
	public AudioClip sfx;

	Transform source;
	float damage, critical;
	bool hitting;
	float count;
	public LayerMask layerMask;

	void Update () {
		if(hitting)
		{
			count += Time.deltaTime;
			if(count >= 0.005f)
			{
				GameManager.instance.SetTimeScale (GameManager.instance.baseTimeScale, true);
				count = 0;
				hitting = false;
			}
		}
	}

	public void SetDamage(Transform src, float dmg, float crit)
	{
		damage = dmg;
		critical = crit;
		source = src;
		Timing.RunCoroutine (CommenceAttack ());
	}

	IEnumerator <float> CommenceAttack()
	{
		float finDmg = Random.Range (0.95f * damage, 1.05f * damage);
		float critRdm = Random.Range (0, 100);
		bool critHit = critRdm <= critical;

		Collider[] victims = Physics.OverlapSphere (transform.position, 4f, layerMask);
		foreach (var item in victims) {
			if (item.CompareTag ("Enemy")) {
				bool dead;
				item.GetComponent<EnemyHealth> ().TakeDamage (source, finDmg, critHit, 6, false, out dead);
				if (critHit)
					HudManager.instance.CritFx (item.transform, true, AttackType.blow);
			}
			if (item.CompareTag ("Chest"))
				item.GetComponent<TreasureChest> ().Open ();

		}
		// The shake and slowdown come after this wait and happen even when nothing was in range.
		yield return Timing.WaitForSeconds (0.1f);
		CamShaker.instance.ShakeWithParam (2, 0.25f);
		hitting = true;
		GameManager.instance.SetTimeScale (0.1f, true);
	}


}
