using UnityEngine;

/// <summary>
/// Zerav's own wings on the menu model. GearChanger closes them and turns this off for the wyvern
/// sets; turned back on, it opens them again.
/// </summary>
public class ZeravShowcase : MonoBehaviour {

	public TweenScale wing;

	void OnEnable()
	{
		wing.PlayForward();
	}
}
