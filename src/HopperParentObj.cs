/*
 * Moves a hopping enemy in lobbed jumps. Hop picks a scattered landing point and optionally places
 * a warning marker there. It then runs three named tweens: the core's rise "a" and fall "b", each
 * over half of travelSpeed, and the parent's linear slide "c". When the slide completes, it calls
 * Explode, which clears the marker and calls the first child's Smash. Between hops, Update pins
 * the core to the parent's origin and clears any marker. Once core is gone, the parent destroys
 * itself. CancelExplode stops "c" by name and clears isHopping.
 */
using UnityEngine;

public class HopperParentObj : MonoBehaviour {
    public GameObject core;
    public float lobHeight = 4f;
    public float travelSpeed;
    public float lobRandomDist;

    public GameObject warningArea;
    public bool isHopping;

    GameObject warning;
    Vector3 targetPos;
    EnemyAI_Hopper child;

	// Use this for initialization
	void Start () {
        // The first child must carry EnemyAI_Hopper, because Explode calls its Smash.
        child = transform.GetChild(0).GetComponent<EnemyAI_Hopper>();
	}
	
	// Update is called once per frame
	void Update () {
	    if (core != null) {
            if (!isHopping) {
                // Resetting the core every frame while not hopping removes any offset left over
                // from the lob.
                core.transform.localPosition = Vector3.zero;
                DestroyWarning();
            }
        }
        else {
            DestroyWarning();
            Destroy(gameObject);
        }
	}

    public void Hop(Vector3 target) {
        isHopping = true;
        float x = target.x - Random.Range(-1f, 1f) * lobRandomDist;
        float z = target.z - Random.Range(-1f, 1f) * lobRandomDist;
        targetPos = new Vector3(x, 0.01f, z);
        if (warningArea) {
            warning = Instantiate(warningArea, targetPos, Quaternion.identity);
        }
        iTween.MoveBy(core, iTween.Hash("name", "a","y", lobHeight, "time", travelSpeed / 2, "easeType", iTween.EaseType.easeOutQuad));               
        iTween.MoveBy(core, iTween.Hash("name", "b", "y", -lobHeight, "time", travelSpeed / 2, "delay", travelSpeed / 2, "easeType", iTween.EaseType.easeInCubic));
        iTween.MoveTo(gameObject, iTween.Hash("name", "c", "position", targetPos, "time", travelSpeed, "easeType", iTween.EaseType.linear, "oncomplete", "Explode"));
    }

    void Explode() {
        if (warning) {
            Destroy(warning);
        }
        isHopping = false;
        child.Smash();
    }

    public void DestroyWarning() {
        if (warning) {
            Destroy(warning);
        }
    }

    public void CancelExplode() {
        DestroyWarning();
        iTween.StopByName(gameObject, "c");
        isHopping = false;
    }
}
