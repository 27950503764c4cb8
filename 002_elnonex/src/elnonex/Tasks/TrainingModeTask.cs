/*
 * Switches from the lobby into a training match when Lobby_EnterTrainingMode arrives with a
 * GameMode. The handler picks a stadium for the mode and stops if none is found. Otherwise it
 * locks button actions, stores the mode, adjusts the camera canvas, resets career data, and builds
 * the player list for free play with AI. It then closes lobby pages and popups, selects the
 * stadium in three services, and raises the training and lobby loading events.
 */
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using ri;
using System.Collections.Generic;

namespace ELNONEX.Tasks {
  public class TrainingModeTask : Task {
    public TrainingModeTask () {
      ListenForEvent(EGameEvents.Lobby_EnterTrainingMode, OnEnterTrainingMode, true, 0);
    }

    public override void Destroy () {
      base.Destroy();
    }

    public override void Pause () {
      Show(false);
    }

    public override void Resume () {
      Show(true);
    }

    public override void Show (bool show) {

    }

    public override void Update (float deltaTime) {

    }

    private EventResult OnEnterTrainingMode (object eventData) {
      var gameMode = (GameMode)eventData;

      // Pass stadiumResData
      var stadiumResData = GetStadiumResData(gameMode);

      //check data exist or not
      if(stadiumResData == null) {
        // Returning here leaves the lobby untouched, because nothing has been locked or changed
        // yet.
        return null;
      }

      //lock UI Action
      Services.Get<EventManager>().LockGateForButtonAction();

      //update GameMode
      Services.Get<NetworkDataManager>().GameMode = gameMode;
      UpdateCameraCanvas();
      ResetGameData();

      if(gameMode == GameMode.Practice_FreePlayWithAI) {
		  var playerList = new List<ELNONEX.Networking.Messages.StartBattle.PlayerData>();
		  playerList.Add(Services.Get<MainGameDataManager>().CreatePlayerVehicleData());

		  // The battle's players are the local player plus the AI vehicles created for a count of
		  // 1.
		  var aiCountPerTeamInPracticeMode = 1;
		  playerList.AddRange(Services.Get<MainGameDataManager>().CreateAiVehicleData(aiCountPerTeamInPracticeMode));

		  var info = Services.Get<NetworkDataManager>().BattleInfo;
		info.players = playerList.ToArray();
		Services.Get<NetworkDataManager>().BattleInfo = info;

      }

      // prepare to change scene
      PopupManager.Instance.DestroyAllBasePage();
      PopupManager.Instance.CloseCurrentPopup();
      PopupManager.Instance.OnLobby = false;
      SetStadiumResData(stadiumResData);

      // default training
      StartLoadingTrainingMode(gameMode);

      // call start loading event
      ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Loading_Lobby_Start, null);

      return null;
    }

    //
    // Model
    //

    private StadiumResData GetStadiumResData (GameMode gameMode) {
      var stadiumResDataRoot = Services.Get<StadiumDataService>().stadiumData;
      StadiumResData resData = null;

      // FTUE takes the first stadium whose display name is exactly "FTUE". Every other mode takes
      // the first stadium with entry_fee at most 0 and category "practice". In both cases the
      // first match in array order wins, and null means no match.
      if (gameMode == GameMode.Practice_FTUE) {
        // get FTUE StadiumData && FTUE 
        for (int i = 0; i < stadiumResDataRoot.stadiums.Length; i++) {
          if ( stadiumResDataRoot.stadiums[i].displayName == "FTUE" ) {
            resData = stadiumResDataRoot.stadiums[i];
            break;
          }
        }
      }
      else {
        // get Lowest fee && category must be practice StadiumData
        for (int i = 0; i < stadiumResDataRoot.stadiums.Length; i++) {
          if ( stadiumResDataRoot.stadiums[i].m_serverData.data.entry_fee <= 0 &&
            stadiumResDataRoot.stadiums[i].m_serverData.category == "practice" ) {
            resData = stadiumResDataRoot.stadiums[i];
            break;
          }
        }
      }

      return resData;
    }

    private void UpdateCameraCanvas() {
      var cameraCanvas = UnityEngine.GameObject.Find("CameraCanvas");
      // GameObject.Find returns null when no active object is named CameraCanvas, and this line
      // then throws, so that object must exist.
      var camera = cameraCanvas.GetComponent<UnityEngine.Camera>();
      // Depth clears only the depth buffer, so what earlier cameras drew stays visible behind this
      // one.
      camera.clearFlags = UnityEngine.CameraClearFlags.Depth;
    }

    private void ResetGameData() {
      // initial CarrerModeWrapper
      Services.Get<CareerModeService>().ResetCareerData();
    }

    private void SetStadiumResData (StadiumResData stadiumResData) {
      // The same stadium is given to StadiumDataService, MainGameDataManager and DebugDataManager,
      // so all three refer to one selection.
      Services.Get<StadiumDataService>().SelectStadium(stadiumResData.id);

      //set MainGameDataManager
      Services.Get<MainGameDataManager>().SetStadiumResData(stadiumResData);
      Services.Get<DebugDataManager>().SetStadiumResData(stadiumResData);
    }

    private void StartLoadingTrainingMode (GameMode gameMode) {
      var loadingStartData = new MatchLoaingEventStartData();
      loadingStartData.GameModeValue = gameMode;
      // The game mode travels with the loading event.
      Services.Get<EventManager>().SendEvent(EGameEvents.Loading_TrainingMode_BG_Start, loadingStartData);
    }
  }
}
