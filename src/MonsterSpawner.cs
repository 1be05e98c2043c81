/*
 * Instantiates enemies at scene spawn points and plays a pooled spawn effect for each one, though
 * BurstSpawn and SpawnAtRandomPos skip the effect for final bosses. Spawn points can be replaced
 * at runtime, and kill notices are passed on to RoomManager.
 */
using UnityEngine;
using EZ_Pooling;

public class MonsterSpawner : MonoBehaviour
{
    public static MonsterSpawner instance;

    public Transform spawnFx;

    public float minRandom;
    public float maxRandom;

    public Transform[] spawnPos;

    
    private void Awake()
    {
        instance = this;
    }
    public void BurstSpawn(StageData.Waves wave)
    {
        for (int i = 0; i < wave.burst.Length; i++)
        {
            // spawnPosNumber counts from 1, so number 1 uses spawnPos[0].
            Transform pos = spawnPos[wave.burst[i].spawnPosNumber - 1];
            GameObject spawned = Instantiate(wave.burst[i].enemyPrefab, pos.position, pos.rotation);

            // An enemy without EnemyStatus throws here and the catch still plays the effect, so
            // only a final boss goes without one.
            try
            {
                if (!spawned.GetComponent<EnemyStatus>().finalBoss)
                {
                    EZ_PoolManager.Spawn(spawnFx, pos.position, spawnFx.transform.rotation);
                }
            }
            catch
            {
                EZ_PoolManager.Spawn(spawnFx, pos.position, spawnFx.transform.rotation);
            }
        }
    }

    public void SpawnAtRandomPos(GameObject enemy)
    {
        int rand;
        // Rerolls until it lands on a non-null slot, so spawnPos needs at least one assigned entry
        // for this loop to end.
        do
        {
            rand = Random.Range(0, spawnPos.Length);
        } while (spawnPos[rand] == null);

        Transform pos = spawnPos[rand];
        GameObject spawned = Instantiate(enemy, pos.position, pos.rotation);

        if(!spawned.GetComponent<EnemyStatus>().finalBoss)
        {
            EZ_PoolManager.Spawn(spawnFx, pos.position, spawnFx.transform.rotation);
        }
    }

    public Transform SpawnEnemy(GameObject enemy, Transform spawn)
    {
        GameObject spawned = Instantiate(enemy, spawn.position, spawn.rotation);

        EZ_PoolManager.Spawn(spawnFx, spawn.position, spawnFx.transform.rotation);

        return spawned.transform;
    }

    public void OneDie()
    {
        RoomManager.instance.EnemyKill();
    }

    public void AssignNewSpawnPoints(Transform[] points)
    {
        // spawnPos ends up referring to the caller's array, so later edits to that array change
        // these spawn points.
        spawnPos = new Transform[points.Length];
        spawnPos = points;
    }

    public void SpawnSpawnFx(Transform spawn)
    {
        EZ_PoolManager.Spawn(spawnFx, spawn.position, spawnFx.transform.rotation);
    }
}
