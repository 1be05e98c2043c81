/*
 * Drives a thrown projectile that flies to a randomly offset point near a target, waits, then
 * flies back to whoever threw it. Shoot must be called after spawning: it stores the thrower,
 * damage and target, then starts the Go coroutine. When the return flight completes, iTween calls
 * GetWeapon, which tells the thrower its weapon is back and destroys the projectile. Heroes
 * touched along the way take damage.
 */
using System.Collections;
using System.Collections.Generic;
using EZ_Pooling;
using UnityEngine;

public class EnemyBoomerang : MonoBehaviour
{
    public Transform hitFx;
    public AudioClip hitsound;
    public float travelSpeed;
    public float stationaryTime;
    public bool soulScythe;
    float delay;
    int count;
    Transform projSource;
    Vector3 targetPos;
    Collider col;
    AudioSource m_audio;
    /// <summary>
    /// Seconds between collider toggles in Update.
    /// </summary>
    float interval = 0.1f;
    float timer;

    private float damage;
    void Start()
    {
        col = GetComponent<Collider>();
        if (hitsound)
        {
            m_audio = gameObject.AddComponent<AudioSource>();
        }
    }

    void Update()
    {
        timer += Time.deltaTime;
        // Every interval the collider is flipped on or off, so a hero who stays inside can be
        // entered, and hit, again.
        if (timer >= interval)
        {
            col.enabled = !col.enabled;
            timer = 0;
        }
    }

    public void Shoot(Transform source, float dmg, Vector3 target)
    {
        targetPos = target;
        projSource = source;
        damage = dmg;
        StartCoroutine(Go());
    }


    IEnumerator Go()
    {
        // Random.Range(-1f, 1f) * 2 gives an offset in [-2, 2]. For example, 0.5 moves x to
        // targetPos.x - 1. The y stays at the projectile's own height so the flight is level.
        float randomX = targetPos.x - Random.Range(-1f, 1f) * 2;
        float randomZ = targetPos.z - Random.Range(-1f, 1f) * 2;
        var target = new Vector3(randomX, transform.position.y, randomZ);

        iTween.MoveTo(
            gameObject,
            iTween.Hash("position", target, "speed", travelSpeed, "easetype", iTween.EaseType.linear)
        );
        yield return new WaitForSeconds(stationaryTime);
        // If the thrower has been destroyed, reading projSource.position throws, and the
        // projectile removes itself instead of returning.
        try
        {
            iTween.MoveTo(
                gameObject,
                iTween.Hash(
                    "position",
                    projSource.position,
                    "speed",
                    travelSpeed,
                    "easetype",
                    iTween.EaseType.linear,
                    "oncomplete",
                    "GetWeapon"
                )
            );
        }
        catch
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Called by iTween when the return flight ends. soulScythe picks which thrower component gets
    /// the weapon back.
    /// </summary>
    void GetWeapon()
    {
        if (soulScythe)
        {
            try
            {
                projSource.GetComponent<EnemyBoss_SoulCollector>().GetWeapon();
            }
            catch { }
        }
        else
        {
            try
            {
                projSource.GetComponent<EnemyAI_Boomer>().GetWeapon();
            }
            catch { }
        }

        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Hero"))
        {
            other.GetComponent<PlayerHealth>().TakeDamage(projSource, damage);
            if (hitFx)
            {
                EZ_PoolManager.Spawn(
                    hitFx,
                    transform.position + (Vector3.up * 3),
                    hitFx.transform.rotation
                );
            }
            // m_audio only exists when hitsound was set in Start, so this check also guards it.
            if (hitsound)
            {
                m_audio.PlayOneShot(hitsound);
            }
        }
    }
}
