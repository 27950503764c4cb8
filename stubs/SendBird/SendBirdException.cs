// Stand-in for the SendBird chat SDK (SendBird.SendBirdException): why a chat call failed.
using System;

namespace SendBird
{
    public class SendBirdException : Exception
    {
        public SendBirdException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }
}
