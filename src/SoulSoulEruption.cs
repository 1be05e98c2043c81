/*
 * Hits everything in a sphere several times while pulling enemies toward its centre, then deals
 * one wider blow at triple damage. SetDamage stores damage and crit chance, plays the first clip
 * and starts CommenceAttack. When timeBreak is set, the final blow slows time, and Update later
 * restores the base scale. Only SkillEnd destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoulSoulEruption : MonoBehaviour
{
	public int maxHit;
	public float radius;
	public float finalRadius;
	public bool timeBreak;
	public float duration;
	public LayerMask layerMask;
	public AudioClip[] clips;

	private Transform source;
	private AudioSource m_audio;
	private GameManager manager;
	private float damage;
	private float critical;
	private float count;
	private bool hitting;

	void Start(){
		manager = GameManager.instance;
	}

	void Update(){
		if( !timeBreak ){ return;}
		// hitting is also set by the pulling hits, so Update can reset the time scale to base even
		// before the final blow slows it.
		if(hitting){
			count += Time.deltaTime;
			// count accumulates the scaled Time.deltaTime, so the slowdown lasts longer in
			// real time than duration.
			if(count >= duration){
				manager.SetTimeScale ( manager.baseTimeScale, true );
				count = 0;
				hitting = false;
			}
		}
	}

	public void SetDamage(Transform src, float dmg, float crit){
		manager = GameManager.instance;
		m_audio = GetComponent<AudioSource> ();
		damage = dmg;
		critical = crit;
		source = src;
		m_audio.PlayOneShot (clips [0]);
		CamShaker.instance.EarthQuake(0.5f, 1f);
		StartCoroutine (CommenceAttack ());
	}


	IEnumerator CommenceAttack ()
	{
		for(int i = 0; i < maxHit; i++){
			// Each hit rolls damage within ±5%: damage 100 gives 95 to 105.
			float finDmg = Random.Range (0.95f * damage, 1.05f * damage);
			// With int arguments this is the integer overload, giving 0 to 99; critical 20 crits
			// on 0 through 20, which is 21 of 100 rolls.
			float critRdm = Random.Range (0, 100);
			bool critHit = critRdm <= critical;
			Collider[] victims = Physics.OverlapSphere (transform.position, radius, layerMask);
			foreach (Collider vic in victims) {
				if (vic.CompareTag ("Enemy")) {
					vic.GetComponent<EnemyHealth> ().TakeDamage (source, finDmg, critHit, 0, true, out bool dead);
					if(critHit){
						HudManager.instance.CritFx( vic.transform, true, AttackType.blow );
					}
					// Every hit but the last pulls toward this object; the last passes null
					// instead.
					if(i == (maxHit - 1)){
						vic.GetComponent<EnemyAI>().Pull(null, 4f, 100);
					}else{
						vic.GetComponent<EnemyAI>().Pull(transform, 4f, 100);
					}
				}
				if (vic.CompareTag ("Chest")) {
					vic.GetComponent<TreasureChest> ().Open ();
				}
			}
			if(victims.Length > 0){
				CamShaker.instance.Shake(3, 0.1f);
				hitting = true;
			}
			yield return new WaitForSeconds (0.3f);
		}

		// With maxHit 5, the final blow comes about 5 × 0.3 + 0.6 = 2.1 s after SetDamage.
		yield return new WaitForSeconds (0.6f);
		float finalDmg = Random.Range (0.95f * damage, 1.05f * damage);
		float crRdm = Random.Range (0, 100);
		bool crHit = crRdm <= critical;
		Collider[] finalvictims = Physics.OverlapSphere (transform.position, finalRadius, layerMask);
		foreach (Collider vic in finalvictims) {
			if (vic.CompareTag ("Enemy")) {
				// The final blow uses finalRadius and triples the roll: a roll of 100 deals 300.
				vic.GetComponent<EnemyHealth> ().TakeDamage (source, (finalDmg * 3), crHit, 0, true, out bool dead);
				if(crHit){
					HudManager.instance.CritFx( vic.transform, true, AttackType.blow );
				}
			}
			if (vic.CompareTag ("Chest")) {
				vic.GetComponent<TreasureChest> ().Open ();
			}
		}
		if(finalvictims.Length > 0){
			CamShaker.instance.ShakeWithParam(5, 0.4f);
			hitting = true;
			// Only the final blow slows time; the regular hits just shake the camera.
			if(timeBreak){
				manager.SetTimeScale (0.1f, true);
			}
		}

		m_audio.PlayOneShot (clips [1]);

	}

	public void SkillEnd(){
		Destroy (gameObject);
	}
}
