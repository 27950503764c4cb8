namespace ELNONEX
{
    /// <summary>
    /// The physics flags of one car that the server sends in each state frame: wheels and
    /// contacts, jump, double jump and the bicycle (wheelie) pose.
    /// </summary>
    public struct VehiclePhysicState
    {
        public bool isGround;
        public bool isJump;
        public bool isDoubleJump;
        public bool isBicycle;
        public bool isWall;
        public bool isCollisionGround;
        public bool isCollisionBall;
        public bool isCollisionVehicle;
    }
}
