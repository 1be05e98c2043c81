/*
 * Makes a damaging trigger zone that hurts heroes who enter it. After SetStatus arms it, the zone
 * pulses its collider on and off until its lifetime runs out.
 */
using UnityEngine;

public class CrimsonWyvernBlaster : MonoBehaviour {

    public float lifetime;
    private float lifeTimer;
    private float swapTimer;
    private bool activ;
    private Collider col;
    public float customSpawTime;
    private float swapTime;
    
    private Transform source;
    private float damage;

    public void SetStatus (Transform src, float dmg) {
        activ = true;
        col = GetComponent<Collider>();
        source = src;
        damage = dmg;

        // A customSpawTime of zero or less falls back to 0.2 seconds per on or off phase.
        swapTime = customSpawTime > 0 ? customSpawTime : 0.2f;
    }

    private void Update () {
        if(!activ) return;
        lifeTimer += Time.deltaTime;
        // Once lifetimeTimer reaches lifetime, activ goes false and the early return in Update
        // stops further toggling.
        if(lifeTimer >= lifetime) {
            activ = false;
        }
        swapTimer += Time.deltaTime;
        // Flipping the collider lets OnTriggerEnter fire again for a hero still inside. With a
        // swapTime of 0.2, there is one on phase every 0.4 seconds.
        if(swapTimer >= swapTime) {
            col.enabled = !col.enabled;
            swapTimer = 0;
        }
    }

    private void OnTriggerEnter (Collider other) {
        Debug.Log("hitting " + other.name);
        if(other.transform.CompareTag("Hero")) {
            Debug.Log("dmg " + other.name);
            PlayerHealth h = other.GetComponent<PlayerHealth>();
            // Any exception from the damage call is discarded, including one where the hero has no
            // PlayerHealth.
            try {
                h.TakeDamage(source, damage);
            } catch { }
        }
    }

}
