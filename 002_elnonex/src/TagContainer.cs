/// <summary>
/// Holds the tag strings used to identify cars, ball, walls, ground, team positions, boost nodes
/// and managers.
/// </summary>
public class TagContainer
{
    public const string CAR_TAG = "Car";
    public const string BALL_TAG = "Ball";
    public const string WALL_TAG = "Wall";
    public const string GROUND_TAG = "Ground";
    public const string TEAM_POSITION_TAG = "TeamPosObj";
    public const string BOOST_NODE_TAG = "BoostNode";
    public const string MANAGER_TAG = "Manager";

}
