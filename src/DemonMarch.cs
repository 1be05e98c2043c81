/*
 * Runs a gate-defence stage made of waves. Each wave lists prefabs with remaining counts. While
 * spawning is enabled, Update runs a timer, and at each random delay it spawns one enemy with
 * stock at a random lane, with stats taken from the wave. NextWave moves to the next wave, resets
 * the room's enemy count, plays a notice and re-enables spawning after 2 s; moving past the last
 * wave clears the stage. UpdateHpBar drives the gate's bar and its animator.
 */
using UnityEngine;
using System.Collections;
using System;

public class DemonMarch : MonoBehaviour {

    public static DemonMarch instance;
    GameManager gm;
    MonsterSpawner spawner;
    RoomManager room;

    [Header("Wave Data")]
    public WaveData[] waves;

    float timeCounter, delay;
    bool canSpawn;
    int currentWave, poolLength;
    HpBarFollow gateHpBar;

    [Header("Stage Stats")]
    public float minDelay;
    public float maxDelay;
    public int maxEnemyCount;
    
    [Header("Scene Ref")]
    public Animator theGate;
    public GameObject[] monsterPool;
    public Transform[] spawnPool;
    public Transform[] targetPool;

    [Header("Tweens")]
    public GameObject tweenStart;
    public GameObject tweenLvUp;
    public GameObject tweenFinal;
    public TweenScale tweenBg;


    void Awake() {
        instance = this;
    }

	void Start () {
        gm = GameManager.instance;
        spawner = MonsterSpawner.instance;
        room = RoomManager.instance;
        
        currentWave = 0;
        poolLength = waves[currentWave].enemyPool.Length;

        SetEnemyCount();

        gateHpBar = gm.bossHpBar.GetComponent<HpBarFollow>();
        gm.bossNameLabel.text = "Village Gate";
        gateHpBar.GetComponent<UISprite>().color = Color.white;
        gateHpBar.UpdateHpBar(1);
        SetDelay();

        StartCoroutine(ChangeWaveTxt());
        StartCoroutine(NoticeSeq(tweenStart, 1));

        PlayerPrefs.SetInt("fromStart", 1); //restart
        PlayerPrefs.SetInt("marchWave", currentWave + 1);

        Invoke("EnableSpawn", 2f);
	}

    IEnumerator ChangeWaveTxt() {
        yield return new WaitForEndOfFrame();
        gm.SetTopTxt(string.Empty);
    }
	
	void Update () {
        // The spawn timer stays frozen while the game is in HOLD.
        if (gm.state == GAME_STATE.HOLD) return;

        UpdateSpawnTimer();
	}

    void UpdateSpawnTimer() {
        if (!canSpawn) return;
        
        timeCounter += Time.deltaTime;
        // The counter is reset to 0 rather than reduced, so any overshoot past the delay is
        // dropped.
        if (timeCounter >= delay) {
            SpawnEnemy();
            timeCounter = 0;
        }
    }

    void SpawnEnemy() {
        // When every entry has run out, spawning stops until NextWave's EnableSpawn turns it back
        // on.
        if (!IsEnemyPresent()) {
            canSpawn = false; return;
        }

        GameObject enemyPrefab = GetEnemyFromWave();
        int rand = UnityEngine.Random.Range(0, spawnPool.Length);

        Transform enemy = spawner.SpawnEnemy(enemyPrefab, spawnPool[rand]);
        // The lane index passed on is the spawn point's index.
        enemy.GetComponent<EnemyAI_DemonMarch>().SetLine(rand);
        StartCoroutine(SetEnemyStatus(enemy.GetComponent<EnemyStatus>()));
        SetDelay();
    }

    GameObject GetEnemyFromWave() {
        GameObject enemy;

        // Re-rolls recursively until it lands on an entry with stock. SpawnEnemy checks
        // IsEnemyPresent first, so at least one entry has some; with counts {0,3}, every roll of 0
        // tries again.
        int rand = UnityEngine.Random.Range(0, poolLength);
        if (waves[currentWave].enemyPool[rand].count <= 0) return GetEnemyFromWave();

        enemy = waves[currentWave].enemyPool[rand].prefab;
        // The decrement goes through the array element, so it changes the stored wave data in
        // place and the count stays used up.
        waves[currentWave].enemyPool[rand].count--;

        return enemy;
    }

