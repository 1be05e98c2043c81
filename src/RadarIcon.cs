/*
 * Keeps a radar marker at a center transform, pointed at its target, and destroys the marker once
 * the target is gone. SetTarget must run before the first LateUpdate.
 */
using UnityEngine;

public class RadarIcon : MonoBehaviour
{
    Transform target;
    Transform center;

    private void LateUpdate()
    {
        transform.position = center.position;
        if(target)
        {
            transform.LookAt(target);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void SetTarget(Transform _target, Transform _center)
    {
        target = _target;
        center = _center;
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}
