/*
 * Unity test component that draws two immediate-mode GUI buttons: one sends a TimeRemaining game
 * event and the other steps a private countdown. Start runs the UI test hook, which is empty.
 * Other helpers either log pointer enter and exit on a named button or start a lobby preload
 * state.
 */
using UnityEngine;

using ELNONEX.StateManagement;
using ELNONEX;

using PUtils = ELNONEX.Utils;
using Utils = ELNONEX.Utils;


public class BrarevelTestCtrl : MonoBehaviour {
	public int intVal1;
	public int intVal2;
	public int intVal3;
	public int intVal4;
	public float floatVal1;
	public float floatVal2;
	public float floatVal3;
	public float floatVal4;
	
	/// <summary>
	/// Starts at 10 and is reset to 10 when a click takes it to 0, so clicks cycle 9, 8, …, 1, 10.
	/// </summary>
	private int finalCountDown = 10;

	void Start(){
        TestUIs();
	}

	void TestOthers(){
        // Both handlers are attached to whatever GameObject.Find returns for this name, looked up
        // separately for each handler.
        UIEventListener.Get(GameObject.Find("ButtonTestPointerEnter")).onEnterGameObject = delegate (UnityEngine.GameObject go) {
            RiDebug.Log("@@@@@@ Test Enter");
        };
        UIEventListener.Get(GameObject.Find("ButtonTestPointerEnter")).onExitGameObject = delegate (UnityEngine.GameObject go) {
            RiDebug.Log("@@@@@@ Test Exit");
        };
	}

	void TestUIs(){
	}
    void TestState () {
        StateManager manager = new StateManager();
        // The new state is given the same manager it is installed into.
        manager.ChangeState(new PreloadLobbyState(manager));
    }

    void OnGUI () {
        if (GUI.Button(new Rect(10.0f, 10.0f, 200.0f, 120.0f), "TimeRemaining")) {
            // Fetches the EventManager from the service registry on each click and sends
            // TimeRemaining with the arguments 60 and false.
            PUtils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.TimeRemaining, 60, false);
        }

        if (GUI.Button(new Rect(10.0f, 140.0f, 200.0f, 120.0f), "Final Count Down")) {
            finalCountDown--;
            if (finalCountDown <= 0) {
                finalCountDown = 10;
            }
        }           
	}

}
