using UnityEngine;

public class SoulScythe : MonoBehaviour {
	EnemyStatus status;
	AudioSource m_audio;

	GameManager gm;

	public AudioClip hitSound;
	public Transform hitFx;

	public float yOffset;

	public bool timeBreak = false;

	float count = 0;
	bool hitting = false;

	// Use this for initialization
	void Start () {
		// Stats and audio come from the root object, so the scythe must sit under the monster's
		// hierarchy.
		status = transform.root.GetComponent<EnemyStatus>();
		m_audio = transform.root.GetComponent<AudioSource>();
		gm = GameManager.instance;
	}

	void Update () {
		if (timeBreak) {
			if (hitting) {
				count += Time.deltaTime;
				// Unscaled-looking threshold but deltaTime is scaled, so a slow hit pause lasts
				// longer in real time; resets count and hitting so the restore runs once per hit.
				if (count >= 0.02f) {
					gm.SetTimeScale (gm.baseTimeScale, true);
					count = 0;
					hitting = false;
				}
			}
		}
	}

	void OnTriggerEnter(Collider other){
		string _tag = other.transform.tag;

		if (_tag == "Hero") {
			//Random damage to not be boring
			float _damage = Random.Range(0.95f*status.damage, 1.05f*status.damage);

			try{
				Transform hero = other.transform;
				
				if (hero.CompareTag ("Hero")) {
					hero.GetComponent<PlayerHealth>().TakeDamage(status.transform, _damage);
				}


				//Play the sound at the monster so the hero can hear it if hes dumb
				if (hitSound) {
					m_audio.PlayOneShot(hitSound);
				}
				
				//Give the impact some flavor
				if (hitFx) {
					// Effect spawns three units above the hero's pivot, not at the contact point.
					EZ_Pooling.EZ_PoolManager.Spawn(hitFx, hero.position + Vector3.up * 3, hitFx.transform.rotation);
				}

			}catch{
				//Hit something with Hero tag that was not "Hero"
			}
		}
	}

}
