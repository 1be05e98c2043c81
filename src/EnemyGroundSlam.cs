/*
 * Deals an area hit around its position as soon as SetDamage gives it a source and damage, and may
 * spawn a debuff on each player struck.
 */
using UnityEngine;

public class EnemyGroundSlam : MonoBehaviour
{
    Transform source;
    float damage;
    public float radius;

    public GameObject debuff;
    public float debuffDuration;

    public void SetDamage(Transform src, float dmg)
    {
        damage = dmg;
        source = src;
        Explode();
    }

    void Explode()
    {
        // Every collider on the Hero layer within radius takes damage, each in its own try so one
        // failure does not stop the rest.
        Collider[] hit = Physics.OverlapSphere(transform.position, radius, 1 << LayerMask.NameToLayer("Hero"));
        if (hit.Length > 0)
        {
            foreach (Collider t in hit)
            {
                try
                {
                    PlayerHealth heroHealth = t.GetComponent<PlayerHealth>();
                    heroHealth.TakeDamage(source, damage);
                    // apply debuff to player only
                    if (debuff && t.CompareTag("Hero"))
                    {
                        // Damage has already been dealt; only the debuff is skipped for a
                        // blocking, guarding or immune player.
                        if (heroHealth.block || heroHealth.guard || heroHealth.immune) continue;
                        GameObject g = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                        g.GetComponent<PlayerDebuff>().InflictDebuff(t.transform, damage, debuffDuration);
                    }
                }
                catch { }
            }
        }
    }
}
