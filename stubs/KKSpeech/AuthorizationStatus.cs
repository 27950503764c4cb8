// Stand-in for the KKSpeech speech recogniser plugin (KKSpeech.AuthorizationStatus): whether the user
// let the app use speech recognition.
namespace KKSpeech
{
    public enum AuthorizationStatus
    {
        Authorized,
        Denied,
        NotDetermined
    }
}
