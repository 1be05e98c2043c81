/*
 * Exposes the most recently awakened ECUIRoot through instance.
 */
using UnityEngine;

public class ECUIRoot : MonoBehaviour {

    public static ECUIRoot instance;

    private void Awake () {
        instance = this;
    }

}
