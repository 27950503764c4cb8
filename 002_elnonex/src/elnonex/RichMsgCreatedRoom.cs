/*
 * Carries a room's match key; the constructor fixes type as CreatedRoom.
 */
using System;

namespace ELNONEX
{
    [Serializable]
    public class RichMsgCreatedRoom : RichMsg
    {
        public string matchKey;

        public RichMsgCreatedRoom()
        {
            type = RichMsgType.CreatedRoom;
        }
    }
}
