using System;

namespace ELNONEX
{
    /// <summary>
    /// The result of a won match, between the first player of each team (player 1 Red).
    /// </summary>
    [Serializable]
    public class RichMsgMatchResultAnnouncement : RichMsg
    {
        public string player1_name;
        public string player2_name;
        public long player1_ID;
        public long player2_ID;
        public string score1;
        public string score2;

        public RichMsgMatchResultAnnouncement()
        {
            type = RichMsgType.MatchResult;
        }
    }
}
