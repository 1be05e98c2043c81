/*
 * Runs the stage selection screen. On Start it picks the stage that matches saved progress, marks
 * it, centres the view on it and types out its name. Clicking a MapStage calls SelectMap, which
 * moves the marker and retypes the name. Leaving fades the screen out over 0.5 s and loads either
 * the "load" scene, with the chosen stage number saved under "loadlevel", or the "menu" scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MapSelector : MonoBehaviour 
{
	public static MapSelector instance;

	public int maxStage = 5;

	public GameObject mapRoot;
	public UILabel stageName;
	public TweenAlpha fader;

	MapStage current;
	TypewriterEffect writer;
	// Use this for initialization
	void Awake()
	{
		instance = this;
	}

	void Start () 
	{
		writer = stageName.GetComponent<TypewriterEffect>();
		
		int progress = GameDataManager.instance.stageProgress;
		// Only MapStage components found under mapRoot are candidates; if none has the matching
		// stageNumber, current stays null and the lines after the loop throw.
		MapStage[] maps = mapRoot.GetComponentsInChildren<MapStage>();
		foreach(MapStage map in maps)
		{
			// Progress is the furthest stage reached (a clear sets it to the next stage), so with
			// progress 2 and maxStage 5, stage 2 is picked; with progress 5 or more, stage 5.
			if(progress >= maxStage){
				if(map.stageNumber == maxStage){
					current = map;
					break;				
				}
			} else {
				if(map.stageNumber == progress){
					current = map;
					break;
				}
			}
		}
		current.selectNotif.SetActive(true);
		current.GetComponent<UICenterOnClick>().Focus();
		stageName.text = current.stageName;
		writer.ResetToBeginning();
	}

	public void SelectMap(MapStage stage)
	{
		current.selectNotif.SetActive(false);
		current = stage;
		current.selectNotif.SetActive(true);
		stageName.text = current.stageName;
		writer.ResetToBeginning();
	}
	
	public void GoToLoadingScreen()
	{
		PlayerPrefs.SetInt("loadlevel", current.stageNumber);
		StartCoroutine(ChangeScene("load"));
	}
	
	public void GoToMainMenu()
	{
		StartCoroutine(ChangeScene("menu"));
	}

	IEnumerator ChangeScene(string load){
		fader.PlayReverse();
		yield return new WaitForSeconds(0.5f);
		SceneManager.LoadScene(load);
	}
}
