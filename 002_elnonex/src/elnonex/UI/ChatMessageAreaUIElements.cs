/*
 * Holds two chat bubble templates, one of them for the player's own messages, plus the message
 * root and the scroll view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
	public class ChatMessageAreaUIElements : MonoBehaviour
	{
		public GameObject 	BubbleChatMessageTemplate;
		public GameObject 	BubbleChatMessageSelfTemplate;
		public GameObject   MessageRoot;
		public ScrollRect   Scroll;
	};
}
