/*
 * Keeps the language-file keys as constants, so callers look texts up by a compile-time name
 * instead of typing the string. The value of each constant matches its own name, so the key is the
 * text the name shows.
 */
namespace ELNONEX.UI
{
    /// <summary>
    /// Keys of the group-channel texts in the language file.
    /// </summary>
    public static class StringIndexRef
    {
        public const string Btn_CANCEL = "Btn_CANCEL";
        public const string Btn_OK = "Btn_OK";
        public const string Dialogue_Msg_GroupChannelInvite = "Dialogue_Msg_GroupChannelInvite";
        public const string Dialogue_Msg_GroupChannelKick = "Dialogue_Msg_GroupChannelKick";
        public const string Dialogue_Title_Default = "Dialogue_Title_Default";
        public const string GroupChannel_CreateButton = "GroupChannel_CreateButton";
        public const string GroupLabel_Create = "GroupLabel_Create";
        public const string GroupLabel_Edit = "GroupLabel_Edit";
        public const string GroupLabel_Invite = "GroupLabel_Invite";
    }
}
