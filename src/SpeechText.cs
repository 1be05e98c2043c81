/*
 * Controls one speech bubble. ShowSpeech fills the label, restarts the typewriter and scales the
 * bubble in, and LateUpdate keeps it over its target's screen position. Once the duration passes,
 * Hide scales it out and destroys it after 0.4 s.
 */
using UnityEngine;
using System.Collections;

public class SpeechText : MonoBehaviour 
{
	public Vector3 offset;

	Transform target;

	float duration, time;

	UILabel label;
	TypewriterEffect writer;
	TweenScale scaler;
	// Update is called once per frame
	void Update () 
	{
		time += Time.deltaTime;
		if(time >= duration){
			StartCoroutine("Hide");
		}
	}

	void LateUpdate()
	{
		if(target)
		{
			NGUIMath.OverlayPosition(transform, target.position+offset, Camera.main, UICamera.mainCamera);
			
			// Zeroing local z keeps the bubble in the UI plane after OverlayPosition moves it.
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
		}
	}

	public void ShowSpeech(Transform targ, string txt, float dur)
	{
		scaler = GetComponent<TweenScale>();
		label = GetComponent<UILabel>();
		writer = GetComponent<TypewriterEffect>();
		target = targ;
		label.text = txt;
		duration = dur;
		writer.ResetToBeginning();

		scaler.PlayForward();
	}

	IEnumerator Hide()
	{
		scaler.PlayReverse();
		yield return new WaitForSeconds(0.4f);
		Destroy(gameObject);
	}
}
