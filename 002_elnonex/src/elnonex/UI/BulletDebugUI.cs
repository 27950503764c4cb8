/*
 * Debug control screen. Pointer enter and exit on the direction and action buttons set and clear
 * static flags, and the function buttons send replay, resimulate and create-ball debug events.
 * Bullet_DebugInfo events store name/value pairs in a dictionary. A timer that reschedules itself
 * every 0.02 s rewrites the Infos text from that dictionary.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class BulletDebugUI : ScreenBase
    {
        /// <summary>
        /// The flags are static, so every instance shares them; each is true from pointer enter
        /// until pointer exit on its button.
        /// </summary>
        public static bool upPressed = false;
        public static bool downPressed = false;
        public static bool leftPressed = false;
        public static bool rightPressed = false;
        public static bool brakePressed = false;

        /// <summary>
        /// The payload HandleDebugInfo casts Bullet_DebugInfo event data to; a null or differently
        /// typed payload makes that cast fail.
        /// </summary>
        public class DataInfo
        {
            public string name;
            public string value;
        }

        private Text textInfos = null;
        private GameEventListener eventListener = null;
        private Dictionary<string, string> infos = null;

        public BulletDebugUI()
        {
            // The listener is registered before the screen loads and before the dictionary is
            // created.
            InitEventListener();
            infos = new Dictionary<string, string>();
            LoadScreen("UI/" + GetType().Name, CanvasType.Normal,false);
             textInfos = GameObjectUtils.FindChildByPath(Root, "Infos").GetComponent<Text>();

            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Directions/Left")).onEnter = () => { leftPressed = true; };
            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Directions/Left")).onExit = () => { leftPressed = false; };

            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Directions/Right")).onEnter = () => { rightPressed = true; };
            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Directions/Right")).onExit = () => { rightPressed = false; };

            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Actions/Gas")).onEnter = () => { upPressed = true; };
            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Actions/Gas")).onExit = () => { upPressed = false; };

            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Actions/Reverse")).onEnter = () => { downPressed = true; };
            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Actions/Reverse")).onExit = () => { downPressed = false; };

            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Actions/Brake")).onEnter = () => { brakePressed = true; };
            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Actions/Brake")).onExit = () => { brakePressed = false; };

            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Funcs/Replay")).onClick = () => { Services.Get<EventManager>().SendEvent(EGameEvents.Debug_DebugBeginReplay, null); };
            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Funcs/Simulate")).onClick = () => { Services.Get<EventManager>().SendEvent(EGameEvents.Debug_DebugResimulate, null); };
            UIEventListener.Get(GameObjectUtils.FindChildByPath(Root, "Funcs/CreateBall")).onClick = () => { Services.Get<EventManager>().SendEvent(EGameEvents.Debug_DebugCreateBall, null); };
            StartRefreshTimer();
        }

        private void InitEventListener()
        {
            eventListener = new GameEventListener();
            eventListener.ListenForEvent(EGameEvents.Bullet_DebugInfo, HandleDebugInfo);
        }

        private EventResult HandleDebugInfo(object eventData)
        {
            DataInfo info = (DataInfo)eventData;
            // The indexer adds or overwrites, so each name keeps only its latest value and gets
            // one line.
            infos[info.name] = info.value;
            return null;
        }

        private void RefreshInfosUI()
        {
            string s = string.Empty;

            foreach (var info in infos)
            {
                // Each entry is prepended, so the text lists entries in reverse enumeration order,
                // e.g. a=1 then b=2 gives "b: 2\na: 1\n".
                s = string.Format("{2}{0}: {1}\n", info.Key, info.Value, s);
            }

            textInfos.text = s;
        }

        private void StartRefreshTimer()
        {
            // Each callback schedules the next one, so the text refreshes about 50 times a second;
            // this class keeps no handle with which to cancel it.
            Services.Get<TimerManager>().Schedule(0.02f, (timer) =>
            {
                RefreshInfosUI();

                StartRefreshTimer();
            });
        }
    }
}
