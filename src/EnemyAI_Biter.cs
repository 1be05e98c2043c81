/*
 * Drives a melee enemy that walks straight at the active player and, once in attack range and off
 * cooldown, winds up and lunges forward. If the hero is touched during the lunge, the lunge
 * becomes a bite: the enemy parents itself to the hero, turns off its collider and lands three
 * timed bites before letting go. With no contact, the lunge ends after a second. Update checks
 * biting, frozen, cooldown, lunge, pull and then normal movement, in that order. Hits, pulls and
 * freezes from outside arrive through the EnemyAI overrides.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI_Biter : EnemyAI {
    
    /// <summary>
    /// This is the cooldown gate. AttackSequence clears it, and Update sets it again once
    /// waitForNextAttack counts down to zero.
    /// </summary>
    bool canAttack = true;
    public Transform caster;
    public float attackRadius;

    public AudioClip biteClip;
    public GameObject debuff;
    public float debuffDuration;
    public bool superArmorAttack;

    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private EnemyHealth health;

    private Animator anim;
    private float step;
    private float waitForNextAttack;
    private bool canMove;

    private bool chasing;

    private Transform center;
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;

    private bool biting;

    private HudManager hud;

    /// <summary>
    /// ready is true while lunging. It is set by Attack and cleared by AttackEnd or by touching the
    /// hero.
    /// </summary>
    private bool ready;

	// Use this for initialization
	void Start () {
        manager = GameManager.instance;

        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();

        hud = HudManager.instance;

        if (!status.boss) {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        // Movement stays off for the first second after spawning.
        Invoke("EnableMove",1);
	}
	
	// Update is called once per frame
	void Update () {
        // Outside PLAYING only the walk animation is stopped, and every timer below pauses with
        // it.
        if (manager.state == GAME_STATE.PLAYING) {

            if (target == null) {
                target = ActivePlayer.instance.transform;
            }
            // Biting is checked before isFrozen, so a frozen biter still sticks to the target and
            // keeps facing it.
            if (biting) {
                transform.position = target.position;
                iTween.LookUpdate(gameObject,new Vector3(target.position.x,transform.position.y,target.position.z),1);
                return;
            }
            if (isFrozen) return;

            // The cooldown only counts down when the enemy is neither biting nor frozen, because
            // those cases return earlier.
            if (!canAttack) {
                waitForNextAttack -= Time.deltaTime;
                if (waitForNextAttack <= 0) {
                    canAttack = true;
                }
            }
            if (ready) {
                // The lunge moves along local forward at 3.5 times moveSpeed (moveSpeed 4 gives 14
                // units/s). It ignores canMove and any pull.
                transform.Translate(Vector3.forward * status.moveSpeed * 3.5f * Time.deltaTime);
                return;
            }

            if (pulled && center) {
                // A snared enemy being pulled skips the rest of Update, so it neither moves nor
                // turns.
                if (status.snared) return;
                distanceToTarget = Vector3.Distance(transform.position, center.position);
                // Going past releaseDistance ends the pull, but the drag below still runs this
                // frame.
                if (distanceToTarget > releaseDistance) {
                    pulled = false;
                }

                if (distanceToTarget > pullDistance) {
                    // The pull drags at 20 units/s on the horizontal plane until the enemy is
                    // within pullDistance of the center.
                    step = 20 * Time.deltaTime;
                    transform.position = Vector3.MoveTowards(transform.position,new Vector3(center.position.x,transform.position.y,center.position.z),step);
                }
            }
            else {
                pulled = false;
                
                distanceToTarget = Vector3.Distance(transform.position, target.position);

                if (canMove) {
                    if (distanceToTarget > status.attackRange) {
                        step = status.moveSpeed * Time.deltaTime;
                        anim.SetFloat("speed",1);
                        transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x,transform.position.y,target.position.z), step);
                    }
                    else {
                        anim.SetFloat("speed",0);
                        if (canAttack) {
                            // The cooldown is loaded here, but it only starts counting once
                            // AttackSequence clears canAttack.
                            waitForNextAttack = status.attackDelay;
                            StartCoroutine(AttackSequence());
                        }
                        else {
                            // Returning here skips the turn below, so an enemy waiting in range
                            // for its cooldown does not rotate.
                            return;
                        }
                    }
                    iTween.LookUpdate(gameObject,new Vector3(target.position.x,transform.position.y,target.position.z),1);
                }
            }
        }
        else {
            anim.SetFloat("speed",0);
        }
	}

    /// <summary>
    /// AttackEnd closes the lunge after one second, or at once on a hit, unless contact cancels
    /// it first.
    /// </summary>
    void Attack () {
        // From now on Update moves the enemy forward every frame, until AttackEnd runs or
        // OnCollisionEnter sees the hero.
        ready = true;
        Invoke("AttackEnd",1);
    }

    /// <summary>
    /// This is reached by the scheduled Invoke or early by Hit. It removes the super armor that
    /// AttackSequence granted and restores movement after 2 s.
    /// </summary>
    public void AttackEnd () {
        anim.SetTrigger("bitend");
        ready = false;
        if (superArmorAttack) {
            health.SuperArmor(false);
        }
        Invoke("EnableMove",2);
    }

    

    /// <summary>
    /// This undoes what OnCollisionEnter changed: the collider comes back, the enemy unparents,
    /// movement resumes after 2 s, and the cooldown restarts at the full attackDelay.
    /// </summary>
    void EndBite () {
        biting = false;
        GetComponent<Collider>().enabled = true;
        anim.SetTrigger("bitend");
        transform.parent = null;
        Invoke("EnableMove",2);
        waitForNextAttack = status.attackDelay;
    }

    /// <summary>
    /// The windup stops movement and closes the attack gate before waiting 0.2 s, so Update can't
    /// start a second sequence during it.
    /// </summary>
    IEnumerator AttackSequence () {
        status.GetReady();
        DisableMove();
        canAttack = false;
        yield return new WaitForSeconds(0.2f);
        iTween.LookUpdate(gameObject,new Vector3(target.position.x,transform.position.y,target.position.z),0.5f);
        anim.SetTrigger("attack");
        if (superArmorAttack) {
            health.SuperArmor(true);
        }
    }

    

    /// <summary>
    /// Each of the three rounds takes 2.4 s: a 2 s wait, the bite popup, 0.2 s, the sound, 0.2 s,
    /// then damage. EndBite comes after about 7.2 s.
    /// </summary>
    IEnumerator BiteSeq () {
        for (int i = 0; i < 3; i++) {
            yield return new WaitForSeconds(2f);
            hud.PopBite(target);
            yield return new WaitForSeconds(0.2f);
            status.m_audio.PlayOneShot(biteClip);
            yield return new WaitForSeconds(0.2f);
            // Any exception from damage or the debuff is caught, so the loop still reaches
            // EndBite.
            try {
                target.GetComponent<PlayerHealth>().TakeDamage(transform, status.damage);
                if (debuff) {
                    GameObject newDebuff = Instantiate(debuff,Vector3.zero,Quaternion.identity);
                    newDebuff.GetComponent<PlayerDebuff>().InflictDebuff(target.transform, status.damage, debuffDuration);
                }
            }
            catch {}
        }
        EndBite();
    }

    void DisableMove () {
        canMove = false;
    }

    void EnableMove () {
        canMove = true;
    }

    void OnCollisionEnter (Collision col) {
        // Contact only counts during a lunge. Touching the hero while walking does nothing.
        if (!ready) return;
        if (col.transform.CompareTag("Hero")) {
            ready = false;
            if (superArmorAttack) {
                health.SuperArmor(false);
            }

            // The pending lunge end is cancelled so it can't fire mid-bite and restore movement.
            CancelInvoke("AttackEnd");

            biting = true;
            anim.SetTrigger("bite");
            GetComponent<Collider>().enabled = false;

            StartCoroutine(BiteSeq());
            // Parenting to the target, together with the position snap in Update, keeps the enemy
            // on the hero for the whole bite.
            transform.parent = target;
        }
    }

    public override void Pull (Transform source, float distance, float maxDistance) {
        // An antipull enemy, or a null source, clears any pull in progress instead of starting
        // one.
        if (status.antipull) {
            pulled = false;
            center = null;
            return;
        }
        if (source == null) {
            pulled = false;
            center = null;
            return;
        }
        pulled = true;
        center = source;
        pullDistance = distance;
        releaseDistance = maxDistance;
    }

    public override void Hit () {
        // A pending lunge end is run at once, so a hit cuts the lunge short.
        if (IsInvoking("AttackEnd")) {
            CancelInvoke("AttackEnd");
            AttackEnd();
        }

        // Each hit adds 0.2 s of cooldown while it is under 0.8 s. For example, 0.7 becomes 0.9
        // and later hits add nothing, so the total stays under 1.0 s. An expired cooldown of -0.05
        // becomes 0.15 s more.
        if (waitForNextAttack < 0.8f) {
            canAttack = false;
            waitForNextAttack += 0.2f;
        }
    }

    public override void Dead () {
        // The enemy is unparented so a biter that dies mid-bite does not stay attached to the
        // hero.
        transform.parent = null;
        StopAllCoroutines();
        enabled = false;
    }

    public override void SetTarget (Transform source) {
        // Only chasing is set. The target itself always comes from ActivePlayer in Update.
        chasing = true;
    }

    public override void SetMove (bool state) {
        canMove = state;
    }

    

    public override void Freeze(Freeze src) {
        base.Freeze(src);
        // Immune enemies still record freezer through base, but skip everything below.
        if (freezeImmunity) return;
        isFrozen = true;
        anim.speed = 0;
        status.health.SuperArmor(true);
        // Clearing center stops any pull, because the pull branch needs a center.
        center = null;
        DisableMove();
    }

    public override void EndFreeze() {
        base.EndFreeze();
        isFrozen = false;
        status.health.SuperArmor(false);
        anim.speed = 1;
        EnableMove();
    }
}
