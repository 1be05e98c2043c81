/*
 * Relays a Punch call to the Anvil component on this object's parent.
 */
using UnityEngine;

class AnvilAnimatorListener : MonoBehaviour 
{
	public void Punch()
	{
		transform.parent.GetComponent<Anvil>().Punch();
	}
}
