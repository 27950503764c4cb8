/*
 * Win streak table: each WinStreakData pairs a reward amount and type, a save amount and type, a
 * win bonus with a box type, and a stadium_res_settings_id that starts at 1. The root adds
 * max_saves.
 */
namespace ELNONEX.RB.Data
{
    [System.Serializable]
    public class WinStreakData
    {
        public int reward_amount;
        public string reward_type = string.Empty;
        public int save_amount;
        public string save_type = string.Empty;
        public int win_bonus;
        public string bonus_box_type = string.Empty;
        public int stadium_res_settings_id = 1;
    }

    [System.Serializable]
    public class WinStreakDataRoot
    {
        public WinStreakData[] streaks;
        public int max_saves;
    }
}
