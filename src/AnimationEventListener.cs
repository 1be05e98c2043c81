/*
 * Parameterless handlers that end this object's life, either destroying it or despawning it
 * through EZ_Pooling as endType chooses, or that act on its "collider" child by removing it or
 * making its EdnaPyroWave burn.
 */
using UnityEngine;
using EZ_Pooling;

public class AnimationEventListener : MonoBehaviour {

    public ShurikenEnd endType;

    void Destroy()
    {
        switch (endType)
        {
            case ShurikenEnd.destroy:
                Destroy(this.gameObject);
                break;
            case ShurikenEnd.ezPooling:
                EZ_PoolManager.Despawn(this.transform);
                break;
        }
        
    }

    void DestroyChildCollider() {
        // If there is no "collider" child, the exception is swallowed and nothing happens.
        try {
            Destroy(transform.FindChild("collider").gameObject);
        }
        catch {}
    }

    void Burn() {
        // A missing child or a child without EdnaPyroWave throws here, and the exception is
        // silently ignored.
        try {
            transform.FindChild("collider").GetComponent<EdnaPyroWave>().Burn();
        }
        catch {}
    }
}
