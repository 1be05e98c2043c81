/*
 * A rushing hitbox carried above its source that damages enemies it touches and pulls them toward
 * a child named blackhole. SetDamage caches the collider, audio and blackhole child, schedules
 * DamageEnd after endTime seconds and starts a coroutine. While activ is set, that coroutine flips
 * the collider on and off every 0.05 seconds, so OnTriggerEnter keeps firing for enemies that stay
 * inside. DamageEnd disables the collider, clears activ to end that loop and destroys the
 * blackhole. Hits may set a 0.5 time scale, which Update restores after duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZ_Pooling;

public class AlasterShieldRush : MonoBehaviour {
	public AudioClip hitSound;
	public GameObject hitFx;
	public bool timeBreak;
	public float duration;
	public bool randomRotFx;
	Transform source, blackhole;
	AudioSource m_audio;
	GameManager manager;
	float damage, critical, count;
	public bool inflictBurn;
	public float endTime;

	int enemyhitcount;
	bool activ, hitting;
	Collider col;


	void Start()
	{
		manager = GameManager.instance;
	}

	// Update is called once per frame
	void Update () {
		if(!timeBreak) return;
		if(hitting)
		{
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
		// Height is tied to inflictBurn: 1 when burning, 1.8 otherwise.
		float height = (inflictBurn) ? 1 : 1.8f;
		transform.position = source.position + Vector3.up * height;
		transform.rotation = source.rotation;
	}

	public void SetDamage(Transform src, float dmg, float crit)
	{
		// An endTime of 0 means the hitbox lasts 1 second.
		if (endTime == 0)
			endTime = 1;
		activ = true;
		col = GetComponent<Collider> ();
		m_audio = GetComponent<AudioSource> ();
		blackhole = transform.FindChild ("blackhole");
		damage = dmg;
		critical = crit;
		source = src;
		Invoke ("DamageEnd", endTime);
		StartCoroutine (CommenceAttack ());
	}

	void DamageEnd()
	{
		col.enabled = false;
		activ = false;
		Destroy (blackhole.gameObject);
	}

	void OnTriggerEnter(Collider other)
	{
		string target = other.transform.tag;
		if (target == "Enemy" || target == "Chest") {
			bool dead;
			float finDmg = Random.Range (0.95f * damage, 1.05f * damage);
			float critRdm = Random.Range (0, 100);
			bool critHit = critRdm <= critical;

			if (other.gameObject.CompareTag ("bullet")) {
				other.gameObject.GetComponent<EnemyProjectile> ().DestroyProjectile ();
			}
			// Any exception while handling a hit is caught, so one target that fails doesn't stop
			// later triggers.
			try {

				Transform hit = other.transform;
				if (hit.CompareTag ("Enemy")) {
					hit.GetComponent<EnemyAI> ().Pull (blackhole, 3, 5);
					// Damage is credited to this hitbox's transform, not the stored source.
					hit.GetComponent<EnemyHealth> ().TakeDamage (transform, finDmg, critHit, 0f, false, out dead);
					if(critHit)
						HudManager.instance.CritFx (other.transform, true, AttackType.blow);
					// Burn uses three quarters of the base damage, so 100 gives 75.
					if(inflictBurn) DebuffManager.instance.InflictDebuff(hit, Debuff.burn, 10, damage * 0.75f);
				}
				if (hit.CompareTag ("Chest"))
					hit.GetComponent<TreasureChest> ().Open ();


				//Hit Sfx
				if(hitSound != null) m_audio.PlayOneShot(hitSound);
				if(hitFx != null){
					GameObject fx = Instantiate(hitFx, hit.position + Vector3.up*3, hitFx.transform.rotation);
					if(randomRotFx) fx.GetComponent<ParticleSystem>().startRotation = Random.Range(0,180);
				}

				//ging ging
				CamShaker.instance.Shake (3, 0.2f);
				hitting = true;
				enemyhitcount++;
				if(timeBreak)
					manager.SetTimeScale (0.5f, true);
			} catch {
				
			}
		}
	}
		
	IEnumerator CommenceAttack()
	{
		while (activ) {
			col.enabled = true;
			yield return new WaitForSeconds (0.05f);
			col.enabled = false;
			yield return new WaitForSeconds (0.05f);
		}
	}
}
