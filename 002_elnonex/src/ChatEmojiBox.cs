/*
 * A panel for picking chat emoji. Show and Hide toggle its GameObject only when the state would
 * change. A click plays a UI sound and sends a SendChatMessage event whose text is the emoji's
 * sprite name in brackets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ELNONEX.Event;
using ELNONEX.Utils;


public class ChatEmojiBox : MonoBehaviour {

	//遮罩
    [SerializeField]
	private RectTransform _chatMask;

	private Sprite[] _emojis;


    private void Awake()
	{
	}
	
	/// 是否已经显示出
	public bool IsShow
	{
		get{ return this.gameObject.activeSelf; }
	}
	
	public void Show(bool isGroupChannel = false)
	{
		if(this.gameObject.activeSelf)
			return;
		this.gameObject.SetActive(true);
	}
	
	public void Hide(bool isGroupChannel = false)
	{
		if(!this.gameObject.activeSelf)
			return;
		this.gameObject.SetActive(false);
	}

	public void SetEmoji()
	{

	}

	//当emoji点击时
	public void OnEmojiClicked(Image emoji)
	{
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        // Example: sprite "012_smile" gives "[012]", and a name with no underscore, such as "012",
        // is used whole.
        int _idx = emoji.sprite.name.IndexOf("_");
        string _name = string.Empty;
        if (_idx < 0)
        {
            _name = emoji.sprite.name;
        }
        else
        {
            _name = emoji.sprite.name.Substring(0, _idx);
        }
        string _msg = string.Format("[{0}]", _name);
        Services.Get<EventManager>().SendEvent((int)EGameEvents.SendChatMessage, _msg);
    }
	
}
