/*
 * Reports this trigger's body part to the root's EnemyBoss_DragonFormAiden on any trigger entry,
 * and CwBodyPart.other on any exit.
 */
using UnityEngine;

public class CrimsonWyvernColCheck : MonoBehaviour {
    public CwBodyPart part;

    private EnemyBoss_DragonFormAiden parent;

    // Use this for initialization
    void Start () {
        parent = transform.root.GetComponent<EnemyBoss_DragonFormAiden>();
    }

    void OnTriggerEnter (Collider other) {
        parent.SetColCheck(part);
    }

    void OnTriggerExit (Collider other) {
        parent.SetColCheck(CwBodyPart.other);
    }
}
