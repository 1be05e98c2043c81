/*
 * Moves an enemy projectile forward along its own z axis after Shoot, optionally turning toward
 * the player, and after destroyTime seconds returns it to the EZ pool or destroys it. A trigger
 * contact starts CommenceAttack, which waits for the end of the frame, damages the PlayerHealth of
 * whatever it touched, applies debuff and stun, then removes a destroyOnCollide projectile.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class EnemyProjectile : MonoBehaviour
{
    public Transform hitFx;
    public float travelSpeed;
    public float destroyTime;
    public float stunduration;
    public GameObject debuff;
    public float debuffDuration;
    public bool destroyOnCollide = true;
    public bool destroyToPool = true;
    public bool isFlame;
    public XftWeapon.XWeaponTrail trail;
    bool traveling;
    float time;
    int count;
    Transform projSource;
    Transform target;
    Collider col;
    float damage;
    public bool homing;
    public float rotateSpeed;
    Transform lockedTarget;
    float turnRate = 0.5f;
    float maxTurn = 30f;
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
        if (homing)
        {
            // Homing keeps the projectile's own height and turns at most rotateSpeed degrees per
            // second; it needs target set by Shoot.
            Vector3 targetPosition = new Vector3(target.position.x, transform.position.y, target.position.z);

            var targetRotation = Quaternion.LookRotation(targetPosition - transform.position);
            transform.eulerAngles = Quaternion.RotateTowards(from: transform.rotation, to: targetRotation, maxDegreesDelta: rotateSpeed * Time.deltaTime).eulerAngles;
        }
        transform.Translate(new Vector3(0, 0, travelSpeed * Time.deltaTime));
        time += Time.deltaTime;
        if (time > destroyTime)
        {
            // State is reset so a pooled copy starts fresh on its next Shoot.
            time = 0;
            traveling = false;
            if (trail)
                trail.Deactivate();
            if (destroyToPool)
            {
                EZ_Pooling.EZ_PoolManager.Despawn(transform);
            }
            else
                Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// Must be called after spawning: it alone starts travel, re-enables the collider and sets the
    /// damage and source passed to PlayerHealth.
    /// </summary>
    public void Shoot(Transform source, float dmg)
    { 
        projSource = source;
        damage = dmg;
        traveling = true;
        col.enabled = true;
        if (trail)
            trail.Activate();

        if (homing)
        {
            target = ActivePlayer.instance.transform;
        }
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
        // Any exception is swallowed, for example when the touched object has no PlayerHealth; the
        // projectile is still removed below.
        try
        {
            targetHealth.TakeDamage(projSource, damage);
            if (debuff)
            { 
                // Debuffs reach only the Hero and only when it is neither blocking nor guarding; a
                // silence is not added if one is already shown.
                if(target.CompareTag("Hero"))
                {
                    if(!(targetHealth.block || targetHealth.guard))
                    {
                        if (debuff.GetComponent<PlayerDebuff>().type == DebuffType.silence)
                        {
                            //dont instantiate debuff if it's already active
                            if (!BuffNotif.instance.silenceInstanced)
                            {
                                var tmp = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                                tmp.GetComponent<PlayerDebuff>().InflictDebuff(target, damage, debuffDuration);
                            }
                        }
                        else
                        {
                            var tmp = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                            tmp.GetComponent<PlayerDebuff>().InflictDebuff(target, damage, debuffDuration);
                        }
                    }
                }
            }
            if (stunduration > 0)
                targetHealth.Stun(stunduration);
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
    /// <summary>
    /// Used on impact and by other callers: resets state, plays hitFx, stops the trail, then
    /// despawns or destroys.
    /// </summary>
    public void DestroyProjectile()
    {
        time = 0;
        traveling = false;
        if (hitFx)
        {
            EZ_Pooling.EZ_PoolManager.Spawn(hitFx, transform.position, transform.rotation);
        }
        if (trail)
            trail.Deactivate();

        if (destroyToPool)
        {
            EZ_Pooling.EZ_PoolManager.Despawn(transform);
        }
        else
            Destroy(gameObject);
    }
    /// <summary>
    /// Same removal without the hit effect.
    /// </summary>
    public void DestroySilent()
    {
        time = 0;
        traveling = false;

        if (trail)
            trail.Deactivate();

        if (destroyToPool)
        {
            EZ_Pooling.EZ_PoolManager.Despawn(transform);
        }
        else
            Destroy(gameObject);
    }
    /// <summary>
    /// Called by the seeker child; turns toward newTarget around y over turnRate seconds through
    /// iTween, and forward movement then carries it that way.
    /// </summary>
    public void SetLockedTarget(Transform newTarget)
    {
        lockedTarget = newTarget;
        iTween.LookTo(gameObject, iTween.Hash("looktarget", lockedTarget, "axis", "y", "time", turnRate));
    }
}
