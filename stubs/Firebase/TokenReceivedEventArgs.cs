// Stand-in for Firebase Cloud Messaging (Firebase.Messaging.TokenReceivedEventArgs): the registration
// token of this device; the stand-in never raises it.
using System;

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }
}
