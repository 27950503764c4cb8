/*
 * Wraps a BulletVehicle and exposes its simulation data and control object as properties that read
 * through on each access.
 */
using UnityEngine;
using BulletUnity;
using BulletSharp;
using BulletSharp.Math;
using ELNONEX;
using ELNONEX.Utils;


namespace ELNONEX {
    public class GameVehicle
    {
        public BulletVehicle bulletVehicle;

        public VehicleSimulationData vehicleData
        {
            get { return bulletVehicle.VehicleData; }
        }

        public VehicleCtrl vehicleCtrl
        {
            get { return bulletVehicle.CtrlObj; }
        }
    }
}  
