/*
 * Single-player controller that adds local feedback to VehicleCtrlPlayer. After each fixed update
 * it clears the bicycle input flag. Every boost change is broadcast as a PlayerBoostUpdate event,
 * and boost node notifications play a sound chosen by level.
 */
using UnityEngine;
using static ELNONEX.RB.Enums;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Networking.Messages;

namespace ELNONEX
{
    public class VehicleCtrlSinglePlayer  : VehicleCtrlPlayer
    {
        public VehicleCtrlSinglePlayer(VehicleSimulationData targetVehicle) : base(targetVehicle)
        {

        }

        protected override void InitEventListener()
        {
            base.InitEventListener();
        }

        #region PhysicUpdate
        public override void OnFixedUpdate()
        {
            base.OnFixedUpdate();
            m_vehicleParams.isBicycle = false;
        }





        protected override void SetBoostValue(float boostValue)
        {
            base.SetBoostValue(boostValue);
            // The event carries m_boostValue as read after the base call has run.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.PlayerBoostUpdate, m_boostValue);
        }

        protected override void NotifyBoostNodeValue(float boostValue)
        {
            // The cast truncates, so 99.9 still plays the partial sound; only values of 100 or
            // more play the full one.
            if ((int)boostValue > 99)
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_BOOST_FULL);
            }
            else
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_BOOST_PARTIAL);
            }
        }

        #endregion
    }
}
