using UnityEngine;

/// <summary>
/// Controller of the menu scene; other scripts reach its windows through the instance, which is
/// null outside the menu scene.
/// </summary>
public class MainMenu : MonoBehaviour {

	public static MainMenu instance;

	public InventoryGUI inventory;
	public QuestViewer dqViewer;
	public GameObject dailyGroupA;

	void Awake()
	{
		instance = this;
	}
}
