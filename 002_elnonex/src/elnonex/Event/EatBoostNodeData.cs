namespace ELNONEX.Event
{
    /// <summary>
    /// Sent with MainGame_EatBoostNode and BoostNode_Change when a car takes a boost node: the car
    /// (its unique id) and the boost the node gave.
    /// </summary>
    public struct EatBoostNodeData
    {
        public System.Guid VehicleId;

        public float BoostValue;

        public EatBoostNodeData(System.Guid vehicleId, float boostValue) {
            VehicleId = vehicleId;
            BoostValue = boostValue;
        }
    }

}
