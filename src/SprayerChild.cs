/*
 * Forwards a "Hero" entering this child's trigger to the parent sprayer's Attack; any exception,
 * such as an unset parent, is swallowed.
 */
using UnityEngine;

public class SprayerChild : MonoBehaviour {
    public EnemyAI_Sprayer parent;

    void OnTriggerEnter(Collider other) {
        try {
            if (other.transform.CompareTag("Hero")) {
                parent.Attack();
            }
        }
        catch {
        }
    }
}
