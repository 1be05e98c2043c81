/*
 * Maps the Escape key, which in Unity also receives the Android back button, to closing whichever
 * menu is recorded as active. Other code records the open menu through SetActiveMenu. Each frame,
 * Update checks for an Escape press and calls the matching close method on MainMenu, MouseOrbit or
 * the companion window. With no menu open it opens the quit prompt, and while the quit prompt is
 * active it closes it. The static instance is set in Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackFunction : MonoBehaviour 
{
	public static BackFunction instance;
	public ActiveMenu active;

	void Awake()
	{
		instance = this;
	}
	// Update is called once per frame
	void Update ()
	{
		MainMenu menu = MainMenu.instance;
		if(Input.GetKeyDown(KeyCode.Escape)){
			// The switch has no default, so an ActiveMenu value without a case makes Escape do
			// nothing.
			switch(active){
			case ActiveMenu.none:
				menu.OpenQuitPrompt();
				break;
			case ActiveMenu.status:
				menu.CloseStatusWindow();
				break;
			case ActiveMenu.skill:
				menu.CloseSkillWindow();
				break;
			case ActiveMenu.inventory:
				menu.CloseInventory();
				break;
			case ActiveMenu.blacksmith:
				// Blacksmith and merchant are both left through MouseOrbit.Return rather than
				// through a MainMenu close method.
				MouseOrbit.instance.Return();
				break;
			case ActiveMenu.merchant:
				MouseOrbit.instance.Return();
				break;
            case ActiveMenu.costume:
                menu.CloseCostumeViewer();
                break;
            case ActiveMenu.companion:
                menu.companionWindow.CloseCompanionMenu();
                break;
            case ActiveMenu.message:
				menu.CloseMessage();
				break;
			case ActiveMenu.cloud:
				menu.CloseCloudSave();
				break;
			case ActiveMenu.boost:
				menu.CloseBoosters();
				break;
			case ActiveMenu.coupon:
				menu.CloseRedeem();
				break;
			case ActiveMenu.achievement:
				menu.CloseAchievement();
				break;
			case ActiveMenu.prizebox:
				menu.ClosePrizeBox();
				break;
			case ActiveMenu.settings:
				menu.CloseSetting();
				break;
			case ActiveMenu.worldmap:
				menu.CloseWorldMap();
				break;
			case ActiveMenu.quit:
				menu.CloseQuitPrompt();
				break;
			case ActiveMenu.dailyA:
				menu.CloseDailyA();
				break;
			case ActiveMenu.attendance:
				menu.CloseAttendance();
				break;
			case ActiveMenu.quest:
				menu.CloseQuest();
				break;
			case ActiveMenu.dailyboost:
				menu.CloseDBooster();
				break;
			case ActiveMenu.dailyB:
				menu.CloseDailyB();
				break;
			case ActiveMenu.treasure:
				menu.CloseTreasureChamber();
				break;
			case ActiveMenu.march:
				menu.CloseDemonMarch();
				break;
			case ActiveMenu.chaos:
				menu.CloseChaoticDimension();
				break;
			}
		}
	}

	/// <summary>
	/// Closes nothing itself; it only changes which close method the next Escape press will call.
	/// </summary>
	public void SetActiveMenu(ActiveMenu a){
		active = a;
	}
}
