/*
 * Applies an enemy weapon's hits to the hero. On a trigger touch with an object tagged Hero, it
 * deals damage rolled from the root EnemyStatus and plays a sound and a pooled effect. It can also
 * shake the camera and slow time. Update then restores GameManager's base time scale once tbTime
 * of Time.deltaTime has passed.
 */
using UnityEngine;

public class SoulCollectorScythe : MonoBehaviour 
{
    EnemyStatus status;
    AudioSource m_audio;
    GameManager gm;

    public AudioClip hitSound;
    public Transform hitFx;
    public float yOffset;
    public bool timeBreak;
    float count;
    bool hitting;
    public float customTimeBreak;
    float tbTime;
    public bool shake;


    // Use this for initialization
    void Start ()
    {
        status = transform.root.GetComponent<EnemyStatus>();
        m_audio = transform.root.GetComponent<AudioSource>();
        gm = GameManager.instance;
        // Falls back to 0.2 when customTimeBreak is zero or negative.
        tbTime = (customTimeBreak > 0f) ? customTimeBreak : 0.2f;
    }

    void Update()
    {
        if(!timeBreak) { return; }

        if(hitting)
        {
            count += Time.deltaTime;
            if (count >= tbTime)
            {
                gm.SetTimeScale(gm.baseTimeScale, true);
                count = 0f;
                hitting = false;
            }
        }
    }
	
	void OnTriggerEnter(Collider other)
	{
        if (other.transform.tag == "Hero")
        {
            // Damage stays within 5% of status.damage, for example 190 to 210 for a damage of 200.
            float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);
            
            try
            {                
                // Exceptions from these steps are caught and ignored, so a failing step skips the
                // ones after it.
                Transform target = other.transform;
                if (target.CompareTag("Hero"))
                {
                    target.GetComponent<PlayerHealth>().TakeDamage(status.transform, dmg);
                }

                if(hitSound)
                {
                    m_audio.PlayOneShot(hitSound);
                }

                if(hitFx)
                {
                    EZ_Pooling.EZ_PoolManager.Spawn(hitFx, target.position + 3f * Vector3.up, hitFx.transform.rotation);
                }

                if(shake)
                {
                    CamShaker.instance.ShakeWithParam(0.4f, 0.2f);
                }
                if(timeBreak)
                {
                    GameManager.instance.SetTimeScale(0.1f, true);
                }

                // This is set on every hit, but Update counts it down only when timeBreak is on.
                hitting = true;
            }
            catch
            {
                
            }
        }
	}

    
}
