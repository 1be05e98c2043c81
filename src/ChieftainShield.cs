/*
 * Forwards the shield's trigger hits to the parent chieftain: a hit on a wall counts as a failed
 * charge, and a hit on a hero counts as a successful one.
 */
using UnityEngine;

public class ChieftainShield : MonoBehaviour {

    private EnemyBoss_BoguChieftain parent;

    private void Start () {
        parent = transform.parent.GetComponent<EnemyBoss_BoguChieftain>();
    }

    private void OnTriggerEnter (Collider other) {
        if(other.CompareTag("Wall")) {
            parent.ChargeFailed();
        } else if(other.CompareTag("Hero")) {
            parent.ChargeSucceed();
        }
    }

}
