/*
 * Spawns speech bubbles over characters when the saved useSpeech setting is 1, adding each bubble
 * prefab under the container and giving it its target, text and duration.
 */
using UnityEngine;

public class SpeechManager : MonoBehaviour 
{
	public static SpeechManager instance;
	public GameObject container;
	public GameObject bubbles;
	bool usespeech;
	void Awake()
	{
		instance = this;

		// Read once per Awake; a missing key yields 0, which leaves speech off.
		usespeech = PlayerPrefs.GetInt("useSpeech") == 1;
	}

	public void PopSpeech(Transform source, string text, float duration)
	{
		if(!usespeech)
			return;

		GameObject go = NGUITools.AddChild(container, bubbles);
		go.GetComponent<SpeechText>().ShowSpeech(source, text, duration);
	}


}
