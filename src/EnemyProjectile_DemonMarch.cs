/*
 * A straight-flying enemy projectile: after Shoot it moves along its own z at travelSpeed and
 * despawns or is destroyed after destroyTime seconds. Trigger contact runs CommenceAttack, which
 * waits for the end of the frame, damages PlayerHealth, and removes a destroyOnCollide projectile
 * with its hit effect; it has no homing, trail, debuff or stun.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class EnemyProjectile_DemonMarch : MonoBehaviour
{
    public Transform hitFx;
    public float travelSpeed;
    public float destroyTime;
    public bool destroyOnCollide = true;
    public bool destroyToPool = true;
    bool traveling;
    float time;
    int count;
    Transform projSource;
    Transform target;
    Collider col;
    float damage;
    // Use this for initialization
    void Awake ()
    {
        col = GetComponent<Collider>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (!traveling)
            return;

        transform.Translate(new Vector3(0, 0, travelSpeed * Time.deltaTime));
        time += Time.deltaTime;
        if (time > destroyTime)
        {
            // The timer resets so a pooled instance can be reused.
            time = 0;
            traveling = false;
            if (destroyToPool)
            {
                EZ_Pooling.EZ_PoolManager.Despawn(transform);
            }
            else
                Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// Required after spawning to start travel and arm the collider.
    /// </summary>
    public void Shoot(Transform source, float dmg)
    { 
        projSource = source;
        damage = dmg;
        traveling = true;
        col.enabled = true;
    }
    void OnTriggerEnter(Collider other)
    {
        StartCoroutine(CommenceAttack(other.transform));
    }

    IEnumerator CommenceAttack(Transform target)
    {
        PlayerHealth targetHealth = target.GetComponent<PlayerHealth>();
        yield return new WaitForEndOfFrame();
        // A second trigger of the same frame finds the collider already off and does nothing.
        if (destroyOnCollide && !col.enabled)
            yield break;
        if (destroyOnCollide)
            col.enabled = false;
        // Exceptions, such as touching an object without PlayerHealth, are swallowed.
        try
        {
            targetHealth.TakeDamage(projSource, damage);
        }
        catch { }

        // DestroyProjectile spawns the hit effect of a projectile that goes on impact.
        if (hitFx && !destroyOnCollide)
        {
            EZ_Pooling.EZ_PoolManager.Spawn(hitFx, this.transform.position, this.transform.rotation);
        }
        if(destroyOnCollide)
            DestroyProjectile();
        else
        {
            yield return new WaitForSeconds(1);
            col.enabled = true;
        }
    }
    public void DestroyProjectile()
    {
        time = 0;
        traveling = false;
        if (hitFx)
        {
            EZ_Pooling.EZ_PoolManager.Spawn(hitFx, transform.position, transform.rotation);
        }
        if (destroyToPool)
        {
            EZ_Pooling.EZ_PoolManager.Despawn(transform);
        }
        else
            Destroy(gameObject);
    }
}
