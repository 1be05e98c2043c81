using UnityEngine;

/// <summary>
/// The fairy's ice: FrezeTarget puts a Freeze on the target, which holds its AI for a while.
/// </summary>
public class Pet_Fairy : MonoBehaviour {

	public Freeze freeze;

	public void FrezeTarget(Transform target)
	{
		// Freeze reads the enemy from its parent.
		Instantiate(freeze, target);
	}
}
