// Stand-in for Firebase Cloud Messaging (Firebase.Messaging.FirebaseMessaging): push messages need a
// Firebase sign-in this machine does not have, so no token and no message ever arrives; handlers are
// only kept.
using System;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
