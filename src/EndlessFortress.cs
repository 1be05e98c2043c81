/*
 * Runs an endless floor-by-floor survival mode. After a short intro it sets the current floor's
 * difficulty and spawns a wave; every fifth floor is a boss floor with four escorts. Enemy stats
 * grow in steps of five floors from baseStat and statIncrement, and are written onto each spawned
 * enemy one frame after it appears. A cleared floor either drops a chest (boss floor) or opens the
 * portal, whose 10-second countdown in Update forces the next room unless NextFloor cancels it
 * first. GetResult turns the floor reached and the playtime into a stored score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class EndlessFortress : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the last instance to wake is the one other objects reach.
	/// </summary>
	public static EndlessFortress instance;

	[Header("Enemy")]
	public GameObject[] normalMobs;
	public GameObject[] eliteMobs;
	public GameObject[] bosses;
	/// <summary>
	/// Percent chance compared against Random.Range(0f, 100f); SetDifficulty raises it by 5 per
	/// floor up to 30 and resets it on floors 1, 6, 11 and so on.
	/// </summary>
	public float eliteSpawnChance;

	[Header("Scene Refs")]
	public Transform center;
	public StageData.BaseStats baseStat;
	public StageData.BaseStats statIncrement;
    public Portal portal;
	public UILabel timer;
	public ParticleSystem portalExpand;
	public GameObject treasureChest;
    public GameObject eliteSpawnFx;
    public GameObject eliteFollowFx;
	
	/// <summary>
	/// Zero-based; the floor shown to the player and used for boss checks is currentFloor + 1.
	/// </summary>
	int currentFloor;
	GameManager gm;
	MonsterSpawner spawner;
	RoomManager room;
	/// <summary>
	/// Set by the GetRandom methods and read right after each spawn to decide whether elite effects
	/// are added, so it reflects only the last pick.
	/// </summary>
	bool spawningElite;

	/// <summary>
	/// Inspector value of eliteSpawnChance, restored at the start of each five-floor cycle.
	/// </summary>
	float oriEliteChance;

	/// <summary>
	/// Indexes into spawner.spawnPos still free this floor; refilled with 0..24 by SetDifficulty
	/// and drawn without replacement by GetRandomPos.
	/// </summary>
	List<int> spawnPos = new List<int>();
	/// <summary>
	/// Boss indexes not drawn since the last refill in SetDifficulty; GetRandomBoss removes each
	/// one it returns.
	/// </summary>
	List<int> bossList = new List<int>();

	/// <summary>
	/// Seconds left before the open portal forces the next room; zero or below means no countdown
	/// is running.
	/// </summary>
	float counter;
	float secSeparator;
	/// <summary>
	/// Whole seconds of play, used for the timer label and the final score.
	/// </summary>
	int playtime;

	int eliteCount = 0;
	int totalEnemyCount = 0;

	int level;
	float health;
	float damage;
	float exp;
	float gold;
	
	void Awake ()
	{
		instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		gm = GameManager.instance;
		spawner = MonsterSpawner.instance;
		room = RoomManager.instance;

		currentFloor = 0;
		oriEliteChance = eliteSpawnChance;
		
		PlayerPrefs.SetInt("fromStart", 1);

		StartCoroutine("StartStage");
	}

	IEnumerator StartStage()
	{
		eliteCount = 2;
		totalEnemyCount = 20;

		// Waits for the frame end before using gm, then shows the floor title for two seconds
		// before the first wave.
		yield return new WaitForEndOfFrame();

		gm.SetTopTxt("Floor 1");

		yield return new WaitForSeconds(2);

		SetDifficulty();
        SpawnEnemy();
	}
	
	// Update is called once per frame
	void Update () 
	{
        // HOLD freezes both the portal countdown and the playtime clock; unscaled time keeps them
        // independent of timeScale.
        if (gm.state == GAME_STATE.HOLD) { return; }

		if (counter > 0)
		{
			counter -= Time.unscaledDeltaTime;

			// Fires only on the frame the counter crosses zero; NextFloor sets it to -1 to cancel
			// a pending countdown.
			if (counter <= 0)
			{
				StartCoroutine("ForceNextRoom");
			}

		}

		secSeparator += Time.unscaledDeltaTime;
		if (secSeparator >= 1)
		{
			// Resetting to zero drops any fraction past one second on each tick.
			secSeparator = 0;
			playtime++;
			SetTimerLabel();
		}
	}

	GameObject GetRandomMobs ()
	{
		spawningElite = false;
		int rng = UnityEngine.Random.Range(0, normalMobs.Length);
		return normalMobs[rng];
	}

	GameObject GetRandomElite ()
	{
		// With no elite budget left the roll falls back to a normal mob, which also clears
		// spawningElite.
		if (eliteCount == 0)
		{
			return GetRandomMobs();
		}

		spawningElite = true;
		eliteCount--;
		int rng = UnityEngine.Random.Range(0, eliteMobs.Length);
		return eliteMobs[rng];
	}

	GameObject GetRandomBoss()
	{
		spawningElite = false;

		int rng = UnityEngine.Random.Range(0, bossList.Count);

		int value = bossList[rng];
		bossList.RemoveAt(rng);

		return bosses[value];
	}

	int GetRandomPos()
	{
		int result;

		int rng = UnityEngine.Random.Range(0, spawnPos.Count);
		result = spawnPos[rng];
		spawnPos.RemoveAt(rng);

		// A spawn point whose transform is named "22" is discarded and another drawn; every draw
		// removes its index, so no two enemies of a floor share a point.
		if (spawner.spawnPos[result].gameObject.name == "22")
		{
			return GetRandomPos();
		}

		return result;
	}

	void SpawnEnemy ()
	{
		GameObject enemy;
		Transform enemyGO;
		EnemyStatus spawnedStat = null;
		int floorNumber = currentFloor + 1;

		// Floors 5, 10, 15 and so on are boss floors; the boss always uses spawn point 23.
		if (floorNumber % 5 == 0)
		{
			enemy = GetRandomBoss();
			enemyGO = spawner.SpawnEnemy(enemy, spawner.spawnPos[23]);

			//get hopper data
            if (enemyGO.GetComponent<HopperParentObj>())
            { 
                spawnedStat = enemyGO.GetComponent<HopperParentObj>().core.GetComponent<EnemyStatus>();
            }
            else
            {
                spawnedStat = enemyGO.GetComponent<EnemyStatus>();
            }	
            StartCoroutine(SetEnemyStatus(spawnedStat));

			// Four escorts at fixed spawn points 1, 2, 5 and 6, each rolling for elite.
			for (int i = 0; i < 4; i++)
			{
				int index = 0;
				switch (i)
				{
					case 0:
						index = 1;
						break;
					case 1:
						index = 2;
						break;
					case 2:
						index = 5;
						break;
					case 3:
						index = 6;
						break;
				}
				enemy = UnityEngine.Random.Range(0f, 100f) < eliteSpawnChance ? GetRandomElite() : GetRandomMobs();
				enemyGO = spawner.SpawnEnemy(enemy, spawner.spawnPos[index]);

                if (spawningElite)
                {
                    Instantiate(eliteSpawnFx, enemyGO.transform.position, eliteSpawnFx.transform.rotation);
                    GameObject follow = Instantiate(eliteFollowFx, Vector3.zero, eliteFollowFx.transform.rotation);
                    follow.GetComponent<FollowObject>().SetTarget(enemyGO);
                }

				//get hopper data
                if (enemyGO.GetComponent<HopperParentObj>())
                { 
                    spawnedStat = enemyGO.GetComponent<HopperParentObj>().core.GetComponent<EnemyStatus>();
                }
                else
                {
                    spawnedStat = enemyGO.GetComponent<EnemyStatus>();
                }	
                StartCoroutine(SetEnemyStatus(spawnedStat));
            }

			// Boss floors report 99 to the room instead of the five enemies spawned.
			room.SetEnemyCount(99);
		}

		else
		{
			// The int overload excludes the upper bound, so a wave has 3 to 6 enemies.
			int count = UnityEngine.Random.Range(3, 7);

			// The wave is capped by the floor budget: with 20 left and 6 rolled, 14 remain; with 2
			// left and 5 rolled, the wave has 2 and the budget reaches 0.
			if (totalEnemyCount - count < 0)
			{
				count = totalEnemyCount;
				totalEnemyCount = 0;
			}
			else
			{
				totalEnemyCount -= count;
			}

			for (int i = 0; i < count; i++)
			{
				// Only the first three enemies of a wave may roll for elite.
				if (i <= 2)
				{
					enemy = UnityEngine.Random.Range(0f, 100f) < eliteSpawnChance ? GetRandomElite() : GetRandomMobs();
				}
				else
				{
					enemy = GetRandomMobs();
				}
				
				enemyGO = spawner.SpawnEnemy(enemy, spawner.spawnPos[GetRandomPos()]);

                if (spawningElite)
                {
                    Instantiate(eliteSpawnFx, enemyGO.transform.position, eliteSpawnFx.transform.rotation);
                    GameObject follow = Instantiate(eliteFollowFx, Vector3.zero, eliteFollowFx.transform.rotation);
                    follow.GetComponent<FollowObject>().SetTarget(enemyGO);
                }

				//get hopper data
                if (enemyGO.GetComponent<HopperParentObj>())
                { 
                    spawnedStat = enemyGO.GetComponent<HopperParentObj>().core.GetComponent<EnemyStatus>();
                }
                else
                {
                    spawnedStat = enemyGO.GetComponent<EnemyStatus>();
                }	
                StartCoroutine(SetEnemyStatus(spawnedStat));
			}

			room.SetEnemyCount(count);
		}

	}

	IEnumerator SetEnemyStatus(EnemyStatus s)
	{
		//wait for slow instantiating due to robots' darn many shields.
		yield return new WaitForEndOfFrame();
		s.level = this.level;
		// Per-enemy modifiers scale the floor values, e.g. floor health 140 with
		// stageHealthModifier 1.5 gives 210 hp.
		s.hp = this.health * s.stageHealthModifier;
		s.damage = this.damage * s.stageDmgModifier;
		s.exp = this.exp * s.stageExpModifier;
		s.gold = this.gold * s.stageGoldModifier;

		s.health.SetHP(s.hp);
	}

	void SetDifficulty ()
	{
		// Raised before the cycle check, so on reset floors this increase is overwritten.
		eliteSpawnChance += 5;
		if (eliteSpawnChance > 30) { eliteSpawnChance = 30; }

		// Integer division gives one step per five floors: currentFloor 0–3 gives 0, 4–8 gives 1,
		// 9–13 gives 2, so each boss floor already uses the higher step.
		int statIncrementMultiplier = (currentFloor + 1) / 5;
		
		//new elite count per boss round
		if (currentFloor % 5 == 0)
		{
			// currentFloor 0, 5, 10 start a cycle with 20 enemies to spend and two more elites
			// than the last, e.g. currentFloor 5 gives multiplier 1 and 4 elites.
			eliteSpawnChance = oriEliteChance;
			totalEnemyCount = 20;
			eliteCount = statIncrementMultiplier * 2 + 2;
		}

		if (currentFloor % bosses.Length == 0)
		{
			bossList.Clear();
			for (int i = 0; i < bosses.Length; i++)
			{
				bossList.Add(i);
			}
		}

		level 		= baseStat.level + statIncrementMultiplier * statIncrement.level;
		// Increments are percentages of the base: hp 100 with increment 20 at multiplier 2 gives
		// 100 + 2 × 20 / 100 × 100 = 140; level adds the increment directly.
		health 		= baseStat.hp + statIncrementMultiplier * statIncrement.hp / 100f * baseStat.hp;
		damage 		= baseStat.dmg + statIncrementMultiplier * statIncrement.dmg / 100f * baseStat.dmg;
		exp 		= baseStat.exp + statIncrementMultiplier * statIncrement.exp / 100f * baseStat.exp;
		gold 		= baseStat.gold + statIncrementMultiplier * statIncrement.gold / 100f * baseStat.gold;
		
		gm.averageLevel = level;
		gm.averageHp = Mathf.RoundToInt(health);
		gm.averageDmg = Mathf.RoundToInt(damage);
		gm.averageExp = Mathf.RoundToInt(exp);
		gm.averageGold = Mathf.RoundToInt(gold);

		// Every floor starts with all 25 spawn points free.
		spawnPos.Clear();
		for (int i = 0; i < 25; i++)
		{
			spawnPos.Add(i);
		}
	}

	public void NextFloor ()
	{
		portal.DisableCollider();
		// Cancels any running portal countdown so ForceNextRoom cannot fire during the new floor.
		counter = -1;

		currentFloor++;
		SetDifficulty();
		gm.SetTopTxt("Floor " + (currentFloor + 1));
		Invoke("SpawnEnemy", 2);
	}

	public void FloorCleared ()
	{
		int floorNumber = currentFloor + 1;
		// A cleared boss floor yields a chest at spawn point 21 after 3 seconds instead of the
		// portal.
		if (floorNumber % 5 == 0)
		{
			Invoke("SpawnChest", 3f);
		}

		else
		{
			EnablePortal();
		}
	}

	public void EnablePortal ()
	{
		Invoke("PortalOn", 1f);
	}

	void PortalOn ()
	{
		portal.gameObject.SetActive(true);
		portal.EnableCollider();
		// ForceNextRoom starts once these 10 seconds run out in Update.
		counter = 10;
	}

	void SpawnChest ()
	{
		spawner.SpawnSpawnFx(center);
		Instantiate(treasureChest, spawner.spawnPos[21].position, spawner.spawnPos[21].rotation);
	}

	void SetTimerLabel ()
	{
		// Only the Minutes and Seconds components are shown, so hours drop out: 3725 seconds reads
		// 02:05.
		TimeSpan t = TimeSpan.FromSeconds(playtime);
		timer.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
	}

	IEnumerator ForceNextRoom ()
	{
		portal.DisableCollider();
		portalExpand.Play();
		yield return new WaitForSeconds(.5f);		
		gm.GoToNextRoom();
	}

	public void GetResult ()
	{
		// Score uses the 1-based floor reached; SaveScore keeps it only if it beats the
		// character's best.
		double score = GameUtility.GetChallengeScore(currentFloor + 1, playtime, gm.activeChr.character);
		PlayerPrefs.SetString("fortress", score.ToString());
		GameDataManager.instance.SaveScore(score, gm.activeChr.character);
	}
}
