/*
 * Runs a pulsing area attack that repeats for as long as the caster's soul resource allows.
 * SetDamage caches the caster's SoulControl and PlayerStatus, shakes the camera and starts
 * CommenceAttack on the Timing scheduler. Each pulse strikes the sphere three times, 0.1 s apart,
 * and curses enemies on the third strike. It then waits and asks SoulControl whether to continue,
 * or stops if ForceEnd was called. On exit it spawns the end object, tells SoulControl the chasm
 * ended and destroys itself.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class SoulDreadChasm : MonoBehaviour
{
	public float radius;
	public float delayTime;
	public LayerMask layermask;
	public GameObject dreadchasmEnd;
	public AudioClip attackClip;
	public GameObject attackFx;
	private float damage;
	private Transform source;
	private SoulControl sc;
	private PlayerStatus ps;
	private bool forceEnd;
	private AudioSource m_audio;

	/// <summary>
	/// This is the only place the cached references are filled and the loop started, so it must be
	/// called once after spawning; crit is not used.
	/// </summary>
	public void SetDamage (Transform src, float dmg, float crit)
	{
		damage = dmg;
		source = src;
		sc = source.GetComponent<SoulControl> ();
		ps = source.GetComponent<PlayerStatus> ();
		m_audio = GetComponent<AudioSource>();
		CamShaker.instance.EarthQuake (0.5f, 2);
		Timing.RunCoroutine (CommenceAttack());
	}

	private IEnumerator<float> CommenceAttack ()
	{
		bool activ = true;
		// Damage is read once, so every strike deals the same amount, with no random spread or
		// critical.
		float finDmg = damage;
		while(activ){
			if (m_audio) {
				m_audio.PlayOneShot(attackClip);
			}
			if (attackFx) {
				Instantiate(attackFx, transform.position - Vector3.up * 2, attackFx.transform.rotation);
			}
			for(int i = 0; i <= 2; i++){
				try{
					// The first hit's sound and effect were played above, at the pulse's start.
					if (m_audio && i > 0) {
						m_audio.PlayOneShot(attackClip);
					}
					if (attackFx && i > 0) {
						Instantiate(attackFx, transform.position - Vector3.up * 2, attackFx.transform.rotation);
					}
					Collider[] victims = Physics.OverlapSphere (transform.position, radius, layermask);
					foreach (Collider vic in victims) {
						if (vic.CompareTag ("Enemy")) {
							EnemyHealth eh = vic.GetComponent<EnemyHealth> ();
							bool dead;
							eh.TakeDamage (source, finDmg, false, 0, true, out dead);
							// The curse goes only on the third strike (i == 2), so an enemy must
							// still be in range at the end of the pulse to be cursed.
							if(i == 2){
								eh.ApplyCurse (ps.curse_duration, ps.curse_dmgPerStack);
							}
						}
						if (vic.CompareTag ("Chest")) {
							vic.GetComponent<TreasureChest> ().Open ();
						}
					}
				}catch{
				}
				yield return Timing.WaitForSeconds(0.1f);
			}
			// Example: with delayTime 2, one cycle is 0.3 s of strikes plus 2 s, or 1.3 s under
			// fury.
			float delay = ps.furyActivated ? (delayTime/2) : delayTime;
			yield return Timing.WaitForSeconds (delay);
			// forceEnd is checked only after the wait, so the current pulse always finishes before
			// the loop stops.
			if(forceEnd){ activ = false; }
			else{ activ = sc.CanUseSoul(1); }
		}
		Instantiate (dreadchasmEnd, transform.position, dreadchasmEnd.transform.rotation);
		sc.DreadChasmEnd ();
		Destroy (gameObject);
	}

	public void ForceEnd(){
		forceEnd = true;
	}
}
