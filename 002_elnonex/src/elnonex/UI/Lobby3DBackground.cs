/*
 * Runs the lobby's 3D backdrop. Awake subscribes to the two camera-switch events, finds the scene
 * nodes, instantiates the arena prefab under the Arena node, and starts on the arena camera with
 * the centre node spinning. Switching to the garage stops the spin before tweening the camera
 * root; switching to the arena tweens it and restarts the spin. Each switch schedules a timer that
 * sends the matching done event once the tween time has passed.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
    public class Lobby3DBackground : MonoBehaviour
    {
        private GameEventListener eventListener;

        // 上下左右移動 的元件
        private GameObject cameraRoot;
        private GameObject centerGameObj;

        private GameObject arenaRoot;

        private GameObject vehicleRoot;

        /// <summary>
        /// Resource path loaded through ResourceManager in CreateArena.
        /// </summary>
        private const string PREFAB_ARENA = "Arena/Arena2";

        /// <summary>
        /// The tween length and the timer delay share this value, so the done event fires as the
        /// tween ends.
        /// </summary>
        private const float SWITCH_CAMERA_DURATION = 0.5f;

        private void Awake()
        {
            this.eventListener = new GameEventListener();

            this.eventListener.ListenForEvent(EGameEvents.Lobby_SwitchToArenaCamera, this.HandleSwitchToArenaCameraPos);
            this.eventListener.ListenForEvent(EGameEvents.Lobby_SwitchToGarageCamera, this.HandleSwitchToGarageCameraPos);

            // Center is the node StartRotate spins, and Garage is the node ShowVehicle toggles.
            this.centerGameObj = this.gameObject.FindChildByPath("Center");
            this.vehicleRoot = this.gameObject.FindChildByPath("Garage");

            // 建立 Arena 
            this.CreateArena();

            // 取得 Scene 中的鏡頭設定  
            this.BackupMainCameraInfo();

            // 一開始先切換到競技場畫面 
            this.SwitchToArenaCameraPos();

            // BackupMainCameraInfo must run before the arena switch above, because it sets
            // cameraRoot, the object that the switch tweens.
            this.StartRotate();
        }

        private void OnDestroy()
        {
            if (this.eventListener != null)
            {
                this.eventListener.Destroy();
                this.eventListener = null;
            }
        }

        public void StartRotate()
        {
            // One full turn every 90 s, linear and looping, about 4 degrees per second.
            iTween.RotateAdd(this.centerGameObj, iTween.Hash("y", 360f, "time", 90f, "easetype", "linear", "looptype", "loop"));
        }

        /// <summary>
        /// Removing the iTween component from the centre node ends the looping rotation.
        /// </summary>
        public void StopRotate()
        {
            // 停止旋轉 
            GameObject.Destroy(this.centerGameObj.GetComponent<iTween>());
        }

        // 建立競技場
        private void CreateArena()
        {
            // 找到 arena parent node 
            this.arenaRoot = this.gameObject.FindChildByPath("Arena");

            // 載入競技場 prefab
            GameObject goArena = GameObject.Instantiate(Services.Get<ResourceManager>().Load(PREFAB_ARENA)) as GameObject;

            // 將 arena 掛到場景上
            this.arenaRoot.AddChild(goArena);
        }

        // 備份 Scene 中的相關設定
        private void BackupMainCameraInfo()
        {
            // Finds the camera root that both switch methods tween; the field stays null until
            // this runs.
            cameraRoot = this.gameObject.FindChildByPath("CameraRoot");
        }

        // 切換到Garage鏡頭位置
        public void SwitchToGarageCameraPos()
        {
            // 取得左右切換鏡頭位置 
            GameObject garageCameraPos = this.gameObject.FindChildByPath("PosCameraGarage");
            // If the position node is missing, nothing moves and no done event is sent.
            if (garageCameraPos != null)
            {
                // The garage switch tweens in world space, while the arena switch below uses local
                // space through islocal.
                iTween.MoveTo(cameraRoot, iTween.Hash("position", garageCameraPos.transform.position, "time", SWITCH_CAMERA_DURATION, "easetype", "linear"));
                iTween.RotateTo(cameraRoot, iTween.Hash("rotation", garageCameraPos.transform.rotation.eulerAngles, "time", SWITCH_CAMERA_DURATION, "easetype", "linear"));

                // 動作完成後發出事件 
                Services.Get<TimerManager>().Schedule(SWITCH_CAMERA_DURATION, OnSwitchCameraDone, EGameEvents.Lobby_SwitchToGarageCameraDone);
            }
        }

        // 切換到Arena鏡頭位置
        public void SwitchToArenaCameraPos()
        {
            // 取得左右切換鏡頭位置 
            GameObject arenaCameraPos = this.gameObject.FindChildByPath("PosCameraArena");
            if (arenaCameraPos != null)
            {
                iTween.MoveTo(cameraRoot, iTween.Hash("position", arenaCameraPos.transform.localPosition, "islocal", true, "time", SWITCH_CAMERA_DURATION, "easetype", "linear"));
                iTween.RotateTo(cameraRoot, iTween.Hash("rotation", arenaCameraPos.transform.localRotation.eulerAngles, "islocal", true, "time", SWITCH_CAMERA_DURATION, "easetype", "linear"));

                // 動作完成後發出事件 
                Services.Get<TimerManager>().Schedule(SWITCH_CAMERA_DURATION, OnSwitchCameraDone, EGameEvents.Lobby_SwitchToArenaCameraDone);
            }
        }

        // 切換鏡頭完成後的 callback 
        private void OnSwitchCameraDone(Timer timer)
        {
            // The timer's data carries the done event chosen when scheduling, so one callback
            // serves both switches.
            Services.Get<EventManager>().SendEvent((EGameEvents)timer.Data);
        }

        // 顯示自訂車模 
        private void ShowVehicle(bool show)
        {
            this.vehicleRoot.SetActive(show);
        }

        private EventResult HandleSwitchToArenaCameraPos(object eventData)
        {

            // 右邊的按鈕切換到 arena 鏡頭 
            SwitchToArenaCameraPos();

            // 開始旋轉 
            this.StartRotate();

            return null;
        }

        private EventResult HandleSwitchToGarageCameraPos(object eventData)
        {

            // 左邊的按鈕切換到 garage 鏡頭
            // 停止旋轉 
            this.StopRotate();

            SwitchToGarageCameraPos();

            return null;
        }
    }
}
