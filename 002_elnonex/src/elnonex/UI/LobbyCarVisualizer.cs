/*
 * Hosts the lobby's car model. Awake finds the visualizer and the rotating bone node, subscribes
 * to Lobby_CreateCar, and applies a position and scale layout through ScaleCam. Each car sent with
 * that event is parented under the bone and given a fixed small transform.
 */
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
    public class LobbyCarVisualizer : MonoBehaviour
    {
        private GameEventListener eventListener;

        private GameObject carVisualizer;
        private GameObject carRoot;        

        private void Awake()
        {
            // 建立基本節點 
            carVisualizer = this.gameObject.FindChildByPath("Car_UI_Null");
            // The car is placed under this bone rather than under the visualizer, so it follows
            // that bone's transform.
            carRoot = this.gameObject.FindChildByPath("Car_UI_Null/Car_UI_set/UI_set_Bone/UI_set_Bone_rotate");

            this.eventListener = new GameEventListener();
            this.eventListener.ListenForEvent(EGameEvents.Lobby_CreateCar, this.SetCarObject);

            // 車子縮放
            this.setCamSize();
        }

        private void OnDestroy()
        {
            if (this.eventListener != null)
            {
                this.eventListener.Destroy();
                this.eventListener = null;
            }
        }

        private void setCamSize()
        {
            // Three layouts are passed, and CamScaleAction decides which one runs. They differ
            // only in x offset (0, 0.04, 0.06) and scale (1.5, 1.5, 1.3).
            Tools.ScaleCam.CamScaleAction(() =>
            {
                // instance pos
                carVisualizer.transform.localPosition = Vector3.zero;
                // instance size
                carVisualizer.transform.localScale = Vector3.one * 1.5f;
            },
            () =>
            {
                carVisualizer.transform.localPosition = new Vector3(0.04f, 0f, 0f);
                // instance size
                carVisualizer.transform.localScale = Vector3.one * 1.5f;
            },
            () =>
            {
                carVisualizer.transform.localPosition = new Vector3(0.06f, 0f, 0f);
                // instance size
                carVisualizer.transform.localScale = Vector3.one * 1.3f;
            });
        }

        /// <summary>
        /// The event data is taken as a GameObject. Its transform is set after parenting, so the
        /// values are relative to the bone: 0.031 down, 6.4 degrees about Y, and a uniform 0.018
        /// scale.
        /// </summary>
        private EventResult SetCarObject(object eventData)
        {
            // instance UICar GameObject to UI     
            carRoot.AddChild(eventData as GameObject);

            (eventData as GameObject).transform.localPosition = new Vector3(0.0f, -0.031f, 0);
            Quaternion rotation = (eventData as GameObject).transform.localRotation;
            rotation.eulerAngles = new Vector3(0, 6.4f, 0);
            (eventData as GameObject).transform.localRotation = rotation;
            (eventData as GameObject).transform.localScale = new Vector3(0.018f, 0.018f, 0.018f);

            return null;
        }
    }
}
