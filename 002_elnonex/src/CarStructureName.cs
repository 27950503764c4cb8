/// <summary>
/// Holds the child path names used to find parts inside a car model, for example through
/// GameObjectUtils.FindChild; combined entries join a root and a child with a slash, so
/// WHEEL_FL_TRANS is "WheelRoot/WheelTransFL".
/// </summary>
public class CarStructureName {
    public static string BODY_ROOT = "BodyRoot";
    public static string BODY_RENDERER = BODY_ROOT + "/BodyRenderer";
    public static string WHEEL_ROOT = "WheelRoot";
    public static string WHEEL_FL_TRANS = WHEEL_ROOT + "/WheelTransFL";
    public static string WHEEL_FR_TRANS = WHEEL_ROOT + "/WheelTransFR";
    public static string WHEEL_RL_TRANS = WHEEL_ROOT + "/WheelTransRL";
    public static string WHEEL_RR_TRANS = WHEEL_ROOT + "/WheelTransRR";
    public static string LIGHT_ROOT = "LightRoot";
    public static string PIPE_FLAME_ROOT = "PipeFlameRoot";
    public static string BOOST_TRAIL_ROOT = "BoostTrailRoot";
    public static string BOOST_TRAIL_TRANS = BOOST_TRAIL_ROOT + "/BoostTrailTrans";
    public static string TOPPER_TRANS = "TopperRoot/TopperTrans";
}
