/*
 * Lobs a bomb to a scattered point near the target and, on landing, damages each Hero-layer
 * collider within explosionRadius. Shoot starts three tweens together. The core rises lobHeight
 * over the first half of travelSpeed and falls back over the second half, while the whole object
 * slides linearly to the ground point. When the slide completes, it calls Explode. travelSpeed is
 * therefore a flight time in seconds.
 */
using UnityEngine;

public class EnemyBomb : MonoBehaviour {

    public GameObject core;
    public float lobHeight = 4f;
    public GameObject hitFx;

    public float travelSpeed;
    public float lobRandomDist;
    public float explosionRadius;
    public float destroyTime;

    Transform projSource;
    Vector3 targetPos;
    float damage;
 

    public void Shoot(Transform source, float dmg, Vector3 target) {
        projSource = source;
        damage = dmg;
        // Each axis is offset by up to lobRandomDist either way: with target x 5 and lobRandomDist
        // 2, x lands between 3 and 7. y is fixed at 0.01 whatever the target's height.
        float x = target.x - Random.Range(-1f, 1f) * lobRandomDist;
        float z = target.z - Random.Range(-1f, 1f) * lobRandomDist;
        targetPos = new Vector3(x, 0.01f, z);

        iTween.MoveBy(core, iTween.Hash("y", lobHeight, "time", travelSpeed / 2, "easeType", iTween.EaseType.easeOutQuad));
        iTween.MoveBy(core, iTween.Hash("y", -lobHeight, "time", travelSpeed / 2, "delay", travelSpeed / 2, "easeType", iTween.EaseType.easeInCubic));
        iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "time", travelSpeed, "easeType", iTween.EaseType.linear, "oncomplete", "Explode"));
    }

    void Explode() {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionRadius, 1 << LayerMask.NameToLayer("Hero"));
        for (int i = 0; i < hitColliders.Length; i++) {
            // Each collider on the Hero layer must carry PlayerHealth; there is no catch here.
            hitColliders[i].GetComponent<PlayerHealth>().TakeDamage(projSource, damage);
            
        }
        CamShaker.instance.Shake(1, 1);
        if (hitFx) {
            Instantiate(hitFx, transform.position, transform.rotation);
        }
        // The bomb stays in place for destroyTime after landing before it is removed.
        Destroy(gameObject, destroyTime);
    }
}
