/*
 * Hides a tutorial button at start until the shared tutorial progress reaches its step, unless
 * noDisable is set. A click advances that progress while this step is current and shows the
 * follow-up buttons.
 */
using UnityEngine;

public class Menu_TutorialButton : MonoBehaviour {

	public string btnName;
	public int progressNum;

	public GameObject nextBtn;
	public GameObject[] nextBtns;

	GameDataManager gdm;

	public bool useProgressNum;
	public bool noDisable;

	// Use this for initialization
	void Start () {
		gdm = GameDataManager.instance;
		if(progressNum > gdm.tutorialProgress)
		{
			if(!noDisable)
			{
				// self disable if true (tutorial show only when progress reached)
				this.gameObject.SetActive(false);
			}
		}
	}
	
	void OnClick()
	{
		if(gdm.tutorialProgress <= progressNum)
		{          
			// Advances one step, e.g. progress 2 becomes 3; useProgressNum jumps straight to
			// progressNum instead.
			int pgNum = gdm.tutorialProgress + 1;
			if(useProgressNum)
				pgNum = progressNum;
            
			gdm.SetTutorialProgress(pgNum);
			if(nextBtn)
			{
				nextBtn.SetActive(true);
			}

			if(nextBtns.Length > 0)
			{
				for(int i = 0; i < nextBtns.Length; i++)
					nextBtns[i].SetActive(true);
								
			}
		}    

		// Runs after the advance above, so progress 7 with both prefs set to 1 is pulled back to
		// 5.
		if(gdm.tutorialProgress < 10 && PlayerPrefs.GetInt("tutorial_merchant") + PlayerPrefs.GetInt("tutorial_blacksmith") > 1)
		{
			gdm.SetTutorialProgress(5);
		}
	}
}
