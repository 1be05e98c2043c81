/*
 * Damages whatever enters this trigger and applies the optional debuff to a "Hero" that is neither
 * blocking nor guarding. With swapCollider set, Update flips the collider every interval (0.2 s),
 * so a target standing in the beam leaves and re-enters and is hit about every 0.4 s. StartAttack
 * must run before Update toggles anything, because it fetches the collider.
 */
using UnityEngine;

public class BoguWarlockLaser : MonoBehaviour {

    public GameObject debuff;
    public float debuffDuration;
    public bool swapCollider;

    Transform projSource;
    Collider col;
    float damage;
    float timer;
    float interval = 0.2f;

    void Update() {
        if (swapCollider) {
            timer += Time.deltaTime;
            if (timer >= interval) {
                col.enabled = !col.enabled;
                timer = 0f;
            }
        }
    }

    public void StartAttack(Transform source, float dmg) {
        projSource = source;
        damage = dmg;
        col = GetComponent<Collider>();
    }

    void OnTriggerEnter(Collider other) {
        Transform t = other.transform;
        PlayerHealth ph = t.GetComponent<PlayerHealth>();
        try {
            // A collider without PlayerHealth leaves ph null, so this call throws and the empty
            // catch drops the hit.
            ph.TakeDamage(projSource, damage);
            if (!ph.block && !ph.guard) {
                if (debuff && t.CompareTag("Hero")) {
                    if (!(ph.block || ph.guard)) {
                        GameObject d = Instantiate(debuff, Vector3.zero, Quaternion.identity);
                        d.GetComponent<PlayerDebuff>().InflictDebuff(t, damage, debuffDuration);
                    }

                }
            }
        }
        catch {
        }
    }
}
