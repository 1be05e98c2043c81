/*
 * Runs a boss-rush stage. Two seconds after Start and after each NextWave, a wave spawns: regular
 * waves place two bosses drawn at random from the pool, and the final wave (currentWave ==
 * maxWave) places the first three prefabs together. Each boss gets its stats from this stage's
 * level, health, damage, exp and gold, scaled by its own modifiers. NextWave moves the counter
 * forward and either schedules the next spawn or clears the stage. Unless "chaosNoReward" is set,
 * "chaosWave" stores the 1-based wave reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChaoticDimension : MonoBehaviour
{
    public static ChaoticDimension instance;

    GameManager gm;
    MonsterSpawner spawner;
    RoomManager room;
    [Header("Scene Ref")]
    public Transform[] spawnPool;

    public GameObject[] bossesPrefab;
    List<GameObject> bosses = new List<GameObject>();

    int currentWave;
    public int maxWave;

    [Header("Stage Status")]
    public int level;
    public float health;
    public float damage;
    public float exp;
    public float gold;

    bool noReward;


    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        gm = GameManager.instance;
        spawner = MonsterSpawner.instance;
        room = RoomManager.instance;

        currentWave = 0;

        // Indices 0–2 are kept for the final wave and the rest form the random pool. Each regular
        // wave uses two, so the array needs 3 + 2*maxWave prefabs; for example, maxWave 3 needs 9.
        for (int i = 3; i < bossesPrefab.Length; i++)
            bosses.Add(bossesPrefab[i]);

        noReward = PlayerPrefs.GetInt("chaosNoReward") == 1;

        StartCoroutine(ChangeWaveTxt());
        PlayerPrefs.SetInt("fromStart", 1); //restart
        if (noReward)
        {
            // With exp and gold at zero, every spawned enemy's exp and gold come out as 0 after
            // scaling.
            exp = gold = 0;
        }
        else
        {
            PlayerPrefs.SetInt("chaosWave", currentWave + 1);
        }

        Invoke("SpawnEnemy", 2f);
    }

    IEnumerator ChangeWaveTxt()
    {
        yield return new WaitForEndOfFrame();
        gm.SetTopTxt(string.Empty);
    }

    /// <summary>
    /// Draws without replacement: the boss it picks is removed, so no boss repeats within a run.
    /// </summary>
    public GameObject GetRandomBoss()
    {
        GameObject random;

        int i = Random.Range(0, bosses.Count);
        random = bosses[i];
        bosses.RemoveAt(i);

        return random;
    }

    /// <summary>
    /// Writes the values after the spawn frame ends, then pushes hp into the health component
    /// through SetHP.
    /// </summary>
    IEnumerator SetEnemyStatus(EnemyStatus s)
    {
        yield return new WaitForEndOfFrame();

        s.level = level;
        s.hp = health * s.stageHealthModifier;
        s.damage = damage * s.stageDmgModifier;
        s.exp = exp * s.stageExpModifier;
        s.gold = gold * s.stageGoldModifier;
        s.health.SetHP(s.hp);
    }

    void SpawnEnemy()
    {
        // Guards against spawning after the boss wave has already been passed.
        if (currentWave > maxWave) return;

        if (currentWave == maxWave) //boss battle
        {
            GameObject boss1 = bossesPrefab[0];
            Transform bossObj = spawner.SpawnEnemy(boss1, spawnPool[0]);
            StartCoroutine(SetEnemyStatus(bossObj.GetComponent<EnemyStatus>()));

            boss1 = bossesPrefab[1];
            bossObj = spawner.SpawnEnemy(boss1, spawnPool[1]);
            StartCoroutine(SetEnemyStatus(bossObj.GetComponent<EnemyStatus>()));

            boss1 = bossesPrefab[2];
            bossObj = spawner.SpawnEnemy(boss1, spawnPool[2]);
            StartCoroutine(SetEnemyStatus(bossObj.GetComponent<EnemyStatus>()));

            // The room's enemy count must match the number spawned, here three bosses.
            room.SetEnemyCount(3);
        }
        else
        {
            GameObject boss1 = GetRandomBoss();
            Transform bossObj = spawner.SpawnEnemy(boss1, spawnPool[0]);
            StartCoroutine(SetEnemyStatus(bossObj.GetComponent<EnemyStatus>()));

            boss1 = GetRandomBoss();
            bossObj = spawner.SpawnEnemy(boss1, spawnPool[1]);
            StartCoroutine(SetEnemyStatus(bossObj.GetComponent<EnemyStatus>()));

            room.SetEnemyCount(2);
        }
    }

    public void NextWave()
    {
        currentWave++;
        if(!noReward) {
            PlayerPrefs.SetInt("chaosWave", currentWave + 1);
        }

        // With maxWave 2, waves 0 and 1 are regular and wave 2 is the boss wave; calling NextWave
        // after it gives 3 > 2, which clears the stage.
        if (currentWave > maxWave)
        {
            gm.StageClear();
        }
        else
        {
            // continue spawning...
            Invoke("SpawnEnemy", 2f);
        }
    }
}
