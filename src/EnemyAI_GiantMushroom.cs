/*
 * Drives an enemy that wanders to random points inside the spawner's min/max square and attacks on
 * a fixed attackDelay timer, without chasing the hero. FreeRoam picks a new destination each
 * second once the last iTween walk has finished, while Update only sets the hero fallback and
 * handles pulls. AttackSequence chooses a close-range spell or a ranged volley from the hero's
 * distance at that moment. DisableMove and EnableMove gate roaming through the canMove and reached
 * flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAI_GiantMushroom : EnemyAI {

    public Transform caster;
    public Transform projectile;
    public GameObject poisonBomb;
    public Transform[] bombPos;

    GameObject warning;
    GameManager manager;
    Transform target;
    float distanceToTarget;
    EnemyStatus status;
    Animator anim;
    MonsterSpawner spawner;
    
    float step;
    bool canMove;
    bool reached = true;

    Transform center;
    float pullDistance;
    float releaseDistance;
    bool pulled;

    public float lineWidth = 1f;

    void Start () {
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;

        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if (!status.boss)
            HpBarManager.instance.CreateMyHpBar(this.transform);

        Invoke("EnableMove", 1);

        // Both coroutines run from spawn. AttackTimer skips its turns while the game holds, and
        // never checks the pull or the distance to the hero.
        StartCoroutine(FreeRoam());
        StartCoroutine(AttackTimer());
    }

    void Update () {
        
        // The target fallback runs before the hold check, so it is set even while the game is
        // held.
        if (target == null)
            target = ActivePlayer.instance.transform;

        if(manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }
        
        if (pulled && center)
        {
            distanceToTarget = Vector3.Distance(transform.position, center.position);

            if (distanceToTarget > releaseDistance)
                pulled = false;

            if (distanceToTarget > pullDistance)
            {
                step = 20 * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.position.x, transform.position.y, center.position.z), step);
            }

        }
        

        
    }

    IEnumerator FreeRoam()
    {
        while(true)
        {
            // A new destination is chosen only after the last walk finished, while movement is
            // allowed, no pull is active and the game isn't held. It uses random X and Z values,
            // each between spawner.minRandom and maxRandom, at the current height.
            if (canMove && !pulled && reached && manager.state != GAME_STATE.HOLD)
            {
                reached = false;
                float new_X = Random.Range(spawner.minRandom, spawner.maxRandom);
                float new_Z = Random.Range(spawner.minRandom, spawner.maxRandom);
                Vector3 dest = new Vector3(new_X, transform.position.y, new_Z);
                transform.LookAt(dest);
                // iTween walks in a straight line at moveSpeed units per second and calls
                // DestinationReached on arrival, which lets a later loop pass pick another point.
                iTween.MoveTo(gameObject, iTween.Hash("position", dest, "speed", status.moveSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "DestinationReached"));
                anim.SetFloat("speed", 1);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator AttackTimer()
    {
        while (true)
        {
            // Attacks start every attackDelay seconds; with attackDelay 3 the checks land at 3, 6
            // and 9 seconds after spawn, and any check made while the game is held is skipped.
            yield return new WaitForSeconds(status.attackDelay);
            if (manager.state != GAME_STATE.HOLD)
                StartCoroutine(AttackSequence());
        }
    }

    void DestinationReached()
    {
        reached = true;
        anim.SetFloat("speed", 0);
    }

    void Attack()
    {
        // Four projectiles fan out symmetrically around the facing direction at -22.5, 22.5, -7.5
        // and 7.5 degrees, 15 degrees apart, each with its own 95% to 105% damage roll.
        Transform _projectile = EZ_Pooling.EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * -22.5f));
        _projectile.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);

        _projectile = EZ_Pooling.EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 22.5f));
        _projectile.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);

        _projectile = EZ_Pooling.EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * -7.5f));
        _projectile.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);

        _projectile = EZ_Pooling.EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 7.5f));
        _projectile.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);

        Invoke("EnableMove", 2);
        GetComponent<EnemyHealth>().SuperArmor(false);
    }

    void PoisonBombs()
    {
        // Spawns one bomb per bombPos entry, instantiated rather than pooled, each set to 1.5
        // times status.damage (e.g. 60 for 40); an empty array spawns none.
        for(int i = 0; i < bombPos.Length; i++)
        {
            GameObject bomb = Instantiate(poisonBomb, bombPos[i].position, Quaternion.identity);
            bomb.GetComponent<MageSpell>().Set(transform, status.damage * 1.5f);
        }

        Invoke("EnableMove", 2);
        GetComponent<EnemyHealth>().SuperArmor(false);
    }

    IEnumerator AttackSequence()
    {
        // A pending EnableMove from an earlier attack or hit is cancelled so it can't restart
        // roaming during this cast.
        if (IsInvoking("EnableMove"))
            CancelInvoke("EnableMove");

        status.GetReady();
        GetComponent<EnemyHealth>().SuperArmor(true);
        DisableMove();
        
        yield return new WaitForSeconds(0.3f);

        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.2f);

        // Within 6 units of the hero the spell trigger is used; otherwise the ranged attack
        // trigger is used.
        if (Vector3.Distance(transform.position, target.position) <= 6)
        {
            anim.SetTrigger("spell");
        }
        else
        {
            anim.SetTrigger("attack");
        }
        
    }

    void DisableMove()
    {
        StopCoroutine(FreeRoam());
        // Stopping iTween halts the walk in progress, and clearing reached keeps FreeRoam from
        // choosing a new point until EnableMove sets it again.
        iTween.Stop(gameObject);
        canMove = false;
        reached = false;
        anim.SetFloat("speed", 0);
    }

    void EnableMove()
    {
        // Re-enabling also ends any pull and sets reached, so a roam pass can pick a destination
        // within a second.
        pulled = false;
        canMove = true;
        reached = true;
        StartCoroutine(FreeRoam());
    }

    public override void Pull(Transform source, float distance, float maxDistance)
    {

        if (status.antipull)
        {
            pulled = false;
            center = null;
            return;
        }

        if (source == null)
        {
            pulled = false;
            center = null;
            return;
        }

        pulled = true;
        center = source;
        pullDistance = distance;
        releaseDistance = maxDistance;
    }

    public override void Hit()
    {
        // Each hit stops the mushroom and restarts a one-second timer, e.g. hits at 0 and 0.5
        // seconds keep it still until 1.5.
        if (IsInvoking("EnableMove"))
            CancelInvoke("EnableMove");
        DisableMove();

        Invoke("EnableMove", 1);
    }

    public override void Dead()
    {
        if (IsInvoking("EnableMove"))
            CancelInvoke("EnableMove");
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);
        enabled = false;
    }

    /// <summary>
    /// Left empty, so this enemy never switches to following a target.
    /// </summary>
    public override void SetTarget(Transform source)
    {
        
    }
}
