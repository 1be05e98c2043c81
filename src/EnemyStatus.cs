/*
 * Holds an enemy's stats and its reactions. Start scales GameManager's average damage, hp,
 * defense, exp and gold by this prefab's stage modifiers, varies attack delay and move speed by up
 * to 20% either way, passes hp to EnemyHealth and caches the body materials used for hit flashes.
 * Bosses gain five levels, flag a boss fight and run a camera highlight while the game is held;
 * enemies other than the final boss get a radar icon. Ensnare zeroes moveSpeed and Update releases
 * it when the timer runs out, telling EnemyAI each time. A coroutine clears the Rigidbody's
 * velocity once a second for the enemy's lifetime.
 */
using UnityEngine;
using System.Collections;

public class EnemyStatus : MonoBehaviour {

    public float stageDmgModifier = 1f;
    public float stageHealthModifier = 1f;
    public float stageDefModifier = 1f;
    public float stageExpModifier = 1f;
    public float stageGoldModifier = 1f;

    public string m_name;
    [HideInInspector]
    public int level;
    [HideInInspector]
    public float hp;
    [HideInInspector]
    public float damage;
    [HideInInspector]
    public float defense;
    public float moveSpeed;
    public float attackRange;
    public float attackDelay;
    public float visionRange;
    public AudioClip[] hitclip;
    public AudioClip dieclip;
    public AudioClip atkclip;
    [HideInInspector]
    public float exp;
    [HideInInspector]
    public float gold;
    public bool boss;
    public bool clearOnDie;    

    [HideInInspector]
    public AudioSource m_audio;

    GameManager manager;

    [HideInInspector]
    public Renderer body;
    [HideInInspector]
    public Material thisMat;
    [HideInInspector]
    public Material hitMat;
    [HideInInspector]
    public Material readyMat;
    [HideInInspector]
    public EnemyHealth health;

    Rigidbody rb;        

	// anti-stuns
	public bool antipull;
	public bool antiKnockback;
	public bool antiSnare;

    [Header("custom")]
    public Transform customCameraHighlight;
    public bool finalBoss;

    [HideInInspector]
    public string spawnSpeech;
    [HideInInspector]
    public string deadSpeech;
    [HideInInspector]
    public bool snared;
    float snareDuration;
    /// <summary>
    /// Keeps the randomized speed so Release can restore it after a snare has set moveSpeed to 0.
    /// </summary>
    float normalSpeed;

    [HideInInspector]
    public RadarIcon _radar;

    // Use this for initialization
    void Start () {
        // The inspector value is replaced by 100 on Start.
        visionRange = 100f;
        // Example: an attackDelay of 2 becomes a value from 1.6 to 2.4.
        attackDelay *= Random.Range(0.8f,1.2f);
        manager = GameManager.instance;
        m_audio = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody>();
        level = manager.averageLevel;
        // GameManager.instance must exist by now. Example: averageDmg 10 with stageDmgModifier 1.5
        // gives damage 15.
        damage = manager.averageDmg * stageDmgModifier;
        hp = manager.averageHp * stageHealthModifier;
        defense = manager.averageDef * stageDefModifier;
        exp = manager.averageExp * stageExpModifier;
        gold = manager.averageGold * stageGoldModifier;
        health = GetComponent<EnemyHealth>();
        health.SetHP(hp);
        // A child named "body" with a Renderer is required. Reading .material gives this renderer
        // its own material instance, so the color changes in Hit and Ready tint only this enemy.
        body = transform.FindChild("body").GetComponent<Renderer>();
        thisMat = body.material;
        hitMat = manager.hitMat;
        readyMat = manager.readyMat;
        moveSpeed *= Random.Range(0.8f, 1.2f);
        normalSpeed = moveSpeed;

        // boss settings
        if (boss) {
            level += 5;
            StartCoroutine(BossHighlight());
            RoomManager.instance.SetBossFight(true);
            
        }

        if (!finalBoss) {
            RadarSystem.instance.CreateIcon(transform, RadarType.enemy, out _radar);
        }

        StartCoroutine(VelocityClamp());
    }

    void Update() {
        if (snared) {
            snareDuration -= Time.deltaTime;
            if (snareDuration <= 0) {
                Release();
            }
        }
    }

    IEnumerator VelocityClamp() {
        while (true) {
            // Velocity is cleared only once a second, so a physics push can still move the enemy
            // for up to a second.
            rb.velocity = Vector3.zero;
            yield return new WaitForSeconds(1f);
        }

    }

    IEnumerator BossHighlight() {
        // Pause is disabled and state set to HOLD before the camera moves; BossReturnState runs
        // 4.5 s after the start, or 4.6 s for the final boss.
        manager.PauseButtonState(false);
        manager.state = GAME_STATE.HOLD;
        yield return new WaitForSeconds(0.5f);
        Transform hl = customCameraHighlight == null ? transform : customCameraHighlight;
        CombatCamera.instance.TransferTarget(ActivePlayer.instance.transform, hl);
        float returnTime = finalBoss ? 3.1f : 3f;        
        yield return new WaitForSeconds(returnTime);

        CombatCamera.instance.ReturnTarget();
        if (finalBoss) {
            CombatCamera.instance.ChangeView();
        }
        yield return new WaitForSeconds(1f);
        manager.BossReturnState();
    }

    void PlayHit() {
        // Random.Range with ints excludes the upper bound, so any clip can be chosen; an empty
        // hitclip array makes index 0 throw.
        m_audio.clip = hitclip[Random.Range(0, hitclip.Length)];
        m_audio.Play();
    }

    void PlayDie() {
        m_audio.PlayOneShot(dieclip);
    }

    void PlayAtk() {
        m_audio.PlayOneShot(atkclip);
    }

    public void GetHit() {
        StartCoroutine(Hit());
    }

    public IEnumerator Hit() {
        // Flashes hitMat for 0.15 s, then restores the body material, tinted red while
        // health.debuff is set and white otherwise.
        body.material = hitMat;
        yield return new WaitForSeconds(0.15f);
        body.material = thisMat;
        if (health.debuff) {
            thisMat.color = Color.red;
        }
        else {
            thisMat.color = Color.white;
        }
    }

    public void GetReady() {
    }

    public IEnumerator Ready() {
        body.material = readyMat;
        yield return new WaitForSeconds(0.1f);
        body.material = thisMat;
        if (health.debuff) {
            thisMat.color = Color.red;
        }
        else {
            thisMat.color = Color.white;
        }
    }
	
	// anti-stun reactions 
	public void QuickAntiPull() {
		StartCoroutine (QuickAntiPullRoutine ());
	}
	IEnumerator QuickAntiPullRoutine() {
		// A second call within 2 s starts another routine, and the first one to finish clears the
		// flag. Example: calls at 0 s and 1.5 s clear it at 2 s, not at 3.5 s.
		antipull = true;
		yield return new WaitForSeconds (2f);
		antipull = false;
	}

    public void Ensnare(float duration) {
        // Enemies with antiSnare ignore snares. A second Ensnare while already snared resets the
        // timer to the new duration instead of adding to it.
        if (antiSnare) {
            return;
        }
        snared = true;
        snareDuration = duration;
        moveSpeed = 0f;
        // EnemyAI must be on the same object, as Release also requires.
        GetComponent<EnemyAI>().ForceSnare();
    }

    void Release() {
        snared = false;
        moveSpeed = normalSpeed;
        GetComponent<EnemyAI>().Release();
    }
}
