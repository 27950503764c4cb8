/*
 * Loads per-vehicle physics tuning from app-data entries named Vehicle<id> and turns the reply
 * into a map from vehicle id to VehiclePhysicsSettings. Send builds the query and keeps the
 * optional callback under the request id. When the reply arrives, that callback moves into the
 * static m_getVehiclePhsicsCb so that both the success path and OnErrorHandled can reach it. Each
 * outcome raises OnGetVehiclePhysics with the map or with null, then invokes and clears the
 * callback. Entries that cannot be read are replaced by a settings object with the initializer
 * values.
 */
using ELNONEX.Networking;
using ELNONEX.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
    public class GetVehiclePhysics
    {
        /// <summary>
        /// The initializer values are the tuning used whole for any entry that fails to deserialize
        /// or whose key has no number.
        /// </summary>
        public class VehiclePhysicsSettings
        {
            public float forceDirection = 1.7f;
            public float flyRatio = 0.4f;
            public float driftFrontSlip = 0.3f;
            public float driftRearSlip = 0.2f;
            public float gasForce = 1.5f;
            public float groundBoost = 20.0f;
            public float airBoost = 20.0f;
            public float shootAssistAngle = 20.0f;
            public float shootAssistLerp = 0.6f;
            public float bicycleMoveForwardForce = 7.0f;
            public float bicycleMoveRightForce = 6f;
            public float crashMultiplier = 1f;

            //advanced param
            public float ballForceMaxValue1 = 5.5f;
            public float flyRatioFactor1 = 0.5f;
            public float forceDirectionFactor1 = 0.7f;
            public float ballForceMaxValue2 = 8.5f;
            public float flyRatioFactor2 = 1.4f;
            public float forceDirectionFactor2 = 1.2f;
            public float flyRatioFactor3 = 1.8f;
            public float forceDirectionFactor3 = 1.2f;
            public float collisionTopVelocityRatio = 1f;

            /// <summary>
            /// Prints only seven fields. The boosts, bicycle forces, crash multiplier and advanced
            /// parameters are left out.
            /// </summary>
            public override string ToString()
            {
                return string.Format("forceDirection = {0}\nflyRatio={1}\ndriftFrontSlip={2}\ndriftRearSlip={3}\ngasForce={4}\nshootAssistAngle={5}\nshootAssistLerp={6}", forceDirection, flyRatio, driftFrontSlip, driftRearSlip, gasForce, shootAssistAngle, shootAssistLerp);
            }
        }

        /// <summary>
        /// Called with null when the request fails or the reply has no usable data object.
        /// </summary>
        public delegate void GetPhysicsCb(Dictionary<int, VehiclePhysicsSettings> result);

        /// <summary>
        /// Holds the callback of the reply being handled. Callbacks of pending requests are kept
        /// by request id until their own reply arrives.
        /// </summary>
        static GetPhysicsCb m_getVehiclePhsicsCb;

        /// <summary>
        /// Holds only requests sent with a callback. Each entry is removed when its reply is
        /// handled.
        /// </summary>
        static Dictionary<int, GetPhysicsCb> m_pendingCbs = new Dictionary<int, GetPhysicsCb>();

        public GetVehiclePhysics()
        {

        }

        /// <summary>
        /// vehicle physics named 'Vehicle{0}'
        /// </summary>
        public static int Send(List<int> vehicleIds, GetPhysicsCb cb = null)
        {
            // Returns -1 without sending anything when there are no ids to ask for.
            if (vehicleIds == null || vehicleIds.Count <= 0)
            {
                RiDebug.LogError("need at least one vehicle id");
                return -1;
            }

            StringBuilder sb = new StringBuilder();
            // Example: [3, 7] gives "appdata/data?names=Vehicle3,Vehicle7".
            sb.AppendFormat("appdata/data?names=Vehicle{0}", vehicleIds[0]);
            for (int i = 1; i < vehicleIds.Count; ++i)
            {
                sb.AppendFormat(",Vehicle{0}", vehicleIds[i]);
            }

            int requestId = Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, sb.ToString(), OnGetVehiclePhysicsDataComplete);
            if (null != cb)
                m_pendingCbs[requestId] = cb;
            return requestId;
        }

        static void OnGetVehiclePhysicsDataComplete(int id, string strData, object userData)
        {
            GetPhysicsCb pendingCb;
            // When no entry exists, TryGetValue leaves pendingCb null. That null also overwrites
            // the static below, so a reply for a request without a callback calls nothing.
            if (m_pendingCbs.TryGetValue(id, out pendingCb))
                m_pendingCbs.Remove(id);
            // Must be set before HandleError, because OnErrorHandled reads the static.
            m_getVehiclePhsicsCb = pendingCb;

            Dictionary<string, object> dictionData;
            if (HttpRequestError.HandleError<Dictionary<string, object>>(id, strData, out dictionData, OnErrorHandled))
                return;

            if (!dictionData.ContainsKey("data"))
            {
                OnErrorHandled(null);
                return;
            }

            // The "data" value has to be a JSON object. Any other shape is treated as an error.
            var data = dictionData["data"] as Dictionary<string, object>;
            if (null == data)
            {
                OnErrorHandled(null);
                return;
            }
            Dictionary<int, VehiclePhysicsSettings> vehiclePhysics = new Dictionary<int, VehiclePhysicsSettings>();
            foreach (var pair in data)
            {
                int vehicleId = -1;
                // "Vehicle12" loses its 7-character prefix and parses to 12. On a failed parse,
                // TryParse sets vehicleId to 0, so the defaults below are stored under 0.
                bool ok = int.TryParse(pair.Key.Substring("Vehicle".Length), out vehicleId);
                if (ok)
                {
                    var deserialized = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<VehiclePhysicsSettings>(pair.Value.ToString());
                    if (deserialized != null)
                    {
                        vehiclePhysics[vehicleId] = deserialized;
                    }
                    else
                    {
                        vehiclePhysics[vehicleId] = new VehiclePhysicsSettings();
                    }
                }
                else
                {
                    vehiclePhysics[vehicleId] = new VehiclePhysicsSettings();
                }
            }

            // Event listeners are notified before the per-request callback runs.
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnGetVehiclePhysics, vehiclePhysics);

            if (null != m_getVehiclePhsicsCb)
            {
                m_getVehiclePhsicsCb(vehiclePhysics);
                // Cleared after the call so a later reply cannot invoke it again.
                m_getVehiclePhsicsCb = null;
            }
        }

        private static void OnErrorHandled(object userData)
        {
            RiDebug.LogError("bad vehicle physics data");
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnGetVehiclePhysics, null);

            if (null != m_getVehiclePhsicsCb)
            {
                m_getVehiclePhsicsCb(null);
                m_getVehiclePhsicsCb = null;
            }
        }
    }

}
