/*
 * Controls when the reward popup appears and disappears. Awake finds the main Canvas, the
 * RewardPopupFX child of CanvasFx and the ImageBlack child of CanvasBackground, and subscribes to
 * reward events. Show hides every active child of Canvas and remembers their names, shows the
 * black background, and after a short delay starts the popup animation and effect. Hide switches
 * those off and reactivates the remembered children. The OK event hides the popup and then runs
 * the close callback passed in at setup.
 */
using UnityEngine;
using ELNONEX.Utils;
using System;
using ELNONEX.Event;
using System.Collections.Generic;

namespace ELNONEX
{
    public class RewardUICtrl : MonoBehaviour
    {
        private RewardUI m_rewardUI;

        GameObject m_canvasGameObj;
        GameObject m_rewardPopupFxGameObj;
        GameObject m_blackBackgroundGameObj;

        GameEventListener m_eventListener;

        List<string> m_neededRecoverGameObjNames;

        Action m_onCloseCallback;

        /// <summary>
        /// Seconds between the black background appearing and the popup contents and effect
        /// starting.
        /// </summary>
        float DELAY_CONTENTS_ANIM = 0.2f;

        void Awake()
        {
            m_rewardUI = GetComponent<RewardUI>();
            m_canvasGameObj = GameObject.Find("Canvas");

            GameObject canvasFX = GameObject.Find("CanvasFx");
            if (canvasFX != null)
            {
                // Only direct children are searched, and the first one named RewardPopupFX wins.
                // If none exists, the field stays null and Show does nothing.
                for (int i = 0; i < canvasFX.transform.childCount; ++i)
                {
                    if (canvasFX.transform.GetChild(i).name.Equals("RewardPopupFX"))
                    {
                        m_rewardPopupFxGameObj = canvasFX.transform.GetChild(i).gameObject;
                        break;
                    }
                }
            }

            GameObject canvasBackground = GameObject.Find("CanvasBackground");
            if (canvasBackground != null)
            {
                for (int i = 0; i < canvasBackground.transform.childCount; ++i)
                {
                    if (canvasBackground.transform.GetChild(i).name.Equals("ImageBlack"))
                    {
                        m_blackBackgroundGameObj = canvasBackground.transform.GetChild(i).gameObject;
                        break;
                    }
                }
            }

            m_eventListener = new GameEventListener();

            m_eventListener.ListenForEvent(EGameEvents.ScDebug_KeyDown, HandleDebugKeyDown);
            m_eventListener.ListenForEvent(EGameEvents.Reward_ShowUI, HandleShowUI);
            m_eventListener.ListenForEvent(EGameEvents.Reward_OnOkClicked, HandleOnOkClicked);
        }

        void OnDestroy()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
        }

        /// <summary>
        /// Both of these handlers ignore their event data and return null.
        /// </summary>
        EventResult HandleDebugKeyDown(object eventData)
        {
            return null;
        }

        EventResult HandleShowUI(object eventData)
        {
            return null;
        }

        EventResult HandleOnOkClicked(object eventData)
        {
            // Hide runs first, so the Canvas children hidden by Show are already reactivated when
            // the callback runs.
            Hide();

            if (m_onCloseCallback != null)
            {
                m_onCloseCallback();
            }

            return null;
        }

        public void SetupUIAndShow(string title, string subTitle, GameEventTypes.RewardShowUIData.Content data, Action onCloseCallback)
        {
            SetupUI(title, subTitle, data, onCloseCallback);
            // Calling Hide before Show resets any popup already open and restores Canvas children
            // from an earlier Show.
            Hide();
            Show();
        }

        public void SetupUI(string title, string subTitle, GameEventTypes.RewardShowUIData.Content data, Action onCloseCallback)
        {
            m_rewardUI.SetTitle(title);
            m_rewardUI.SetSubTitle(subTitle);

            // With null data only the texts and the callback change; the image, name and amount
            // keep their previous values.
            if (data != null)
            {
                m_rewardUI.SetImage(data.type);
                m_rewardUI.SetName(data.type);
                m_rewardUI.SetAmount(data.amount);
            }

            m_onCloseCallback = onCloseCallback;
        }

        public void Hide()
        {
            m_rewardUI.gameObject.SetActive(false);

            m_rewardPopupFxGameObj.SetActive(false);

            m_blackBackgroundGameObj.SetActive(false);

            RecoverGameObjs();
        }

        public void Show()
        {
            // Does nothing unless the RewardUI component and both scene objects were found in
            // Awake.
            if (m_rewardUI && m_rewardPopupFxGameObj != null && m_blackBackgroundGameObj != null)
            {
                HideEverythingInCanvas();

                m_blackBackgroundGameObj.SetActive(true);

                Services.Get<TimerManager>().Schedule(DELAY_CONTENTS_ANIM
                    , (timer) =>
                    {
                        m_rewardUI.StartAnim();
                        // Switching the effect off and then on makes it go through activation
                        // again, even when it was already active.
                        m_rewardPopupFxGameObj.SetActive(false);
                        m_rewardPopupFxGameObj.SetActive(true);
                    });
            }
        }

        void RecoverGameObjs()
        {
            if (m_neededRecoverGameObjNames != null)
            {
                if (m_canvasGameObj != null)
                {
                    for (int i = 0; i < m_canvasGameObj.transform.childCount; i++)
                    {
                        Transform trans = m_canvasGameObj.transform.GetChild(i);
                        // Matching is by name, so any Canvas child that shares a recorded name is
                        // reactivated too, whether or not Show hid it.
                        if (m_neededRecoverGameObjNames.Contains(trans.gameObject.name))
                        {
                            trans.gameObject.SetActive(true);
                        }
                    }
                }
                // Clearing the list means a second Hide reactivates nothing.
                m_neededRecoverGameObjNames.Clear();
            }
        }

        void HideEverythingInCanvas()
        {
            // A fresh list replaces the old one on every call.
            m_neededRecoverGameObjNames = new List<string>();

            if (m_canvasGameObj != null)
            {
                for (int i = 0; i < m_canvasGameObj.transform.childCount; i++)
                {
                    Transform trans = m_canvasGameObj.transform.GetChild(i);
                    // Only children that were active are recorded, so children that were already
                    // hidden stay hidden after RecoverGameObjs.
                    if (trans.gameObject.activeSelf)
                    {
                        trans.gameObject.SetActive(false);
                        m_neededRecoverGameObjNames.Add(trans.gameObject.name);
                    }
                }
            }
        }
    }
}
