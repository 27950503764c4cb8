/*
 * Drives the car-name label on the vehicle platform. It fills the name and tier stars for a car id
 * and slides the sub-name in with a tween, then restarts the name effect. It also applies the
 * label's measured width on a later Update call, so Update must be called each frame.
 */
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
	public class VehiclePlatformCarName : IDestroyable
	{
        public delegate void OnShowCarNameAnimCalback();
        private ELNONEX.UI.Views.VehicleShowPlatformView m_platformView;
        private OnShowCarNameAnimCalback m_animCb;
        private bool m_updateSubName;
        private SingleCarDataRoot m_currentSelectCar;

		public VehiclePlatformCarName(ELNONEX.UI.Views.VehicleShowPlatformView view){
            m_platformView = view;
		}

		/// <summary>
		/// SetupSubNameWidth first widens the label to 1500 and raises the flag. The next call here
		/// reads the view's measured width and applies it only if it is above 1, so a zero or
		/// unmeasured width keeps 1500.
		/// </summary>
		public void Update(){
			if (m_updateSubName) {
				m_updateSubName = false;
                float selfWidth = m_platformView.GetSunCarNameWidth();
                if (selfWidth > 1.0f)
                {
                    m_platformView.SetSubCarNameSizeX(selfWidth);
                }
			}
		}
		
		public void Destroy(){
		}

        public void SetSubCarNamePos(UnityEngine.Vector2 pos)
        {
            m_platformView.SetSubCarNamePos(pos);
        }

        public void SetCarName(int carId)
        {
            // Stars are cleared first because no car data is passed; a tier appears only when
            // UpdateCarStars is later called with data.
            UpdateCarStars(null);
            m_currentSelectCar = Services.Get<GarageService>().GetCarInfoById(carId);
            // On success only the sub-name is set, to the display name and the sub name joined by
            // a space. The main name is cleared only when the car or its translation is missing.
            if (m_currentSelectCar != null && m_currentSelectCar.translated != null) {
                m_platformView.SetSubCarNameText(m_currentSelectCar.translated.display_name + " " + m_currentSelectCar.translated.sub_name);
                SetupSubNameWidth();
            }
            else {
                m_platformView.SetCarNameText(string.Empty);
                m_platformView.SetSubCarNameText(string.Empty);
            }
		}

		public void SetupSubNameWidth()
		{
            m_platformView.SetSubCarNameSizeX(1500);
			m_updateSubName = true;
		}

        public void UpdateCarStars(SingleCarData data)
        {
            int tier = 0;
            if (data != null)
            {
                tier = data.tier;
            }
            // Star i is lit when i is below the tier; for example, tier 3 with five stars lights
            // indices 0 to 2.
            for (int i = 0; i < m_platformView.GetCarStartsCount(); i++)
            {
                m_platformView.SetCarStarsActive(i, i < tier);
            }
        }

        /// <summary>
        /// Places the sub-name at x p_from, y -487 and tweens it to p_to over 0.5 seconds, then
        /// restarts the name effect after the same delay. Unlike OnCarNameAnim it keeps a callback,
        /// which runs once the effect restarts.
        /// </summary>
        public void OnCarDebugAnimEnd(float p_from, float p_to, OnShowCarNameAnimCalback cb)
        {
            m_animCb = cb;
            m_platformView.SetSubCarNameVisible(true);
            SetSubCarNamePos(new UnityEngine.Vector2(p_from, -487f));
            m_platformView.PlayTrailNameTweening(p_to, 0.5f);
            Services.Get<TimerManager>().Schedule(0.5f, timer =>
            {
                DelayShowCarNameFx();
            });
        }
        public void OnCarNameAnim(float p_from, float p_to)
        {
            // The callback is read when the timer fires, so clearing it here also stops a callback
            // from an earlier OnCarDebugAnimEnd that is still pending.
            m_animCb = null;
            m_platformView.SetSubCarNameVisible(true);
            SetSubCarNamePos(new UnityEngine.Vector2(p_from, -487f));
            m_platformView.PlayTrailNameTweening(p_to, 0.5f);
            Services.Get<TimerManager>().Schedule(0.5f, timer =>
            {
                DelayShowCarNameFx();
            });
        }
        
        private void DelayShowCarNameFx()
        {
            // Turning the effect off and then on restarts it even when it is already visible.
            m_platformView.SetCarNameFxVisible(false);
            m_platformView.SetCarNameFxVisible(true);
            if (m_animCb != null)
            {
                m_animCb.Invoke();
            }
        }

        public void SetSubCarNameVisible(bool visible)
        {
            m_platformView.SetSubCarNameVisible(visible);
        }
	}
}
