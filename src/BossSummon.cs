/*
 * Summons minions for a boss, either directly or through a "summon" animator trigger. Each entry
 * of spawnPos gets one randomly chosen prefab, a pooled spawn effect and a link back to this
 * boss's EnemyAI.
 */
using UnityEngine;
using EZ_Pooling;

public class BossSummon : MonoBehaviour {

    public bool useAnimation;
    public Transform spawnFx;

    public GameObject[] randomSummonedUnit;
    public int[] spawnPos;

    public void BerserkStart () {
        if(useAnimation) {
            GetComponent<Animator>().SetTrigger("summon");
        } else {
            Summon();
        }
    }

    public void Summon () {
        // spawnPos holds 1-based slot numbers into MonsterSpawner.instance.spawnPos. For example,
        // {1, 3} uses spawner slots 0 and 2, and a 0 would index -1.
        if(spawnPos.Length == 0) return;
        MonsterSpawner spawner = MonsterSpawner.instance;

        for(int i = 0; i < spawnPos.Length; i++) {
            int idx = Random.Range(0, randomSummonedUnit.Length);
            GameObject unit = Instantiate(randomSummonedUnit[idx], spawner.spawnPos[spawnPos[i] - 1].position, Quaternion.identity);

            EZ_PoolManager.Spawn(spawnFx, spawner.spawnPos[spawnPos[i] - 1].position, spawnFx.transform.rotation);

            unit.GetComponent<EnemyHealth>().SummonUnit(GetComponent<EnemyAI>());
        }
    }

}
