using UnityEngine;
using EZ_Pooling;

public class ElementalPond : MonoBehaviour {
    public float lifetime;

    public GameObject debuff;

    /// <summary>
    /// Runs on every pool spawn, so each reuse gets its own despawn timer.
    /// </summary>
    void OnSpawned () {
        Invoke("DelayDestroy",lifetime);
    }

    void OnTriggerEnter (Collider other) {
        if (debuff && other.CompareTag("Hero")) {
            GameObject newDebuff = Instantiate(debuff,Vector3.zero,Quaternion.identity);
            newDebuff.GetComponent<PlayerDebuff>().InflictDebuff(other.transform, 0, 3);
            // A single touch both debuffs the hero and returns the pond to the pool; its timer goes
            // with it, so it cannot despawn the pond's next spawn.
            CancelInvoke("DelayDestroy");
            EZ_PoolManager.Despawn(transform);
        }
    }

    void DelayDestroy () {
        EZ_PoolManager.Despawn(transform);
    }
}
