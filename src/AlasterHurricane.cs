/*
 * Deals repeated area damage around itself while following a source transform, and can slow game
 * time on hits. SetDamage stores damage, crit chance and source, then starts a coroutine. Every
 * 0.12 seconds, for maxHit ticks, that coroutine hits every collider in a sphere: it damages and
 * pulls enemies and opens chests. A tick with any victims sets hitting. When timeBreak is on,
 * Update then counts up to duration and restores the manager's base time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZ_Pooling;

public class AlasterHurricane : MonoBehaviour {
	public int maxHit;
	public AudioClip hitSound;
	public AudioClip critSound;
	public Transform hitFx;
	public bool timeBreak;
	public float duration;
	public LayerMask layerMask;

	Transform source;
	AudioSource m_audio;
	GameManager manager;
	
	float damage, critical, count;
	bool hitting;
	public bool inflictBurn;
	public bool notFollow;
	public float customRange;


	void Start()
	{
		manager = GameManager.instance;
	}

	// Update is called once per frame
	void Update () {
		// Without timeBreak no slowdown is ever applied, so there is nothing to restore.
		if(!timeBreak) return;
		if(hitting)
		{
			// Later hits don't reset count, so the restore comes duration after the first hit of a
			// slowed stretch, not after the last.
			count += Time.deltaTime;
			if(count >= duration)
			{
				manager.SetTimeScale (manager.baseTimeScale, true);
				count = 0;
				hitting = false;
			}
		}
	}

	void LateUpdate () {
		if(!notFollow) transform.position = source.position;
	}

	public void SetDamage(Transform src, float dmg, float crit)
	{
		// Fetched here as well as in Start, because SetDamage can be called before Start has run.
		manager = GameManager.instance;
		m_audio = GetComponent<AudioSource> ();
		damage = dmg;
		critical = crit;
		source = src;
		StartCoroutine (CommenceAttack ());
	}

	IEnumerator CommenceAttack()
	{
		for (int i = 0; i < maxHit; i++) {
			// Each tick rolls damage within ±5%, so 100 gives 95 to 105. The crit roll is an
			// integer from 0 to 99, so crit 25 succeeds on 26 of 100 rolls.
			float finDmg = Random.Range (0.95f * damage, 1.05f * damage);
			float critRdm = Random.Range (0, 100);
			bool critHit = critRdm <= critical;

			// A customRange of 0 means the default radius of 3.
			float range = (customRange == 0) ? 3 : customRange;

			Collider[] victims = Physics.OverlapSphere (transform.position, range, layerMask);
			foreach (var item in victims) {
				if (item.CompareTag ("Enemy")) {
					bool dead;
					item.GetComponent<EnemyHealth> ().TakeDamage (source, finDmg, critHit, 0.5f, false, out dead);
					if (critHit)
						HudManager.instance.CritFx (item.transform, true, AttackType.slash);
					// Burn uses half the base damage, not the rolled value.
					if(inflictBurn) DebuffManager.instance.InflictDebuff(item.transform, Debuff.burn, 5, damage / 2);
					// Only the last tick passes null to Pull instead of this transform.
					if(i == maxHit-1)
						item.GetComponent<EnemyAI> ().Pull (null, 3, 10);
					else
						item.GetComponent<EnemyAI> ().Pull (transform, 3, 10);
				}
				// Everything from here to the end of the loop body runs for each collider in
				// range, so the hit sound and effect also play for chests and any other layer-mask
				// hit.
				if (item.CompareTag ("Chest"))
					item.GetComponent<TreasureChest> ().Open ();


				//Hit Sfx
				if (critHit && critSound != null)
					m_audio.PlayOneShot (critSound);
				else if (hitSound != null) 
					m_audio.PlayOneShot (hitSound);

				//FX
				if (hitFx != null) {
					Transform fx = EZ_PoolManager.Spawn (hitFx, item.transform.position + Vector3.up * 3, hitFx.transform.rotation);
					fx.GetComponent<ParticleSystem> ().startRotation = Random.Range (0, 180);
				}
			}
			if (victims.Length > 0) {
				//ging ging
				CamShaker.instance.Shake (3, 0.1f);
				hitting = true;
				if(timeBreak)
					manager.SetTimeScale (0.1f, true);
			}
			// WaitForSeconds uses scaled time, so an active slowdown also stretches the gap
			// between ticks.
			yield return new WaitForSeconds (0.12f);

		}

	}
}
