/*
 * Drives a pooled pickup (gold, ruby, inventory item, life orb or potion). Spawn or SpawnItem
 * launches it upward with random sideways force and, after a delay, enables its collider and picks
 * a getter. Update then waits until the getter is within pullDistance, flies the pickup to a point
 * two units above the getter, and calls GetItem. GetItem grants the reward by type, spawns a
 * pickup effect and despawns the object. DestroyThis resets the physics and pull state so the
 * pooled instance starts clean next time. A shadow copy follows the pickup at a fixed height.
 */
using System;

using UnityEngine;
using EZ_Pooling;

public class DropItem : MonoBehaviour {
    
    public DropItemType type;
    public string itemId;
    public ItemCategory category;
    /// <summary>
    /// Set to a floored value of at least 1. Gold and items cast it to int, while the heals and MP
    /// recovery receive it as a float.
    /// </summary>
    private float amount;

    public Transform getFx;
    public Transform shadow;
    private Transform shad;

    private float distanceToTarget;
    private float step;
    private bool colEnabled;
    private bool pulled;
    private Rigidbody rb;
    private Collider col;
    /// <summary>
    /// Holds the constraints captured in Awake. DisableCol restores them because OnCollisionEnter
    /// overwrites the constraints on landing.
    /// </summary>
    private RigidbodyConstraints con;

    private Transform getter;

    public float pullDistance = 6f;
    public bool customSize;

    public bool instapick;

    private void Awake () {
        rb = GetComponent<Rigidbody>();
        con = rb.constraints;
        col = GetComponent<Collider>();
    }

    private void Update () {
        if(getter && colEnabled) {
            if(pulled) {
                // The target is two units above the getter. At 30 units per second and 60 fps,
                // each step is 0.5 units.
                distanceToTarget = Vector3.Distance(transform.position, getter.position + (Vector3.up * 2));
                if(distanceToTarget > 1f) {
                    step = 30 * Time.deltaTime;
                    transform.position = Vector3.MoveTowards(transform.position, (getter.position + (Vector3.up * 2)), step);
                } else {
                    GetItem();
                }
            } else {
                distanceToTarget = Vector3.Distance(transform.position, getter.position);
                // Inside range, gravity and the collider are turned off so physics no longer
                // interferes. pulled then stays true until DisableCol.
                if(distanceToTarget < pullDistance) {
                    rb.useGravity = false;
                    pulled = true;
                    col.enabled = false;
                }
            }
        }
        if(shad) {
            shad.transform.position = new Vector3(transform.position.x, -0.2f, transform.position.z);
        }
        // A pickup that falls below -50 is despawned without granting anything.
        if(transform.position.y < -50f) {
            DestroyThis();
        }
    }

    private void GetItem () {
        switch(type) {
            case DropItemType.gold:     GameManager.instance.GetGold((int)amount); GameDataManager.instance.AddGold((int)amount); HudManager.instance.PopMoney(transform, 0, (int)amount); break;
            case DropItemType.ruby:     GameDataManager.instance.AddRuby(1); HudManager.instance.PopRuby(transform, 0); break;
            case DropItemType.item:     InventoryManager.instance.AddItem(itemId, category, (int)amount); 
                                        string name = string.Empty;
                                        switch(category) {
                                            case ItemCategory.equip:    name = InventoryManager.instance.equipDatabase.GetItem(itemId).m_name; break;
                                            case ItemCategory.material: name = InventoryManager.instance.materialDatabase.GetItem(itemId).m_name; break;
                                            case ItemCategory.consume:  name = InventoryManager.instance.consumeDatabase.GetItem(itemId).m_name; break;
                                        }
                                        HudManager.instance.PopItem(transform, itemId, name, (int)amount); break;
            case DropItemType.lifeorb:  GameManager.instance.activeChr.health.LifeOrbHeal(amount); break;
            case DropItemType.redpot:   GameManager.instance.activeChr.health.Heal(amount); break;
            case DropItemType.blupot:   GameManager.instance.activeChr.RecoverMP(amount); break;
        }

        if(getFx) {
            EZ_PoolManager.Spawn(getFx, transform.position, Quaternion.identity);
        }

        DestroyThis();
    }

    private void OnCollisionEnter (Collision other) {
        // Freezing X and Z on any contact stops sideways sliding, leaving only vertical motion.
        rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
    }

    private void DefineGetter () {
        // Select where this item will get pulled to
        Transform pet = null;
        if(ActivePet.instance) {
            pet = ActivePet.instance.transform;
        }
        Transform player = ActivePlayer.instance.transform;

        // pullDistance is 6 with no active pet and 200 with one. In both branches the getter is
        // the player.
        if(pet == null) {
            pullDistance = 6f;
            getter = player;
        } else {
            pullDistance = 200f;
            getter = player;
        }
    }

    public void Spawn (float value, float randomPct) {
        rb.useGravity = true;
        if(shadow) {
            shad = EZ_PoolManager.Spawn(shadow, new Vector3(transform.position.x, -0.2f, transform.position.z), shadow.transform.rotation);
        }

        if(customSize) {
            // For example, a randomPct of 50 gives 1 + 0.5 × 1.3 = 1.65 times the normal size.
            float size = 1 + ((randomPct/100) * 1.3f);
            transform.localScale = Vector3.one * size;
        }

        // A value of 0.7 floors to 0 and is raised to 1, while 3.9 becomes 3.
        amount = Mathf.FloorToInt(value);
        if(amount == 0) {
            amount = 1;
        }
        // The value parameter is reused as the X force. The int overload of Random.Range returns
        // -100 to 99.
        value = UnityEngine.Random.Range(-100, 100);
        float forceZ = UnityEngine.Random.Range(-100, 100);
        rb.AddForce(new Vector3(value,500,forceZ));
        
        // Instapick sets pulled directly, so Update flies the pickup to the getter at once without
        // checking range.
        if(instapick) {
            colEnabled = true;
            pulled = true;
            DefineGetter();
        } else {
            // Otherwise pickup is blocked for 2 seconds while the launch plays out. EnableCol is
            // called by name.
            Invoke("EnableCol", 2f);
        }
    }
    /// <summary>
    /// Used for inventory drops: no size change and no instapick, the shadow sits at 0.01, and
    /// pickup opens after 1.5 seconds.
    /// </summary>
    public void SpawnItem (int value, string id) {
        if(value == 0) value = 1;
        rb.useGravity = true;
        amount = value;
        itemId = id;

        float forceX = UnityEngine.Random.Range(-100,100);
        float forceZ = UnityEngine.Random.Range(-100,100);
        GetComponent<Rigidbody>().AddForce(new Vector3(forceX,500,forceZ));
        
        if(shadow) {
            shad = EZ_PoolManager.Spawn(shadow, new Vector3(transform.position.x, 0.01f, transform.position.z), shadow.transform.rotation);
        }
        
        Invoke("EnableCol", 1.5f);
    }

    private void EnableCol () {
        col.enabled = true;
        colEnabled = true;
        DefineGetter();
    }

    private void DisableCol () {
        pulled = false;
        getter = null;
        col.enabled = false;
        colEnabled = false;
        rb.constraints = con;
        rb.velocity = Vector3.zero;
    }

    private void DestroyThis () {
        if(shad) {
            EZ_PoolManager.Despawn(shad);
        }
        // Clearing the getter, velocity and flags here keeps a reused pooled instance from
        // inheriting the old pull.
        DisableCol();

        EZ_PoolManager.Despawn(transform);
    }

    /// <summary>
    /// The new getter only matters once colEnabled is true.
    /// </summary>
    public void ChangeGetter (Transform src) {
        getter = src;
    }
}
