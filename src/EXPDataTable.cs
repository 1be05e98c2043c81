/*
 * Inspector-editable array of entries, each holding one nextLevelExp value.
 */
using UnityEngine;

public class EXPDataTable : MonoBehaviour {

	[System.Serializable]
	public struct LevelUp{
		public float nextLevelExp;

	}
	public LevelUp[] table;

}
