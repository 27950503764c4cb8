/*
 * Loads the pause menu prefab from the "ui_prefabs" bundle and wires its Continue and Exit
 * buttons. Each button plays a UI sound and sends a numeric event through the EventManager
 * service. The debug buttons and the unlimited-boost toggle are removed from the loaded hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
    public class PauseScreen : ScreenBase
    {
        /// <summary>
        /// These are raw integer event IDs, so receivers must use the same numbers.
        /// </summary>
        const int EVT_UI_PAUSE_CONTINUE = 605;
        const int EVT_UI_PAUSE_EXIT = 606;
		const int EVT_DEBUG_WIN_BTN_CLICK = 639;
		const int EVT_DEBUG_LOSE_BTN_CLICK = 640;
		const int EVT_SETTING_UNLIMITED_BOOST = 614;

        public PauseScreen()
        {
            // LoadScreen has to run first, because the lookups that follow search under Root.
            LoadScreen("Assets/Bundles/UIPrefabs/PauseScreen.prefab", CanvasType.Normal, true, "ui_prefabs");
            SetEventOnClick(Root, "Button_Continue", OnContinueClick);
            SetEventOnClick(Root, "Button_Exit", OnExitClick);
            // Deletes the debug controls from this instance by child path, so players never see
            // them.
            DestroyDebugBtns();

            GameObjectUtils.FindChildByPath(Root, "ImageBackground/Contents/BodyText").SetActive(true);
        }

        private void DestroyDebugBtns()
        {
            GameObject go = GameObjectUtils.FindChildByPath(Root, "Button_DebugWin");
            Object.Destroy(go);
            go = GameObjectUtils.FindChildByPath(Root, "Button_DebugLose");
            Object.Destroy(go);
            go = GameObjectUtils.FindChildByPath(Root, "ToggleUnlimited");
            Object.Destroy(go);
        }

		void OnContinueClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
            Services.Get<EventManager>().SendEvent(EVT_UI_PAUSE_CONTINUE);
        }


		void OnExitClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
            Services.Get<EventManager>().SendEvent(EVT_UI_PAUSE_EXIT);
        }
        
        void OnDebugWinClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
			// The continue event goes out before the debug result, so listeners see the pause end
			// first.
			Services.Get<EventManager>().SendEvent(EVT_UI_PAUSE_CONTINUE);
			Services.Get<EventManager>().SendEvent(EVT_DEBUG_WIN_BTN_CLICK);
        }

        void OnDebugLoseClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
            Services.Get<EventManager>().SendEvent(EVT_UI_PAUSE_CONTINUE);
            Services.Get<EventManager>().SendEvent(EVT_DEBUG_LOSE_BTN_CLICK);
        }

		void OnUnlimitedBoostToggleChanged(bool value)
		{
			SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_5);
			// The toggle's new state travels with the event.
			Services.Get<EventManager>().SendEvent(EVT_SETTING_UNLIMITED_BOOST, value);
		}
    }
}
