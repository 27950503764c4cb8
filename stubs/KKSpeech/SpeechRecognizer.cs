// Stand-in for the KKSpeech speech recogniser plugin (KKSpeech.SpeechRecognizer): this machine has no
// speech recogniser, so access is never authorised: asking for it turns "not determined" into
// "denied".
namespace KKSpeech
{
    public static class SpeechRecognizer
    {
        static AuthorizationStatus s_status = AuthorizationStatus.NotDetermined;

        public static AuthorizationStatus GetAuthorizationStatus()
        {
            return s_status;
        }

        public static void RequestAccess()
        {
            s_status = AuthorizationStatus.Denied;
        }
    }
}
