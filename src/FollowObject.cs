/*
 * Keeps this object on a target after each frame's movement and destroys it once the target is
 * gone, so it destroys itself on its first LateUpdate if SetTarget has not been called.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {

    Vector3 offset;
    Transform target;
    public bool useLerp;
    public float smoothing;

    public GameObject vfx;

    void LateUpdate() {
        if (target) {
            if (useLerp) {
                // This branch ignores offset. Example: smoothing 10 at 60 fps closes about a sixth
                // of the remaining gap per frame.
                transform.position = Vector3.Lerp(transform.position, target.position, smoothing * Time.deltaTime);
            }
            else {
                transform.position = target.position + offset;
            }
            
        }
        else {
            Destroy(gameObject);
        }
    }

    public void SetTarget(Transform newTarget) {
        target = newTarget;
    }

    public void SetTarget(Transform newTarget, Vector3 ofs) {
        target = newTarget;
        offset = ofs;
    }

    public void SpawnVFX() {
        if (vfx) {
            Instantiate(vfx, transform.position, Quaternion.identity);
        }
    }
}
