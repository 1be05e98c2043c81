/*
 * Slashes everything in a sphere every 0.12 s for maxHit ticks while following a given transform,
 * and pulls enemies in until the last tick. SetDamage can swap the mesh and material and scales
 * damage by soul level. At level 5 or higher it enables the second stage and widens the radius.
 * Start schedules destruction after 5 s, and SkillEnd can end the skill sooner and restore the
 * time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZ_Pooling;

public class SoulViolentReap : MonoBehaviour
{
	public int maxHit;
	public float radius;
	public AudioClip hitSound;
	public AudioClip critSound;
	public GameObject secondStage;
	public Transform hitFx;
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

	private Transform _follow;
	public MeshRenderer meshRenderer;
	private MeshFilter m_mesh;

	public bool freezeOnHit;

	void Start(){
		manager = GameManager.instance;
		// The object lasts 5 s even if SkillEnd is never called.
		Destroy(gameObject, 5f);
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

	/// <summary>
	/// Moving in LateUpdate puts the effect where the followed transform ended up after its own
	/// Update this frame.
	/// </summary>
	void LateUpdate(){
		if(_follow){
			transform.position = _follow.position;
		}
	}
		
	public void SetDamage(Transform src, float dmg, float crit, Transform follow, float soulLevel, Mesh mesh, Material mat){
		manager = GameManager.instance;
		m_audio = GetComponent<AudioSource> ();
		damage = dmg;
		critical = crit;
		source = src;
		_follow = follow;
		if(meshRenderer){
			m_mesh = meshRenderer.GetComponent<MeshFilter>();
			if(mesh){ m_mesh.mesh = mesh; }
			if(mat){ meshRenderer.material = mat; }
		}
		// Example: soulLevel 3 multiplies damage by 1.3, so 100 becomes 130.
		damage *= (1 + (soulLevel/10));
		if(soulLevel >= 5){
			secondStage.SetActive(true);
			// A radius of 9 also serves as the marker read in CommenceAttack, so a prefab radius
			// of exactly 9 has the same effect there.
			radius = 9;
		}
		StartCoroutine (CommenceAttack ());
	}
		
	IEnumerator CommenceAttack ()
	{
		for(int i = 0; i < maxHit; i++){
			float dmg = Random.Range (0.95f * damage, 1.05f * damage);
			float critRdm = Random.Range (0, 100);
			bool critHit = critRdm <= critical;
			Collider[] victims = Physics.OverlapSphere (transform.position, radius, layerMask);
			foreach (Collider vic in victims) {
				if (vic.CompareTag ("Enemy")) {
					// final is true only when the radius is exactly 9.
					bool final = radius == 9;
					vic.GetComponent<EnemyHealth> ().TakeDamage (source, dmg, critHit, 0.5f, final, out bool dead);
					if(critHit){
						HudManager.instance.CritFx( vic.transform, true, AttackType.slash );
					}
					if(freezeOnHit){
						// freezeOnHit needs the caster to have a Pet_Fairy component.
						source.GetComponent<Pet_Fairy>().FrezeTarget( vic.transform );
					}
					if(i == (maxHit - 1)){
						vic.GetComponent<EnemyAI>().Pull(null, 5f, 20);
					}else{
						vic.GetComponent<EnemyAI>().Pull(transform, 5f, 20);
					}
				}
				if (vic.CompareTag ("Chest")) {
					vic.GetComponent<TreasureChest> ().Open ();
				}
				// Sound and hit effects play once per collider, chests included.
				if(critHit && critSound){
					m_audio.PlayOneShot (critSound);
				}else if(hitSound){
					m_audio.PlayOneShot (hitSound);
				}
				if( hitFx ){
					Transform fx = EZ_PoolManager.Spawn(hitFx, vic.transform.position + Vector3.up * 3, hitFx.transform.rotation);
					fx.GetComponent<ParticleSystem>().startRotation = Random.Range(0, 180);
				}
			}
			if(victims.Length > 0){
				CamShaker.instance.Shake(3, 0.1f);
				hitting = true;
				if(timeBreak){
					// Each tick that hits sets the scale to 0.1 again, and count keeps running
					// from the first hit, so a later tick can undo a restore made in Update.
					manager.SetTimeScale (0.1f, true);
				}
			}
			yield return new WaitForSeconds (0.12f);
		}
	}
		
	public void SkillEnd(){
		StopAllCoroutines();
		// Restores the time scale because the coroutine may stop while time is still slowed.
		manager.SetTimeScale( manager.baseTimeScale, true );
		Destroy (gameObject, 0.2f);
	}
}
