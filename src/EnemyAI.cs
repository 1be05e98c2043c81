/*
 * Base class for enemy behaviours, used by callers that don't know the concrete enemy type. Every
 * hook is an empty virtual that subclasses override as needed. Freeze is the one hook that does
 * work here: it records the Freeze source, which overrides are expected to keep by calling base
 * first.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour {

    public bool isFrozen;
    public bool freezeImmunity;

    /// <summary>
    /// This is set on every Freeze call, even for freeze-immune enemies, because the subclasses
    /// call base before checking freezeImmunity.
    /// </summary>
    [HideInInspector]
    public Freeze freezer;

    public virtual void Pull (Transform source, float distance, float maxDistance) {

    }

    public virtual void Hit () {

    }

    public virtual void Dead () {

    }

    public virtual void SetTarget (Transform source) {

    }

    public virtual void SetMove (bool state) {
        
    }

    public virtual void OneMinionKilled () {}

    public virtual void BerserkThresholdBreached () {}

    public virtual void UltHalfThresholdBreached () {}
    public virtual void UltQuarterThresholdBreached () {}
    public virtual void FiftyThresholdBreached () {}
    public virtual void ShieldBreak () {}

    public virtual void ForceSnare () {}

    public virtual void Release () {}

    public virtual void Freeze (Freeze src) {
        freezer = src;
    }

    public virtual void EndFreeze () {}
}
