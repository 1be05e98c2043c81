/*
 * Runs the room-and-wave flow of a stage described by StageData. Each room's waves are spawned in
 * turn through MonsterSpawner and kills are counted down in enemyCount. When a room's last wave is
 * gone, its portal opens and GameManager.RoomClear is called, or GameManager.StageClear in the
 * final room. GoToNextRoom clears the old room's objects and starts the next room's first wave,
 * and field rooms skip waves and only trickle spawns through AfterClear. Boss fights and boss
 * rushes ignore kills, with boss rushes advancing through WaveCleared instead, while Demon March,
 * Chaotic Dimension and Endless Fortress hand wave or floor changes to their own managers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomManager : MonoBehaviour 
{
	public static RoomManager instance;
	GameObject portal;
	RadarIcon radar;
	[HideInInspector]
	public int currentRoom;
	int currentWave;
	int enemyCount;
	int enemyQuota;

	StageData stage;
	/// <summary>
	/// Set once the room is cleared; while it is true, a kill count reaching zero triggers nothing
	/// in EnemyKill.
	/// </summary>
	bool clear;
	/// <summary>
	/// Keeps AfterClear spawning; it is turned off when the quota runs out.
	/// </summary>
	bool afterclear;

	public bool isField;
	public bool isBossFight, isBossRush;
	public string nextStageId;
	public string next2;

	public bool isTutorial;
	public bool isEndlessFortress;
	public bool isDailyDungeon;
	public bool isDemonMarch;
	public bool isChaos;

	public string clearDialogSuffix;

	public EndlessFortress fort;

	private List<int> usedSpot = new List<int>();
    int randomEnemyCount = 0;

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		if(!isEndlessFortress)
		{
			stage = StageData.instance;
			currentRoom = 0;
			enemyQuota = stage.roomData[currentRoom].enemyQuota;
			portal = stage.roomData[currentRoom].portal;
			GameManager.instance.SetWaveTxt(currentWave, stage.roomData[currentRoom].waves.Length);
			// Only room 0 is checked: a stage whose first room has no waves is treated as a field
			// stage.
			if(stage.roomData[0].waves.Length == 0)
				isField = true;
			else
				isField = false;
		}
		else
			fort = GetComponent<EndlessFortress>();

		if(PlayerPrefs.GetString("selected") == "alaster" && !string.IsNullOrEmpty(next2))
			nextStageId = next2;
	}
	
	public void StartSpawning()
	{
		if(!isField)
			StartCoroutine("SpawnWave");
		else if(!isDemonMarch && !isChaos)
		{
			// Lets AfterClear keep spawning for up to 99999 enemies instead of the room's own
			// quota.
			enemyQuota = 99999;
			RoomCleared();
		}
	}

	public void GoToNextRoom()
	{
		clear = false;
		currentWave = 0;

		// Stops any pending SpawnWave or AfterClear so the old room cannot spawn into the new one.
		StopAllCoroutines();
		
		GameObject[] enemy = GameObject.FindGameObjectsWithTag("Enemy");
		if (enemy.Length>0){
			foreach(GameObject obj in enemy){
				Destroy(obj);
			}
		}
		enemy = GameObject.FindGameObjectsWithTag("Dead");
		if (enemy.Length>0){
			foreach(GameObject obj in enemy){
				Destroy(obj);
			}
		}

		enemy = GameObject.FindGameObjectsWithTag("NotPersistent");
		if (enemy.Length>0){
			foreach(GameObject obj in enemy){
				Destroy(obj);
			}
		}

		enemy = GameObject.FindGameObjectsWithTag("Chest");
		if (enemy.Length>0){
			foreach(GameObject obj in enemy){
				Destroy(obj);
			}
		}

		enemy = GameObject.FindGameObjectsWithTag("bullet");
		if(enemy.Length>0){
			foreach(GameObject obj in enemy){
				try{
					// If an object tagged bullet has no EnemyProjectile, GetComponent returns
					// null; the resulting exception is caught and logged so the room change still
					// completes.
					obj.GetComponent<EnemyProjectile>().DestroySilent();
				}catch{
					string add = string.Empty;
					if(transform.parent)
						add = " in "+transform.parent.name;
					Debug.Log("failed destroying "+obj.name+add);
				}
			}
		}

		ActivePlayer.instance.ChangeRoom();
		if(!isEndlessFortress){
			Destroy(portal.gameObject);
			stage.roomData[currentRoom].room.SetActive(false);
			// The index would pass the end of roomData from the last room; there, EnemyKill and
			// WaveCleared call StageClear instead of opening a portal.
			currentRoom++;
			portal = stage.roomData[currentRoom].portal;
			stage.roomData[currentRoom].room.SetActive(true);
			enemyQuota = stage.roomData[currentRoom].enemyQuota;
		
			StartCoroutine("SpawnWave");
		} else {
			fort.NextFloor();
		}
	}
	
	IEnumerator SpawnWave()
	{
		// Does nothing in Endless Fortress mode.
		if(!isEndlessFortress){
			if(isBossRush){
				yield return new WaitForSeconds(1f);
				// For every boss-rush wave after the first, the remaining enemies are killed and 4
				// s pass before the next burst, on top of the 1 s delay.
				if(currentWave > 0){
					GameManager.instance.KillAllEnemy();
					yield return new WaitForSeconds(4f);
				}
				MonsterSpawner.instance.BurstSpawn(stage.roomData[currentRoom].waves[currentWave]);
				// enemyCount starts at the length of the wave's burst array.
				enemyCount = stage.roomData[currentRoom].waves[currentWave].burst.Length;
			} else {
				yield return new WaitForSeconds(1.5f);
				MonsterSpawner.instance.BurstSpawn(stage.roomData[currentRoom].waves[currentWave]);
				enemyCount = stage.roomData[currentRoom].waves[currentWave].burst.Length;
            }
        }
	}

	public void EnemyKill()
	{
		if(isBossFight)
			return;
		if(isBossRush)
			return;
		
		enemyCount--;
		
		// Example: in a room with 3 waves, currentWave goes 0→1→2 as each wave's count reaches
		// zero; after wave 2 it becomes 3 and the room ends.
		if(!clear && enemyCount <= 0)
		{
			if(isDemonMarch)
			{
				DemonMarch.instance.NextWave();
			}
			else if(isChaos)
			{
				ChaoticDimension.instance.NextWave();
			}
			else if(!isEndlessFortress)
            {
				currentWave++;
				if(currentWave < stage.roomData[currentRoom].waves.Length)
				{
					GameManager.instance.SetWaveTxt(currentWave, stage.roomData[currentRoom].waves.Length);
					StartCoroutine("SpawnWave");
				}
				else
				{
					// The last room ends the stage; any other room opens its portal, adds it to
					// the radar and reports a room clear.
					if(currentRoom == stage.roomData.Length - 1)
						GameManager.instance.StageClear();
					else
					{
						if(portal){
							portal.SetActive(true);
							RadarSystem.instance.CreateIcon(portal.transform, RadarType.portal, out radar);
						}
						GameManager.instance.RoomClear();
					}
				}
            } 
            else if (isEndlessFortress) 
            {
				GameManager.instance.StageClear();
            }
		}
	}


	public void WaveCleared()
	{
		// Only boss rushes advance this way, since EnemyKill ignores their kills.
		if(!isBossRush)
			return;

		currentWave++;
		if(currentWave < stage.roomData[currentRoom].waves.Length)
		{		    
			GameManager.instance.SetWaveTxt(currentWave, stage.roomData[currentRoom].waves.Length);
			StartCoroutine("SpawnWave");
		}
		else
		{
			if(currentRoom == stage.roomData.Length - 1)
				GameManager.instance.StageClear();
			else
			{
				portal.SetActive(true);
				RadarSystem.instance.CreateIcon(portal.transform, RadarType.portal, out radar);
				GameManager.instance.RoomClear();
			}
		}
	}
	
	public void RoomCleared()
	{
		clear = true;
		afterclear = true;
		// The room's configured quota, not the enemyQuota field, decides whether trickle spawning
		// starts.
		if(stage.roomData[currentRoom].enemyQuota > 0)
			StartCoroutine("AfterClear");
	}
	
	IEnumerator AfterClear()
	{
		while(clear && afterclear){
			// A new enemy is added only while fewer than maxSpawned are alive; either way, the
			// loop waits before checking again.
			if(enemyCount < stage.roomData[currentRoom].maxSpawned)
			{
				GameObject[] mob = stage.roomData[currentRoom].possibleSpawn;
				GameObject chosen = mob[Random.Range(0, mob.Length)];
				MonsterSpawner.instance.SpawnAtRandomPos(chosen);
				enemyCount++;
				enemyQuota--;
				if(enemyQuota <= 0)
				{
					afterclear = false;
				}
			}
			// The integer overload of Random.Range excludes the maximum, so the wait is 1, 2, 3 or
			// 4 whole seconds.
			yield return new WaitForSeconds(Random.Range(1, 5));
		}
	}

	public void SetBossFight(bool state)
	{
		isBossFight = state;

		if(isBossRush){
			// In a boss rush only the final wave counts as a boss fight. With 4 waves, for
			// example, waves 0 to 2 set false and wave 3 sets true and starts the boss theme.
			// Outside boss rushes, the theme starts whatever state is passed.
			if(currentWave < stage.roomData[currentRoom].waves.Length - 1)
				isBossFight = false;
			else {
				isBossFight = true;
				GameManager.instance.SetBossTheme();
			}
		} else
			GameManager.instance.SetBossTheme();
	}

	public void EndlessFortressRoomClear(){
		// Setting clear stops EnemyKill from also calling StageClear for this floor.
		clear = true;
		fort.FloorCleared();
	}

	public int CurrentStageAverageLevel(){
		if(isEndlessFortress) return 0;
		int lv = 0;
		switch(DifficultyManager.instance.difficulty){
		case Difficulty.normal:
			lv = stage.normal.level;
			break;
		case Difficulty.hard:
			lv = stage.hard.level;
			break;
		case Difficulty.hell:
			lv = stage.hell.level;
			break;
		case Difficulty.abyss:
			// Abyss uses a fixed level of 50 rather than the abyss stats; any other difficulty
			// value returns 0.
			lv = 50;
			break;
		}
		return lv;
	}

	int GetUniqSpawnSpot()
	{
		int totalPos = MonsterSpawner.instance.spawnPos.Length;
		int r;
		do {
			// Draws from 1 to spawnPos.Length inclusive and retries until it finds a number not
			// already in usedSpot, which is then recorded.
			r = Random.Range(1, totalPos + 1);
		} while(usedSpot.Contains(r));
		usedSpot.Add(r);
		return r;
	}

	int GetNormalMobsCount()
	{
		int total = 4;
		float r = Random.Range(0f,100f);
		// 65% of rolls give 3 or 4 enemies, 20% give 2 or 5 and 15% give 1 or 6. The last range
		// includes 100 because the float Random.Range can return its maximum.
		if(r >= 0f && r < 65f)
			total = RandomBetween(3, 4);
		else if(r >= 65f && r < 85f)
			total = RandomBetween(2, 5);
		else if(r >= 85f && r <= 100f)
			total = RandomBetween(1, 6);
		return total;
	}

	int RandomBetween(int a, int b)
	{
		// Picks exactly one of the two values with equal chance, not a value between them.
		int r = Random.Range(0, 2);
		return (r == 0) ? a : b;
	}
	public int EnemyCount(){
		return enemyCount;
	}
	public void SetEnemyCount(int total){
		enemyCount = total;
	}
}
