using UnityEngine;

/// <summary>
/// Marks the companion in play; while one is present, drops are pulled to the hero from afar.
/// </summary>
public class ActivePet : MonoBehaviour {

	public static ActivePet instance;

	void Awake ()
	{
		instance = this;
	}
}
