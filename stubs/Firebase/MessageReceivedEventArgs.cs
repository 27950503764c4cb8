// Stand-in for Firebase Cloud Messaging (Firebase.Messaging.MessageReceivedEventArgs): a push message
// received; the stand-in never raises it.
using System;

namespace Firebase.Messaging
{
    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; private set; }
    }
}
