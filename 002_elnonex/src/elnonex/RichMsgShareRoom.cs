/*
 * Carries a shared room's match key; the constructor fixes type as ShareRoom.
 */
using System;

namespace ELNONEX
{
    [Serializable]
    public class RichMsgShareRoom : RichMsg
    {
        public string matchKey;

        public RichMsgShareRoom()
        {
            type = RichMsgType.ShareRoom;
        }
    }
}
