namespace ELNONEX.Service
{
    /// <summary>
    /// The device vibration that VibrationService plays through, one implementation a platform.
    /// </summary>
    public interface IVibrationBase
    {
        void Init();

        int PlayVibration(VibrationService.VibrationType type);
    }
}
