using UnityEngine;

/// <summary>
/// Edna's floating orb on the menu model: its usual place, or a second place out of the way of the
/// wyvern wings.
/// </summary>
public class EdnaViewer : MonoBehaviour {

	public Transform orb;
	public Vector3 pos1;
	public Vector3 pos2;

	public void OrbToPos1()
	{
		orb.localPosition = pos1;
	}

	public void OrbToPos2()
	{
		orb.localPosition = pos2;
	}
}
