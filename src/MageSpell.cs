/*
 * A delayed area spell. Set stores the caster and damage, places an optional warning marker and
 * schedules Attack after delay seconds. Attack shakes the camera, removes the marker, spawns the
 * particle and checks a sphere of radius range on the Hero layer. Only the first collider found
 * takes damage, and unless it blocks or guards it also gets the optional debuff and stun. The
 * spell destroys itself after attacking, and OnDestroy removes the marker if the spell is
 * destroyed first.
 */
using UnityEngine;

public class MageSpell : MonoBehaviour
{
    public GameObject particle;
    public GameObject warningPrefab;
    public float delay;
    public float range;
    public float debuffDuration = 3f;
    public GameObject debuff;
    public float shakeMagnitude = 0.2f;
    public float shakeDuration = 0.2f;
    public float stunDuration;

    public bool isFlame;

    GameObject warning;
    Transform src;
    float dmg;
   
    public void Set(Transform source, float damage)
    {
        src = source;
        dmg = damage;
        if (warningPrefab) {
            warning = Instantiate(warningPrefab, transform.position, transform.rotation);
        }
        Invoke("Attack", delay);
    }

    void Attack() {
        CamShaker.instance.EarthQuake(shakeMagnitude, shakeDuration);
        if (warning) {
            Destroy(warning.gameObject);
        }
        // The particle keeps its prefab's own rotation, not the spell's.
        Instantiate(particle, transform.position, particle.transform.rotation);
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, range, 1 << LayerMask.NameToLayer("Hero"));
        if (hitColliders.Length > 0) {
            try {
                // Only the first collider returned is hit. If it lacks PlayerHealth or the debuff
                // lacks PlayerDebuff, the catch drops the error and the spell is still destroyed.
                PlayerHealth phealth = hitColliders[0].GetComponent<PlayerHealth>();
                phealth.TakeDamage(src, dmg);
                if (phealth.block || phealth.guard) {
                }
                else {
                    if (debuff) {
                        GameObject d = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                        d.GetComponent<PlayerDebuff>().InflictDebuff(hitColliders[0].transform, dmg, debuffDuration);
                    }

                    if (stunDuration > 0) {
                        hitColliders[0].GetComponent<PlayerHealth>().Stun(stunDuration);
                    }
                }
                
            }
            catch {

            }
        }
        
        Destroy(gameObject);
    }

    void OnDestroy() {
        if (warning) {
            Destroy(warning.gameObject);
        }
    }
}
