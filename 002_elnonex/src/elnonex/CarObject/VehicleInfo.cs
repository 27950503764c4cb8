using ELNONEX.RB.Data;
using UnityEngine;

namespace ELNONEX.CarObject
{
    /// <summary>
    /// Added to a car built by CarUtils.CreateVehicleGameObj: keeps the car's resource setting,
    /// which SetBodyColor reads to colour the body for its team.
    /// </summary>
    public class VehicleInfo : MonoBehaviour
    {
        public CarResSettings.Setting setting;
    }
}
