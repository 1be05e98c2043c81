/*
 * A boss projectile that flies along its own z axis at travelSpeed until destroyTime has passed,
 * carrying one orb per listed debuff. Shoot arms it: it stores damage, stun time and the debuff
 * list, enables the collider and parents an orb to each orbPos slot. On a trigger hit it waits
 * until end of frame and deals damage. Unless the target blocks or guards, it then applies at most
 * one burn and one freeze debuff, with durations scaled by how many of each were listed, plus any
 * stun. SetLockedTarget turns it toward a target about the y axis.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoguWarlockProjectile : MonoBehaviour {

    public float travelSpeed;
    public float destroyTime;

    public GameObject[] debuffList;
    public Transform[] orbPos;
    public GameObject[] orbPrefab;

    float debuffDuration;
    float stunduration;

    bool traveling;    
    float time;
    int count;

    Transform projSource;
    Transform target;
    Collider col;
    float damage;
    Transform lockedTarget;

    List<DebuffType> debuff = new List<DebuffType>();

    float turnRate = 0.5f;
    float maxTurn = 30f;
    void Awake() {
        col = GetComponent<Collider>();
    }

    void Update() {
        if (traveling) {
            transform.Translate(new Vector3(0, 0, travelSpeed * Time.deltaTime));
            time += Time.deltaTime;
            if (time > destroyTime) {
                DestroyProjectile();
            }
        }
    }

    /// <summary>
    /// debuffs.Count must not exceed orbPos.Length, and orbPrefab needs three entries, for burn,
    /// freeze and none in that order.
    /// </summary>
    public void Shoot(Transform source, float dmg, float stunTime, List<DebuffType> debuffs, float debuffTime) {
        projSource = source;
        damage = dmg;
        
        traveling = true;
        col.enabled = true;
        stunduration = stunTime;
        debuffDuration = debuffTime;
        // The caller's list is kept by reference, so changes the caller makes later are seen when
        // the hit is resolved.
        debuff = debuffs;
       

        for (int i = 0; i < debuff.Count; i++) {
            GameObject orbType = null;
            // A debuff value outside these three cases leaves orbType null, and Instantiate then
            // throws, so Shoot stops before the remaining orbs.
            switch (debuff[i]) {
                case DebuffType.burn: orbType = orbPrefab[0]; break;
                case DebuffType.freeze: orbType = orbPrefab[1]; break;
                case DebuffType.none: orbType = orbPrefab[2]; break;
            }
            GameObject orb = Instantiate(orbType, orbPos[i].position, Quaternion.identity);
            // Parenting each orb to its slot makes it travel and turn with the projectile.
            orb.transform.parent = orbPos[i];
        }
    }

    void OnTriggerEnter(Collider other) {
        // Each trigger entry starts its own attack coroutine, and nothing here keeps a second
        // collider from being hit as well.
        StartCoroutine(CommenceAttack(other.transform));
    }

    IEnumerator CommenceAttack(Transform target) {
        PlayerHealth targetHealth = target.GetComponent<PlayerHealth>();
        int burnCount = 0;
        int freezeCount = 0;
        yield return new WaitForEndOfFrame();
        
        try {
            targetHealth.TakeDamage(projSource, damage);
            if (!targetHealth.block && !targetHealth.guard) {
                // Example: debuffs [burn, burn, freeze] with debuffTime 2 give burnCount 2 and
                // freezeCount 1, so one burn debuff of 4 s and one freeze debuff of 2 s; none
                // entries add nothing.
                for (int i = 0; i < debuff.Count; i++) {
                    if (debuff[i] == DebuffType.burn) {
                        burnCount++;
                    }
                    else if (debuff[i] == DebuffType.freeze) {
                        freezeCount++;
                    }
                }
                if (burnCount > 0 && target.CompareTag("Hero")) {                    
                    GameObject d = Instantiate(debuffList[0], Vector3.zero, Quaternion.identity);
                    d.GetComponent<PlayerDebuff>().InflictDebuff(target, damage, debuffDuration * burnCount);
                }
                if (freezeCount > 0 && target.CompareTag("Hero")) {
                    GameObject d = Instantiate(debuffList[1], Vector3.zero, Quaternion.identity);
                    d.GetComponent<PlayerDebuff>().InflictDebuff(target, damage, debuffDuration * freezeCount);
                }

                if (stunduration > 0) {
                    targetHealth.Stun(stunduration);
                }
            }
        }
        catch {
        }
    }

    public void DestroyProjectile() {
        time = 0;
        traveling = false;
        Destroy(this.gameObject);
    }

    public void SetLockedTarget(Transform newTarget) {
        lockedTarget = newTarget;
        // LookTo turns the projectile once over turnRate (0.5 s) about the y axis only; it does
        // not keep tracking afterwards.
        iTween.LookTo(gameObject,iTween.Hash("looktarget", lockedTarget, "axis", "y", "time", turnRate));
    }
}
