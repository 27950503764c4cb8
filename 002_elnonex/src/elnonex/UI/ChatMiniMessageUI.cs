/*
 * Lays out one chat line. Awake finds the "Name" and "Text" children, and Setup writes both, moves
 * the message's left edge past the name, then sets the row height. UpdateHeight takes the taller
 * preferred height of the two texts, and AdjustHeight clamps it between m_minHeight and
 * m_maxHeight.
 */
using UnityEngine;

namespace ELNONEX.UI
{
	public class ChatMiniMessageUI : MonoBehaviour
	{
		[SerializeField]
		float m_minHeight;
		[SerializeField]
		float m_maxHeight;

		InlieText m_textName;
		InlieText m_textMessage;

		void Awake()
		{
			m_textName = Utils.GameObjectUtils.GetChildComponentByPath<InlieText>(this.gameObject, "Name");
			m_textMessage = Utils.GameObjectUtils.GetChildComponentByPath<InlieText>(this.gameObject, "Text");
		}

		public void Setup(string name, string text)
		{
			// If either child is missing, Setup changes nothing.
			if (m_textName != null && m_textMessage != null)
			{
				m_textName.text = name;
				m_textMessage.text = text;

				var l_textMessageRT = m_textMessage.GetComponent<RectTransform>();
				// The message starts 10 units past the name's preferred width, for example 90 for
				// a name 80 wide.
				l_textMessageRT.offsetMin = new Vector2(10 + m_textName.preferredWidth, l_textMessageRT.offsetMin.y);

				UpdateHeight();
				AdjustHeight();
			}
		}

		public string GetName()
		{
			return m_textName.text;
		}

		public string GetText()
		{
			return m_textMessage.text;
		}

		public float GetHeight()
		{
			return gameObject.GetComponent<RectTransform>().sizeDelta.y;
		}

		void UpdateHeight()
		{
			var rectTransform = gameObject.GetComponent<RectTransform>();
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, Mathf.Max(m_textName.preferredHeight, m_textMessage.preferredHeight));
		}

		void AdjustHeight()
		{
			var rectTransform = gameObject.GetComponent<RectTransform>();
			// For example, a height of 80 with a minimum of 30 and a maximum of 60 becomes 60.
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, Mathf.Max(m_minHeight, Mathf.Min(rectTransform.sizeDelta.y, m_maxHeight)));
		}
	}
}
