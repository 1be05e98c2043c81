/*
 * Saves control options as 0/1 PlayerPrefs ints, then fades out and loads scene "1-0-1".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ControlPrefs : MonoBehaviour {
	public TweenAlpha fader;

	/// <summary>
	/// Each time this starts, all three options are set back to 1, replacing any choices saved
	/// earlier.
	/// </summary>
	void Start() {
		PlayerPrefs.SetInt("fixedpad", 1);
		PlayerPrefs.SetInt("autotarget", 1);
		PlayerPrefs.SetInt("overrideMovement", 1);
	}

	public void JoyStatic() {
		PlayerPrefs.SetInt("fixedpad", 1);
	}

	public void JoyFree() {
		PlayerPrefs.SetInt("fixedpad", 0);
	}

	public void AssistOn() {
		PlayerPrefs.SetInt("autotarget", 1);
		PlayerPrefs.SetInt("overrideMovement", 1);
	}

	public void AssistOff() {
		PlayerPrefs.SetInt("autotarget", 0);
		PlayerPrefs.SetInt("overrideMovement", 0);
	}

	public void Confirm() {
		StartCoroutine(ChangeScene());
	}

	IEnumerator ChangeScene() {
		fader.PlayReverse();
		// The two seconds are scaled game time, so a changed Time.timeScale changes the real wait.
		yield return new WaitForSeconds(2);
		SceneManager.LoadScene("1-0-1");			
	}
}
