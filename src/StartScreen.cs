/*
 * Title screen. Start fades it in and sets PlayerPrefs flags, and Escape quits. GoToNext plays a
 * sound and blink, fades out, and then picks the next scene from saved tutorial progress. The
 * gotonext flag keeps repeated taps from starting a second scene change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class StartScreen : MonoBehaviour {
	public TweenAlpha fader;
	public Animator blink;
	public GameObject credits;
	
	bool gotonext;
	bool gotolang;
	
	void Start () {
		fader.PlayForward ();
		
		// Sets the start flags and clears hideCostume each time this screen opens.
		PlayerPrefs.SetInt ("fromStart", 1);
		PlayerPrefs.DeleteKey ("hideCostume");

        PlayerPrefs.SetInt("permissionPassed", 1);
	}

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void GoToNext()
    {
		if (gotonext)
			return;
		
		gotonext = true;
		StartCoroutine (ChangeScene ());
	}
	
	IEnumerator ChangeScene () {
		GetComponent<AudioSource> ().Play ();
		blink.gameObject.SetActive (true);
		blink.SetTrigger ("blink");
		
		yield return new WaitForSeconds (0.5f);
		
		blink.gameObject.SetActive (false);
		
		fader.PlayReverse ();
		
		yield return new WaitForSeconds (2f);
		
		// Edna's unfinished tutorial comes first (prolog_00), then Alaster's (prolog_04), and
		// otherwise the load scene is opened with "menu" as its target.
		if (GameDataManager.instance.LoadEdnaData ().tutorialDone == 0) {
			PlayerPrefs.SetString ("selected", "edna");
			SceneManager.LoadScene ("prolog_00");
		} else if(GameDataManager.instance.LoadAlasterData ().tutorialDone == 0) {
			PlayerPrefs.SetString ("selected", "alaster");
			SceneManager.LoadScene ("prolog_04");
		}else{
			PlayerPrefs.SetString ("loadLevel", "menu");
			SceneManager.LoadScene ("load");
		}
	}

	public void GoToLang () {
		SceneManager.LoadScene ("language");
	}

	public void OpenCredit(){
		credits.SetActive(true);
	}

	public void CloseCredit(){
		credits.SetActive(false);
	}
}
