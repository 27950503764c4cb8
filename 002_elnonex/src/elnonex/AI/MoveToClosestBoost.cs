/*
 * Action node that drives the vehicle to the nearest available boost node and succeeds when an
 * eat-boost event names this vehicle. Initialization records the vehicle id, subscribes to that
 * event and picks the target once. Each update then fails if the target is gone or unavailable, or
 * if the vehicle took a boost less than lastBoostDisable seconds ago; otherwise it keeps moving
 * toward the target without boosting. Reset destroys the listener and clears the run's state.
 */
using System;
using ELNONEX.AI.Core;
using UnityEngine;
using ELNONEX.Event;

namespace ELNONEX.AI
{
    public class MoveToClosestBoost : Node
    {
        GameEventListener m_eventListener = null;

        System.Guid m_vehicleId;
        bool m_gotBoost;

        BoostNode m_targetNode;
        /// <summary>
        /// Cooldown in seconds, compared against lastGetBoostTime kept on the shared AI data.
        /// </summary>
        float m_lastBoostDisable = 3f;

        protected override void OnReset()
        {
            if(m_eventListener != null)
            {
                m_eventListener.Destroy();
            }

            m_eventListener = null;
            m_gotBoost = false;
            m_targetNode = null;
        }

        public override bool SetParameter(string name, string value)
        {
            if (name == "lastBoostDisable")
            {
                if (float.TryParse(value, out m_lastBoostDisable))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnInitialize(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return;
            }

            m_vehicleId = vad.Vehicle.GetUniqueID();

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_EatBoostNode, OnGotBoost); 

            float distance = 0.0f;
            vad.FindClosestAvailableBoostNode(out distance, out m_targetNode);
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            if(m_gotBoost)
            {
                // This stamp is what the cooldown check below reads on later runs.
                vad.lastGetBoostTime = Time.time;
                return NodeResult.Success;
            }

            if(m_targetNode == null || m_targetNode.IsAvailable() == false)
            {
                return NodeResult.Failure;
            }

            // Example: with the default 3, a boost taken at time 10 makes this fail until time 13.
            if (Time.time - vad.lastGetBoostTime < m_lastBoostDisable)
            {
                return NodeResult.Failure;
            }

            Vector3 targetPos = m_targetNode.transform.position;
            targetPos.y = 0;

            vad.MoveTowards(targetPos, 1f, false);

            return NodeResult.Running;
        }

        EventResult OnGotBoost(object data)
        {
            if(data != null)
            {
                EatBoostNodeData eatData = (EatBoostNodeData)data;
                // Events for other vehicles are ignored. The cast above expects an
                // EatBoostNodeData payload and throws on any other type.
                if(eatData.VehicleId == m_vehicleId)
                {
                    m_gotBoost = true;
                }
            }

            return null;
        }
    }
}
