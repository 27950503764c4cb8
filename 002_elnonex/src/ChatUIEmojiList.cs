/*
 * Builds the emoji list once by loading sprites for each group from the "Emojis" atlas, cloning a
 * template for each loaded sprite, and widening the container to fit.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Utils;

public class ChatUIEmojiList : MonoBehaviour {

    [SerializeField]
    private GameObject _cloneObj;
    /// <summary>
    /// Number of emoji in each group; the group index becomes the first digit of the sprite name.
    /// </summary>
    private int[] _emojiList = new int[] { 10, 9, 10 };

	private void Start () {
		
	}
	
	private void Update () {
		
	}

    public void CreateEmoji()
    {
        // More than one child means the list has already been built, so a second call adds
        // nothing.
        if(transform.childCount > 1)
        {
            return;
        }
        int _conunt = 1;
        for (int _idx = 0; _idx < _emojiList.Length; _idx++)
        {
            for (int _i = 1; _i <= _emojiList[_idx]; _i++)
            {
                // Skips group 0 item 1, so names run "002"–"010", "101"–"109" and "201"–"210",
                // which makes 28 requests.
                if(_i == 1 && _idx == 0)
                {
                    continue;
                }

                string _spriteName = string.Format("{0}{1:00}", _idx, _i);
                Services.Get<ResourceManager>().LoadSprite(_spriteName, "Emojis", (_sp) =>
                {
                    if(_sp != null)
                    {
                        var _go = Instantiate(_cloneObj, transform);
                        _go.name = "Emoji" + _spriteName;
                        Image _image = _go.GetComponent<Image>();
                        _image.sprite = _sp;
                        _conunt++;
                    }
                    else
                    {
                        RiDebug.LogError(_spriteName + " Not Fonund");
                    }

                    // Only callbacks from the last group resize the container, each using the
                    // count reached so far.
                    if((_emojiList.Length - _idx) <= 1)
                    {
                        ResetSizeDelta(_conunt);
                    }
                }, "atlas");
            }
        }
    }

    private void ResetSizeDelta(int count)
    {
        // Example: all 28 sprites load, so count is 29 and the width is 130 × 29 + 30 = 3800.
        int _width = 130 * count + 30;
        Vector2 _vec = gameObject.GetComponent<RectTransform>().sizeDelta;
        _vec.x = _width;
        gameObject.GetComponent<RectTransform>().sizeDelta = _vec;
    }
}
