/*
 * Runs a boss's falling-ice attack. StartAttack records the caster, the damage and a transform to
 * chase, then starts a coroutine that drops ten icicles with a damage burst under each. Meanwhile
 * LateUpdate eases the parent object, not this one, toward the chased transform. The parent is
 * destroyed at the end, so this component must sit under a parent.
 */
using UnityEngine;
using System.Collections;

public class BoguWarlockIcicleShower : MonoBehaviour {
    public GameObject iceDrop;
    public GameObject iceBurst;
    public float smoothing;

    Transform projSource;
    Transform target;
    Transform parent;
    float dmg;

    public void StartAttack(Transform source, float damage, Transform followTarget) {
        projSource = source;
        dmg = damage;
        target = followTarget;
        parent = transform.parent;
        StartCoroutine(IceRain());
    }

    void LateUpdate() {
        if (target) {
            parent.position = Vector3.Lerp(parent.position, target.position, smoothing * Time.deltaTime);
        }
    }

    IEnumerator IceRain() {
        // SpecialAttackEnd runs before the first drop; source must carry EnemyBoss_BoguWarlock or
        // this line throws.
        projSource.GetComponent<EnemyBoss_BoguWarlock>().SpecialAttackEnd();
        for (int i = 0; i < 10; i++) {
            GameObject ice = Instantiate(iceDrop, transform.position, Quaternion.identity);
            // The drop tweens to y 0 over 0.5 s and is destroyed at the same 0.5 s, so it vanishes
            // as it lands; the burst spawned at the parent's position is what deals damage.
            iTween.MoveTo(ice, iTween.Hash("y", 0, "time", 0.5f, "easetype", iTween.EaseType.linear));
            Destroy(ice, 0.5f);
            GameObject burst = Instantiate(iceBurst, parent.position, Quaternion.identity);
            burst.GetComponent<MageSpell>().Set(projSource, dmg);
            // Each wait is 0.51 s, just over a drop's 0.5 s life; ten drops take about 5.1 s, plus
            // the final 0.5 s before the parent is destroyed.
            yield return new WaitForSeconds(0.51f);
        }

        yield return new WaitForSeconds(0.5f);
        Destroy(parent.gameObject);
    }
}
