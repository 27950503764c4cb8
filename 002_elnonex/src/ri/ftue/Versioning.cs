/*
 * Holds the tutorial's fixed settings: its version, the step counts and a car id.
 */
namespace ri.ftue 
{ 
    public class Versioning
    {
        public const int CurrentFtueVersion  = 2;
        public static int[] NumSteps = { 2, 2, 2 };
        public const int FtueCarId = 29;
    }
}
