namespace ELNONEX.AI
{
    /// <summary>
    /// Zones of the field. The physical zones index VehicleAIData.Zones (0 the red goal, 1 the
    /// blue goal, then A to D, B and C the centre); the Offense/Defense names are relative to a
    /// team and are turned into physical zones by VehicleAIData.GetPhysicalZone.
    /// </summary>
    public enum ZoneType
    {
        Invalid = -1,
        RedGoal = 0,
        BlueGoal = 1,
        A = 2,
        B = 3,
        C = 4,
        D = 5,
        OffenseMid,
        OffenseZone,
        OffenseGoal,
        DefenseMid,
        DefenseZone,
        DefenseGoal,
        BallZone
    }
}
