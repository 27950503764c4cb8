using ELNONEX.RB.Data;

namespace ri.MainGame
{
    /// <summary>
    /// One accolade a car earned in the match (goal, assist, save, first touch …); the server
    /// collects them per player and sends each on to its client.
    /// </summary>
    public class AchievementStatsData
    {
        public BulletVehicle vehicle;
        public AchievementSettings.AchievementType type;

        public AchievementStatsData(BulletVehicle vehicle, AchievementSettings.AchievementType type)
        {
            this.vehicle = vehicle;
            this.type = type;
        }
    }
}
