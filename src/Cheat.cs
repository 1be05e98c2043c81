/*
 * Debug actions: wipe all PlayerPrefs and reload the first scene, reset or instantly level the
 * active player's character, and a hidden button whose twentieth click plays a sound and activates
 * objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Cheat : MonoBehaviour {
	int count;
	public AudioClip activeSound;
	public GameObject[] activateThese;
	

	public void ResetData() {
		PlayerPrefs.DeleteAll();
		SceneManager.LoadScene(0);
	}

	public void ResetCharaData() {
		ActivePlayer.instance.GetComponent<PlayerStatus>().ResetCharacterData();
	}

    public void LevelUp() {
        ActivePlayer.instance.GetComponent<PlayerStatus>().InstaLevelUp();
    }


	public void SecretButtonClicked() {
		count ++;
		
		// Clicks past the twentieth are ignored, so the reveal happens only once.
		if (count > 20) {
			return;
		}

		if (count == 20) {
			//play a sound
			GetComponent<AudioSource>().PlayOneShot(activeSound);

			foreach (var o in activateThese)
			{
				o.SetActive(true);
			}
		}
	}
}
