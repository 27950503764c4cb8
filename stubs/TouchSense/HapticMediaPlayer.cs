// Stand-in for the Immersion TouchSense SDK (com.immersion.touchsensesdk.HapticMediaPlayer): the
// haptic player's option names.
namespace com.immersion.touchsensesdk
{
    public class HapticMediaPlayer
    {
        public enum PlayerInfo
        {
            PLAYER_STATE
        }

        public enum HapticEffectType
        {
            ASYNC_HAPTIC_EFFECT
        }

        public enum EffectPriority
        {
            NORMAL
        }
    }
}
