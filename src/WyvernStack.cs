using UnityEngine;

/// <summary>
/// The numbered marker over the hero counting skill uses toward the next dragon summon.
/// </summary>
public class WyvernStack : MonoBehaviour {

	public UILabel number;

	public void SetNumber (string s)
	{
		number.text = s;
	}
}
