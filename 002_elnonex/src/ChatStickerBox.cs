using UnityEngine;

/// <summary>
/// The chat's sticker picker panel, shown and hidden like ChatEmojiBox.
/// </summary>
public class ChatStickerBox : MonoBehaviour
{
	public bool IsShow
	{
		get { return gameObject.activeSelf; }
	}

	public void Hide()
	{
		if (!gameObject.activeSelf)
			return;
		gameObject.SetActive(false);
	}
}
