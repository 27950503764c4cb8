namespace ELNONEX.Service
{
	/// <summary>
	/// Voice input for chat through the device's speech recognizer.
	/// </summary>
	public class SpeechToText
	{
		/// <summary>
		/// True once the player has allowed speech recognition.
		/// </summary>
		public bool CanRecord()
		{
			return KKSpeech.SpeechRecognizer.GetAuthorizationStatus() == KKSpeech.AuthorizationStatus.Authorized;
		}
	}
}
