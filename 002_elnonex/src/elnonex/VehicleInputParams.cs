/*
 * Holds a vehicle's control input: a two-axis steering value, a throttle amount and flags for
 * boost, brake, jump, bicycle mode and shoot assist.
 */
using UnityEngine;

namespace ELNONEX
{
    /// <summary>
    /// 輸入的控制參數
    /// </summary>
    public struct VehicleInputParams
    {
        public Vector2 steering;//z和x方向輸入的input控制參數
        public float throttle;//引擎，猜測是來記錄是否氣門有持續在充氣
        public bool isBoost;//是否噴氣, Client傳過來的
        public bool isBrake;//是否正在煞車
        public bool isJump;//jump

        public bool isBicycle;//Bicycle
        public bool shootAsist;

        /// <summary>
        /// Formats steering, throttle and four of the flags into one brace-wrapped line.
        /// </summary>
        public override string ToString()
        {
            return "{Steering: " + steering.ToString() + ", throttle: " + throttle.ToString() + " isBoost:" + isBoost.ToString()  + ", isBrake " + isBrake.ToString() + ", isJump: " + isJump+ ", shootAsist:" + shootAsist +"}";
        }
    } 
}
