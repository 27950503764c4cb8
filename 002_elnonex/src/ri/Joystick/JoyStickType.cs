namespace ri.Joystick
{
    /// <summary>
    /// The player's control scheme; the number is saved in the profile (client__joystickType)
    /// and the settings screen shows type N as JoystickConf(N+1).
    /// </summary>
    public enum JoyStickType
    {
        JoyStick,
        DPad,
        DPad2,
        Arrow8,
        JoyStickMoba,
        DpadMoba,
        Dpad2Moba,
        CrashOfCar,
        AutoDrive,
        SimpleControl,

        Default = JoyStick
    }
}
