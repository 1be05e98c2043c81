/*
 * Damages enemies and opens chests that enter its trigger, and pulls each enemy toward the
 * blackhole transform. SetDamage must run first to supply damage, crit chance and the caster. The
 * finalHit variant also grants the caster a soul and spawns hitFx at the blackhole. With
 * timeBreak, each hit slows time and Update restores the base scale after duration.
 */
using UnityEngine;

public class SoulSoulSnatch : MonoBehaviour
{
	public bool finalHit;
	public AudioClip hitSound;
	public Transform blackhole;
	public GameObject hitFx;
	public GameObject soulHitFx;
	public bool timeBreak;
	public float duration;
	public LayerMask layerMask;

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
		if(hitting){
			count += Time.deltaTime;
			if(count >= duration){
				manager.SetTimeScale ( manager.baseTimeScale, true );
				count = 0;
				hitting = false;
			}
		}
	}

	private void OnTriggerEnter (Collider other)
	{
		if(other.transform.tag == "Enemy" || other.transform.tag == "Chest"){
			float dmg = Random.Range (0.95f * damage, 1.05f * damage);
			// Integer roll from 0 to 99, so critical 20 gives a 21% crit chance.
			float critRdm = Random.Range (0, 100);
			bool critHit = critRdm <= critical;
			try{
				Transform target = other.transform;
				if (target.CompareTag ("Enemy")) {
					other.GetComponent<EnemyHealth> ().TakeDamage (source, dmg, critHit, 0.5f, true, out bool dead);
					if(critHit){
						HudManager.instance.CritFx( other.transform, true, AttackType.blow );
					}
					other.GetComponent<EnemyAI> ().Pull (blackhole, 3, 10);
					if(finalHit){
						// A soul is added for each enemy collider that enters, so one cast can
						// grant several.
						source.GetComponent<SoulControl>().AddSoul();
					}
					Instantiate( soulHitFx, target.position + Vector3.up * 3, Quaternion.identity );
				}
				if (target.CompareTag ("Chest")) {
					target.GetComponent<TreasureChest> ().Open ();
				}
				// The shake, sound and time slowdown follow chests as well as enemies.
				CamShaker.instance.Shake(3, 0.1f);
				hitting = true;
				if(hitting && hitFx && finalHit){
					Instantiate( hitFx, blackhole.position, Quaternion.identity );
				}
				m_audio.PlayOneShot (hitSound);

				if(timeBreak){
					manager.SetTimeScale ( 0.1f, true );
				}
			}catch{
			}

		}
	}

	public void SetDamage(Transform src, float dmg, float crit){
		manager = GameManager.instance;
		// The sound plays from the caster's AudioSource, not this object's.
		m_audio = src.GetComponent<AudioSource> ();
		damage = dmg;
		critical = crit;
		source = src;
	}
	public void SkillEnd(){
		Destroy (gameObject);
	}
}
