// Stand-in for Firebase Cloud Messaging (Firebase.Messaging.FirebaseMessage): a push message and its
// sender.
namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public string From { get; set; }
    }
}
