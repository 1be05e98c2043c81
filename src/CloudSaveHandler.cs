/*
 * Runs a cloud save slot through Google Play Games saved games. OpenSavedGame opens the "savegame"
 * snapshot, then OnSavedGameOpened keeps its metadata and starts LoadGameData. OnSavedGameDataRead
 * caches the bytes and compares cloud playtime with the local timeCounter to decide whether saving
 * or loading needs a warning. Save/ProceedSave serialize sd and commit it through SaveGame, and
 * Load/ProceedLoad feed the cached bytes back into sd. The blocker is shown while each async call
 * runs and hidden when the chain ends or fails, and gamedata and cloudByte hold values only after
 * a successful open and read.
 */
using System;
using UnityEngine;

    using GooglePlayGames;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;
    using UnityEngine.SocialPlatforms;

public class CloudSaveHandler : MonoBehaviour {
	public UILabel progressLabel;
	public UILabel saveInfo;
	public GameObject blocker;
	public GameObject saveSuccess;
	public GameObject loadSuccess;
	public GameObject saveWarning;
	public GameObject loadWarning;

	public GameObject btnSave;
	public GameObject btnLoad;
	public bool mainMenu;
	
	/// <summary>
	/// Filled from snapshot metadata when loading, or from the local counter when saving, and used
	/// only to build the playtime label.
	/// </summary>
	TimeSpan cloudPlayTime;
	DateTime cloudSaveTime;

	public SaveData sd;

	byte[] cloudByte;
	ISavedGameMetadata gamedata;

	/// <summary>
	/// Set together in OnSavedGameDataRead, where exactly one becomes true, and they choose whether
	/// Save or Load shows a warning first.
	/// </summary>
	bool saveW;
	bool loadW;

	public void OnSavedGameOpened (SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			gamedata = game;
			LoadGameData(game);
		}else{
			if(blocker){
				blocker.SetActive(false);
			}
		}
	}

    void SaveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime) {
		cloudPlayTime = totalPlaytime;
		cloudSaveTime = DateTime.Now;

		if(blocker){
			blocker.SetActive(true);
		}

		if(progressLabel){
			progressLabel.text=("Saving Game Progress");
		}

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
        builder = builder
            .WithUpdatedPlayedTime(cloudPlayTime)
            .WithUpdatedDescription("Saved game at " + cloudSaveTime);

        SavedGameMetadataUpdate updatedMetadata = builder.Build();
        // Writes the bytes and the new playtime and description in one commit, and the result
        // arrives in OnSavedGameWritten.
        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
    }

    public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			if(blocker){
				blocker.SetActive(false);
			}
			// Hours come from TotalHours, so they can pass 24, while minutes and seconds are
			// components; for example, 1 day 2 h 5 min 9 s gives "26:05:09".
			string hoursSeconds = String.Format("{0:D2}:{1:D2}:{2:D2}", (int)cloudPlayTime.TotalHours, cloudPlayTime.Minutes, cloudPlayTime.Seconds);
			saveSuccess.SetActive(true);
			saveInfo.text = "saved at "+hoursSeconds +" playtime";

		} else {
			if(blocker){
				blocker.SetActive(false);
			}
		}
	}

	void LoadGameData(ISavedGameMetadata game) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

		// Copied before the read starts, so the label formatted in OnSavedGameDataRead shows the
		// cloud copy's playtime rather than the local one.
		cloudSaveTime = game.LastModifiedTimestamp;
		cloudPlayTime = game.TotalTimePlayed;

		if(blocker){
			blocker.SetActive(true);
		}
		
		if(progressLabel){
			progressLabel.text=("Reading Save Data");
		}
		savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
	}

	public void OnSavedGameDataRead (SavedGameRequestStatus status, byte[] data) {
		if (status == SavedGameRequestStatus.Success) {
			cloudByte=data;
			if(blocker){
				blocker.SetActive(false);
			}
			string hoursSeconds = String.Format("{0:D2}:{1:D2}:{2:D2}", (int)cloudPlayTime.TotalHours, cloudPlayTime.Minutes, cloudPlayTime.Seconds);
			saveInfo.text = "saved at "+hoursSeconds +" playtime";

			// Cloud behind local means loading would lose progress, so loading is warned;
			// otherwise, including equal times, saving is warned. For example, cloud 3600 s
			// against local 4000 s sets loadW.
			if(cloudPlayTime < TimeSpan.FromSeconds(GameDataManager.instance.timeCounter)){
				saveW=false;
				loadW=true;
			}else{
				saveW=true;
				loadW=false;
			}

			// From the main menu the whole cloud panel opens and the back handler is switched to
			// it, while in game only the info window under saveInfo's parent is shown.
			if(mainMenu){
				MainMenu.instance.cloudsave.SetActive(true);
				BackFunction.instance.SetActiveMenu(ActiveMenu.cloud);
			}else{
				saveInfo.transform.parent.gameObject.SetActive(true);
			}
		} else {
			if(blocker){ 
				blocker.SetActive(false);
			}
		}
	}

	public void OpenSavedGame () {
		if (GoogleServiceManager.instance.connected) {
			if(blocker){
				blocker.SetActive(true);
			}
			
			if(progressLabel){
				progressLabel.text=("Checking Save Data");
			}

			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			// Reads only the network copy, and if versions conflict the library keeps the one with
			// the longer played time.
			savedGameClient.OpenWithAutomaticConflictResolution("savegame", DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);
		} else {
			// Without a connection nothing is opened, so this method has to be called again after
			// connecting.
			GoogleServiceManager.instance.ConnectToGoogleService();
		}
	}

	public void Save () {
		// Save only adds the warning step, and ProceedSave is what actually writes.
		if(saveW){
			saveWarning.SetActive(true);
		}else{
			ProceedSave();
		}
	}
	
	public void ProceedSave () {
		if(saveW){
			saveWarning.SetActive(false);
		}
		// sd.Save must run first so byteData holds the current state before SaveGame commits it to
		// gamedata.
		sd.Save ();
		SaveGame (gamedata, sd.byteData, TimeSpan.FromSeconds(GameDataManager.instance.timeCounter));
	}

	public void Load () {
		if(loadW){
			loadWarning.SetActive(true);
		}else{
			ProceedLoad();
		}
	}
	
	public void ProceedLoad () {
		if(loadW){
			loadWarning.SetActive(false);
		}
		// cloudByte is set only by a successful read, so loading depends on OpenSavedGame having
		// finished.
		string stringData=sd.ConvertFromByte (cloudByte);
		sd.Load (stringData);
		if(loadSuccess)
		   loadSuccess.SetActive(true);
	}

	public void CloseSaveInfo () {
		saveSuccess.SetActive(false);
	}

	public void CloseLoadInfo () {
		loadSuccess.SetActive (false);
		// Dismissing the load result quits the application.
		Application.Quit ();
	}

	public void CloseSaveWarning () {
		saveWarning.SetActive (false);
	}

	public void CloseLoadWarning () {
		loadWarning.SetActive (false);
	}

	public void QuitGame () {
		Application.Quit ();
	}

	public void CloseSaveWindow () {
		saveInfo.transform.parent.gameObject.SetActive (false);
	}
}
