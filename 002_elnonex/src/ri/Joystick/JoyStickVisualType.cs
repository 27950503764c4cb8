/*
 * Names six joystick visual variants, numbered zero to five in declaration order.
 */
namespace ri.Joystick
{
    public enum JoyStickVisualType
    {
        Normal,
        FTUE,
        ForHitBallPractice,
        ForHitBallPractice_Boost,
        ForHitBallPractice_Break,
        ForHitBallPractice_Jump
    }
}
