/*
 * Holds the scene-level stage description, read through the static instance: base stats per
 * difficulty plus an array of rooms. Each room has its room object, portal, player spawn, waves of
 * burst spawns, random spawn pool, enemy quota and cap on live spawns. RoomManager walks roomData
 * in order and takes the stage's average level from the stats of the current difficulty.
 */
using UnityEngine;

[System.Serializable]
public class StageData : MonoBehaviour 
{
	public static StageData instance;

	public int stageIndex;

	public bool hasClearDialog;

	public BaseStats normal;
	public BaseStats hard;
	public BaseStats hell;
	public BaseStats abyss;

	public Stage[] roomData;

	void Awake(){
		instance = this;
	}

	[System.Serializable]
	public struct BaseStats{
		[HideInInspector]
		public bool showContent;
		public int level;
		public int dmg;
		public int hp;
		public int def;
        public int exp;
        public int gold;
	}

	[System.Serializable]
	public struct BurstSpawn
	{
		public GameObject enemyPrefab;
		public int spawnPosNumber;
	}

	[System.Serializable]
	public struct Stage
	{
		[HideInInspector]
		public bool showContent;
		public GameObject room;
		public GameObject portal;
		public Transform playerSpawn;
		public Waves[] waves;
		public GameObject[] possibleSpawn;
		public int enemyQuota;
		public int maxSpawned;
	}

	[System.Serializable]
	public struct Waves
	{
		[HideInInspector]
		public bool showContent;
		public BurstSpawn[] burst;
	}
}
