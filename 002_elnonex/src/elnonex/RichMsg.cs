using System;

namespace ELNONEX
{
    /// <summary>
    /// A chat message that carries data instead of text; type says which.
    /// </summary>
    [Serializable]
    public class RichMsg
    {
        public RichMsgType type;
    }
}
