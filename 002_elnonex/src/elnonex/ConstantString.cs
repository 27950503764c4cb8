/*
 * Each constant's value is the same as its name, so code can use a checked identifier for the text
 * key instead of writing the key as a bare string literal.
 */
namespace ELNONEX
{
    /// <summary>
    /// Keys of the training-mode texts in the language file.
    /// </summary>
    public static class ConstantString
    {
        public const string TXT_GOALIE_COMPLETE = "TXT_GOALIE_COMPLETE";
        public const string TXT_GOALIE_NEW_BEST = "TXT_GOALIE_NEW_BEST";
        public const string TXT_GOALIE_TOP_RECORD_N_BLOCKED = "TXT_GOALIE_TOP_RECORD_N_BLOCKED";
        public const string TXT_GOALIE_WATCHOUT = "TXT_GOALIE_WATCHOUT";
        public const string TXT_TRAINING_COMPLETE = "TXT_TRAINING_COMPLETE";
        public const string TXT_TRAINING_FAIL = "TXT_TRAINING_FAIL";
        public const string TXT_TRAINING_PASS = "TXT_TRAINING_PASS";
        public const string TXT_TRAINING_RESTART = "TXT_TRAINING_RESTART";
    }
}