    bool IsEnemyPresent() {
        int c = 0;
        for (int j=0; j<poolLength; j++) {
            if (waves[currentWave].enemyPool[j].count <= 0) {
                c++;
            }
        }
        // c counts the empty entries, so this returns false only when all of them are empty.
        if (c >= poolLength) return false;
        return true;
    }

    IEnumerator SetEnemyStatus(EnemyStatus s) {
        yield return new WaitForEndOfFrame();
        s.level = waves[currentWave].level;
        s.hp = waves[currentWave].health * s.stageHealthModifier;
        s.damage = waves[currentWave].damage * s.stageDmgModifier;
        s.exp = waves[currentWave].exp * s.stageExpModifier;
        s.gold = waves[currentWave].gold * s.stageGoldModifier;
        s.health.SetHP(s.hp);
    }

    void SetDelay() {
        delay = UnityEngine.Random.Range(minDelay, maxDelay);
    }

    public void UpdateHpBar(float pct) {
        gateHpBar.UpdateHpBar(pct);
        // Any positive fraction plays the hit animation; 0 or below plays the death animation.
        if (pct > 0) theGate.SetTrigger("hit");
        else theGate.SetTrigger("die");
    }

    public void NextWave() {
        currentWave++;
        // This is written before the range check, so after the last wave it holds waves.Length +
        // 1.
        PlayerPrefs.SetInt("marchWave", currentWave + 1);

        // With 3 waves, NextWave from wave 2 gives 3, which clears the stage.
        if (currentWave >= waves.Length) {
            canSpawn = false;
            gm.StageClear();
        }
        else {
            poolLength = waves[currentWave].enemyPool.Length;
            SetEnemyCount();

            // Only the last wave gets the final notice; the others get the level-up notice.
            if (currentWave < waves.Length - 1) {
                StartCoroutine(NoticeSeq(tweenLvUp, 1));
            }
            else {
                StartCoroutine(NoticeSeq(tweenFinal, 1));
            }

            Invoke("EnableSpawn", 2f);
        }
    }

    /// <summary>
    /// obj needs two TweenPosition components: the first slides the notice in and the second slides
    /// it out. Afterwards the position and both tweens are reset so the notice can play again.
    /// </summary>
    IEnumerator NoticeSeq(GameObject obj, float wait) {
        yield return new WaitForSeconds(wait);

        TweenPosition[] tweens = obj.GetComponents<TweenPosition>();
        TweenPosition tw1 = tweens[0];
        TweenPosition tw2 = tweens[1];
        Vector3 clearOriginalPos = obj.transform.position;

        obj.SetActive(true);
        tw1.PlayForward();
        tweenBg.PlayForward();

        yield return new WaitForSeconds(2f);

        tw2.PlayForward();
        tweenBg.PlayReverse();

        yield return new WaitForSeconds(.5f);
        obj.transform.position = clearOriginalPos;
        tw2.ResetToBeginning();
        tw1.ResetToBeginning();
    }

    void EnableSpawn() {
        canSpawn = true;
    }

    /// <summary>
    /// The room's count is the sum of all counts in the wave, set before any enemy of that wave
    /// spawns.
    /// </summary>
    void SetEnemyCount() {
        int c = 0;
        for (int i=0; i<poolLength; i++) {
            c += waves[currentWave].enemyPool[i].count;
        }
        room.SetEnemyCount(c);
    }

    [System.Serializable]
    public struct WaveData {
        public int level;
        public float health;
        public float damage;
        public float exp;
        public float gold;
        public EnemyPool[] enemyPool;
    }

    [System.Serializable]
    public struct EnemyPool {
        public GameObject prefab;
        public int count;
    }
}
