/*
 * A stage entry on the map that hides itself when saved progress has not reached its number and
 * forwards clicks to MapSelector.
 */
using UnityEngine;

public class MapStage : MonoBehaviour 
{
	public int stageNumber;
	public string stageName;

	public GameObject selectNotif;
	// Use this for initialization
	void Start () 
	{
		if(GameDataManager.instance.GetStageProgress() < stageNumber){
			gameObject.SetActive(false);
			return;
		}
	}
	
	void OnClick()
	{
		MapSelector.instance.SelectMap(this);
	}
}
