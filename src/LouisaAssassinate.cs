using UnityEngine;

public class LouisaAssassinate : MonoBehaviour
{
    public bool timeBreak;

    Transform source;
    GameManager manager;
    /// <summary>
    /// Seconds of slowed time kept after a hit, counted by adding Time.deltaTime each frame in
    /// UpdateTimeBreak.
    /// </summary>
    float duration = 0.015f;
    float damage;
    float count;
    bool hitting;
    bool critical;

    // Use this for initialization
    void Start()
    {
        manager = GameManager.instance;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateTimeBreak();
    }

    void UpdateTimeBreak()
    {
        // The slow-down ends only while timeBreak is on; with it off, hitting stays true but
        // nothing reads it.
        if (!timeBreak) return;

        if (hitting)
        {
            count += Time.deltaTime;
            if (count >= duration)
            {
                // Restores the manager's base time scale once duration has passed, then resets the
                // counter for the next hit.
                manager.SetTimeScale(manager.baseTimeScale, true);
                count = 0;
                hitting = false;
            }
        }
    }

    /// <summary>
    /// Arms the hitbox: the collider is enabled here and disabled in EndSkill, so triggers register
    /// only between these two calls.
    /// </summary>
    public void SetDamage(Transform src, float dmg, bool crit)
    {
        this.GetComponent<Collider>().enabled = true;
        this.damage = dmg;
        this.critical = crit;
        this.source = src;
    }

    void OnTriggerEnter(Collider other)
    {
        string _tag = other.transform.tag;

        if (_tag == "Enemy" || _tag == "Chest")
        {
            bool death;
            // Varies damage by up to 5% either way, so 100 damage lands between 95 and 105.
            float damageTemp = Random.Range(0.95f * damage, 1.05f * damage);
            float rand = Random.Range(0, 100);

            // If a tagged object lacks the expected component, the exception is swallowed and the
            // slow-down is skipped.
            try
            {
                Transform t = other.transform;
                if (t.CompareTag("Enemy"))
                {
                    t.GetComponent<EnemyHealth>().TakeDamage(transform, damageTemp, critical, 0, false, out death);
                    if (critical) HudManager.instance.CritFx(other.transform, true, AttackType.blow);
                }
                if (t.CompareTag("Chest"))
                {
                    t.GetComponent<TreasureChest>().Open();
                }

                hitting = true;
                if (timeBreak) manager.SetTimeScale(0.1f, true);
            }

            catch { }
        }
    }

    public void EndSkill()
    {
        this.GetComponent<Collider>().enabled = false;
    }
}
