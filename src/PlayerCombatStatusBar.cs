using UnityEngine;

/// <summary>
/// The hero's HP or MP bar in combat: a slider with a "value" label showing current/max.
/// </summary>
public class PlayerCombatStatusBar : MonoBehaviour {

	UISlider bar;
	UILabel valueLabel;
	int max;

	void Awake ()
	{
		bar = GetComponent<UISlider>();
		valueLabel = transform.Find("value").GetComponent<UILabel>();
	}

	public void SetMaxVal (int v)
	{
		max = v;
	}

	public void UpdateVal (int v)
	{
		bar.value = (float)v / max;
		valueLabel.text = v + "/" + max;
	}
}
