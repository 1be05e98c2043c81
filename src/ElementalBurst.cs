/*
 * Switches its own collider on and off every swapTime seconds until lifetime runs out. A hero
 * entering the trigger gets a fresh instance of the debuff prefab, applied with the fixed
 * arguments 0 and 3. Each re-enable lets an overlapping hero register a new entry, so a hero
 * standing in the burst can be debuffed repeatedly.
 */
using UnityEngine;

public class ElementalBurst : MonoBehaviour {

    public float lifetime;

    public GameObject debuff;

    private float lifeTimer;
    private float swapTimer;
    private bool activ;
    private Collider col;

    public float customSpawTime;
    private float swapTime;

    // Use this for initialization
    void Start () {
        activ = true;
        col = GetComponent<Collider>();

        // A customSpawTime of 0 or less falls back to 0.2, which gives 0.2 s on and then 0.2 s
        // off.
        swapTime = customSpawTime > 0 ? customSpawTime : 0.2f;
    }
	
	// Update is called once per frame
	void Update () {
        // Once lifetime has passed, toggling stops and the collider keeps whatever state it had
        // last.
        if (!activ) return;

        lifeTimer += Time.deltaTime;
        if (lifeTimer >= lifetime)
        {
            activ = false;
        }

        swapTimer += Time.deltaTime;
        if (swapTimer >= swapTime)
        {
            col.enabled = !col.enabled;
            swapTimer = 0;
        }
    }

    void OnTriggerEnter (Collider other) {
        if (debuff && other.CompareTag("Hero")) {
            GameObject newDebuff = Instantiate(debuff,Vector3.zero,Quaternion.identity);
            newDebuff.GetComponent<PlayerDebuff>().InflictDebuff(other.transform, 0, 3);
        }
    }
}
