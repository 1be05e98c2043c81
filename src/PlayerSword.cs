/*
 * Handles the player's weapon hits. When its trigger touches an object tagged Enemy or Chest,
 * OnTriggerEnter rolls damage and a critical hit from the root PlayerStatus, then damages the
 * enemy or opens the chest. It also plays sounds, spawns pooled effects and shakes the camera. A
 * final attack slows time through GameManager, and Update restores the base time scale once the
 * hitting flag has run long enough. Soul-related steps read from and feed the SoulControl on the
 * player.
 */
using UnityEngine;

public class PlayerSword : MonoBehaviour 
{
    PlayerStatus status;
    AudioSource m_audio;
    GameManager gm;

    public AudioClip hitSound;
    public AudioClip critSound;
    public Transform hitFx;
    public float yOffset;
    public bool timeBreak;
    float count;
    bool hitting;

    public GameObject soulHitFx;
    [Header("Soul Collector only")]
    public bool isSoul;
    public bool isFinalAtk;
    public AudioClip clawHit;
    SoulControl soulControl;


    // Use this for initialization
    void Start () 
    {
        // Status and audio come from the root object, so the weapon has to sit inside the player's
        // hierarchy.
        status = transform.root.GetComponent<PlayerStatus>();
        m_audio = transform.root.GetComponent<AudioSource>();
        gm = GameManager.instance;
        if(isSoul)
        {
            soulControl = status.GetComponent<SoulControl>();
        }
    }

    void Update()
    {
        if(!timeBreak) { return; }

        if(hitting)
        {
            count += Time.deltaTime;
            // Adds Time.deltaTime from the hit until 0.015 has passed, then clears the count so
            // the next final attack starts from zero.
            if (count >= 0.015f)
            {
                gm.SetTimeScale(gm.baseTimeScale, true);
                count = 0f;
                hitting = false;
            }
        }
    }
	
	void OnTriggerEnter(Collider other)
	{
        string tag = other.transform.tag;
        if (tag == "Enemy" || tag == "Chest")
        {
            bool kill;
            // Damage varies by 5% either way: a damage of 100 gives a value between 95 and 105.
            float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);
            // The integer overload returns 0 to 99, so a critical of 10 matches 11 of the 100
            // values (0 through 10).
            float rand = Random.Range(0, 100);
            bool crit = rand <= status.critical;

            if (isFinalAtk)
            {
                hitting = true;
                gm.SetTimeScale(0.1f, true);
            }

            bool effect = false;
            if(soulControl)
            {
                effect = soulControl.empoweredSlash;
            }

            if (isFinalAtk)
            {
                effect = true;
            }

            float lifesteal = status.lifesteal;
            if(isSoul)
            {
                // Each soul adds two percentage points: 5 souls on top of a lifesteal of 10 give a
                // 20% chance to heal 3 or 4.
                lifesteal += soulControl.soulAmount * 2f;
            }
            
            // Any exception in these steps ends the rest of this hit without leaving the handler.
            try
            {
                Transform target = other.transform;
                if (target.CompareTag("Enemy"))
                {
                    target.GetComponent<EnemyHealth>().TakeDamage(status.transform, dmg, crit, 1.0f, effect, out kill);
                    if(crit)
                    {
                        HudManager.instance.CritFx(other.transform, false, AttackType.slash);
                    }

                    if(Random.Range(0, 100) < lifesteal)
                    {
                        status.health.Heal(Random.Range(3, 5));
                    }

                    if(Random.Range(0, 100) < status.manasteal)
                    {
                        status.RecoverMP(Random.Range(3, 5));
                    }
                }

                if(target.CompareTag("Chest"))
                {
                    target.GetComponent<TreasureChest>().Open();
                }

                if(crit && critSound && !isFinalAtk)
                {
                    m_audio.PlayOneShot(critSound);
                }
                else if(hitSound && !isFinalAtk)
                {
                    m_audio.PlayOneShot(hitSound);
                }

                // <-- Soul Collector skill related
                if(isFinalAtk)
                {
                    // A final attack or an empowered slash adds a soul, spawns the soul effect
                    // three units above the target and shakes the camera; the final attack also
                    // skips the normal hit sound and the pooled hit effect.
                    soulControl.AddSoul();
                    Instantiate(soulHitFx, target.position + 3f * Vector3.up, Quaternion.identity);
                    if(clawHit)
                    {
                        m_audio.PlayOneShot(clawHit);
                    }
                    CamShaker.instance.Shake(3f, 0.1f);
                }
                else if(effect)
                {
                    soulControl.AddSoul();
                    Instantiate(soulHitFx, target.position + 3f * Vector3.up, Quaternion.identity);
                    if (clawHit)
                    {
                        m_audio.PlayOneShot(clawHit);
                    }
                    CamShaker.instance.Shake(3f, 0.1f);
                }
                // -->

                if (hitFx && !isFinalAtk)
                {
                    EZ_Pooling.EZ_PoolManager.Spawn(hitFx, target.position + 3f * Vector3.up, hitFx.transform.rotation);
                }
            }
            catch
            {
                
            }
        }
	}

    
}
