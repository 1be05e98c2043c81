/*
 * Forwards AnimationEnd to the parent Prologue_World, ending its wait for the middle animation.
 */
using UnityEngine;

public class Prologue_World_AnimatorListener : MonoBehaviour {

    public void AnimationEnd () {
        transform.parent.GetComponent<Prologue_World>().AnimationEnd();
    }

}
