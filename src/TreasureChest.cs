using UnityEngine;

/// <summary>
/// A chest left in a room ("Chest" tag): the first hit of a weapon or skill opens it and drops its
/// treasure.
/// </summary>
public class TreasureChest : MonoBehaviour {

	public void Open()
	{
		// The tag goes at once, so the other hits of the same swing or skill don't open it again.
		tag = "Untagged";
		ItemDropManager.instance.TreasureDrop(transform);
		// The chest of a fortress boss floor opens the way to the next floor.
		if (RoomManager.instance.isEndlessFortress)
			EndlessFortress.instance.EnablePortal();
	}
}
