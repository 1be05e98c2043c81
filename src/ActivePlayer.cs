using UnityEngine;

/// <summary>
/// Marks the hero in play: enemies, camera and drops find the hero through instance.
/// </summary>
public class ActivePlayer : MonoBehaviour {

	public static ActivePlayer instance;

	void Awake ()
	{
		instance = this;
	}

	/// <summary>
	/// The hero's level point (GameUtility.GetLevelPoint), by which enemy defense is scaled; 0
	/// until the hero's status has loaded its level.
	/// </summary>
	public float PlayerLP ()
	{
		return GameUtility.GetLevelPoint(GetComponent<PlayerStatus>().level);
	}

	public void GetExp (float exp)
	{
		GetComponent<PlayerStatus>().GainExp(exp);
	}

	/// <summary>
	/// The hero enters the next room clear of lingering debuffs; GameManager then places the hero
	/// at the new room's spawn point.
	/// </summary>
	public void ChangeRoom ()
	{
		GetComponent<PlayerHealth>().Refresh();
	}
}
