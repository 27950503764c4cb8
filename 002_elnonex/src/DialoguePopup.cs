/*
 * Shows a modal dialogue with a title, body, optional icon, up to three buttons, a loading spinner
 * and an error line, and fades it in each time it is enabled. OnEnable returns a reused instance
 * to one right-hand button and default labels, so callers set texts, button count, colours and
 * callbacks after activating it. Each click handler plays a sound, asks PopupManager to close the
 * window when m_closable is set, then runs that button's callback; OnPopupClosed sends the back
 * key to one of these handlers. A game event switches whether Update keeps the dialogue drawn
 * above its siblings. A timer chain can also show a ping icon and latency text.
 */
using RiLinearTweener = ELNONEX.Utils.RiLinearTweener;

using UnityEngine;
using UnityEngine.UI;

using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;
using ELNONEX.Event;

using System.Collections.Generic;

/// <summary>
/// Dialogue画面
/// </summary>
public class DialoguePopup : MonoBehaviour , IPopupClosed
{
    /// <summary>
    /// ボタン種別
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// SetButtonColor uses these values to choose which button object gets a new sprite.
        /// </summary>
        Right = 0,
        Left = 1,
        Center = 2,
    }

    /// <summary>
    /// PlayFadeInAnimation tweens this image's alpha from 0 toward 0.85 and leaves its RGB
    /// unchanged.
    /// </summary>
    [SerializeField]
    private Image m_blackBackgroundImage; //黒背景

    /// <summary>
    /// Each entry's alpha is tweened from 0 toward 1 on fade-in, and null entries are skipped
    /// during that tween.
    /// </summary>
    [SerializeField]
    private List<Image> m_backgroundImages; //画面背景画像

    [SerializeField]
    private Text m_titleText; //画面テキストのタイトル

    [SerializeField]
    private Image m_iconImage; //画面アイコン画像

    [SerializeField]
    private InlieText m_bodyText; //画面テキスト本文

    /// <summary>
    /// SetButtonCount rewrites the local x position of this button and the other two, and keeps
    /// their y and z.
    /// </summary>
    [SerializeField]
    private GameObject m_leftButton; //画面左ボタン
    [SerializeField]
    private Text m_leftButtonText; //画面左ボタンのテキスト
    [SerializeField]
    private GameObject m_rightButton; //画面右ボタン
    [SerializeField]
    private Text m_rightButtonText; //画面右ボタンのテキスト
    [SerializeField]
    private GameObject m_loadingSpinner; //ローディングスピナー
    [SerializeField]
    private Text m_errorText; //エラーテキスト

    [SerializeField]
    private Text m_iconImageDescTxt; //アイコン画像の補足テキスト 

    [SerializeField]
    private GameObject m_centerButton; //ボタンの真ん中
    [SerializeField]
    private Text m_centerButtonText; //ボタンの真ん中のテキスト

    /// ボタン画像リスト
    [SerializeField]
    private List<Image> m_buttonImages;

    //各画面のテキストリスト
    [SerializeField]
    private List<Text> m_texts;

    /// <summary>
    /// The click handlers call these after the close request, and a null callback is skipped;
    /// OnEnable does not clear callbacks set earlier.
    /// </summary>
    private UIEventListener.VoidDelegate m_leftButtonCallback; //ボタンコールバック
    private UIEventListener.VoidDelegate m_rightButtonCallback;
    private UIEventListener.VoidDelegate m_centerButtonCallback;

    private GameEventListener m_eventLisitener;
    /// <summary>
    /// When false, a click still plays the sound and runs the callback but does not ask
    /// PopupManager to close the window; OnEnable sets it back to true.
    /// </summary>
    private bool m_closable = true; //終了可能
    /// <summary>
    /// OnPopupClosed reads this to decide which button the back key triggers.
    /// </summary>
    private int m_buttonCount = 1; //ボタンカウント
    /// <summary>
    /// The DialougPopup_SetIsOnTop event sets this, and Update keeps the dialogue last among its
    /// siblings while it is true.
    /// </summary>
    private bool m_isOnTop = true; //ダイアログが前に出ているか
    /// <summary>
    /// Starts at -1 because UpdatePingInformation clamps levels to 0 or above, so the first update
    /// always differs and loads the icon.
    /// </summary>
    private int m_lastPingLevel = -1; // 最後のpingレベル

    /// <summary>
    /// 開始時処置
    /// </summary>
    void Awake()
    {
        // Keeps the existing RGB and changes only alpha, so the backgrounds, texts and button
        // images are close to invisible before the fade-in tweens start.
        m_blackBackgroundImage.color = new Color(m_blackBackgroundImage.color.r, m_blackBackgroundImage.color.g, m_blackBackgroundImage.color.b, 0.003921569f);
        Color tmpColor = Color.white;
        tmpColor.a = 0.003921569f;
        // 背景色を初期化する。
        for (int i = 0; i < m_backgroundImages.Count; i++)
        {
            m_backgroundImages[i].color = tmpColor;
        }
        SetAllUiAlpha(0.0f);

        // The listener is created here and released in OnDestroy, so the handler is registered
        // only while the popup exists.
        m_eventLisitener = new GameEventListener();
        m_eventLisitener.ListenForEvent(EGameEvents.DialougPopup_SetIsOnTop, OnSetIsOnTop);
    }

    void OnDestroy()
    {
        // Setting the field to null after Destroy means a second OnDestroy pass does nothing.
        if (m_eventLisitener != null)
        {
            m_eventLisitener.Destroy();
            m_eventLisitener = null;
        }
    }
    // 最前面にするかを設定するイベント処理。
    EventResult OnSetIsOnTop(object eventData)
    {
        // データがnullならば、何もせず終了する。
        if (eventData == null)
        {
            return null;
        }

        // The event payload must be a boxed bool; a payload of any other type throws
        // InvalidCastException on this cast.
        bool isOnTop = (bool)eventData;

        m_isOnTop = isOnTop;

        return null;
    }

    // 有効時処理
    void OnEnable()
    {
        // Runs on every activation, so a pooled or reused dialogue loses the previous caller's
        // title, body, error text, button count and closable flag before the new caller configures
        // it.
        SetTitleText(string.Empty);
        SetBodyText(string.Empty);
        ShowLoadingSpinner(false);
        if (null != m_errorText)
        {
            m_errorText.text = string.Empty;
            m_errorText.gameObject.SetActive(false);
        }
        SetClosable(true);
        SetLeftButtonText(LocalizationManager.Localize(3));
        SetRightButtonText(LocalizationManager.Localize(16));
        SetCenterButtonText(LocalizationManager.Localize(117));
        SetButtonCount(1);

        // The fade restarts on each enable, and it starts from the alpha values the tweens write,
        // not from the current ones.
        PlayFadeInAnimation();

        ResetButtonsColor();
    }
    private void ResetButtonsColor()
    {
        // Default colours: right is yellow, left is blue and center is red. A caller that sets
        // colours before activation has them overwritten here.
        SetButtonColor(ButtonType.Right, ELNONEX.UI.DefaultImageColor.ColorType.Yellow);
        SetButtonColor(ButtonType.Left, ELNONEX.UI.DefaultImageColor.ColorType.Blue);
        SetButtonColor(ButtonType.Center, ELNONEX.UI.DefaultImageColor.ColorType.Red);
    }

    void Update()
    {
        // ダイアログの最前面にあるようにします。
        if (m_isOnTop)
        {
            // In Unity UI the last child of a parent is drawn on top, so repeating this every
            // frame keeps the dialogue above popups opened after it under the same parent.
            transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// 透明度を操作
    /// </summary>
    /// <param name="alpha"></param>
    private void SetAllUiAlpha(float alpha)
    {
        // Changes only the alpha channel and skips null entries. Awake calls it with 0, and the
        // text fade tween calls it once for each value it produces.
        Color alphaColor = Color.clear;

        for (int i = 0; i < m_buttonImages.Count; i++)
        {
            if (null != m_buttonImages[i])
            {
                alphaColor = m_buttonImages[i].color;
                alphaColor.a = alpha;
                m_buttonImages[i].color = alphaColor;
            }
        }
        for (int i = 0; i < m_texts.Count; i++)
        {
            if (null != m_texts[i])
            {
                alphaColor = m_texts[i].color;
                alphaColor.a = alpha;
                m_texts[i].color = alphaColor;
            }
        }
    }

    /// <summary>
    /// アニメーション
    /// </summary>
    public void PlayFadeInAnimation()
    {
        // Both background lambdas share this scratch colour, but each reads the current image
        // colour into it before setting alpha, so no colour carries over from one image to the
        // next.
        Color cacheColor = Color.clear;
        // 黒背景アニメーション
        new ELNONEX.Utils.RiLinearTweener(0.0f, 0.85f, 0.2f, 0.0f, (float p_val) =>
        {
            if (m_blackBackgroundImage != null)
            {
                cacheColor = m_blackBackgroundImage.color;
                cacheColor.a = p_val;
                m_blackBackgroundImage.color = cacheColor;
            }
        }, 0.03f, null);

        // 背景アニメーション
        new ELNONEX.Utils.RiLinearTweener(0.0f, 1.0f, 0.2f, 0.0f, (float p_val) =>
        {
            for (int i = 0; i < m_backgroundImages.Count; i++)
            {
                if (null == m_backgroundImages[i])
                {
                    continue;
                }
                cacheColor = m_backgroundImages[i].color;
                cacheColor.a = p_val;
                m_backgroundImages[i].color = cacheColor;
            }
        }, 0.03f, null);

        // テキスト等アニメーション
        new ELNONEX.Utils.RiLinearTweener(0.0f, 1.0f, 0.5f, 0.2f, (float p_val) =>
        {
            SetAllUiAlpha(p_val);
        }, 0.03f, null);
    }

    /// <summary>
    /// ボタンの数を設定
    /// </summary>
    /// <param name="count"></param>
    public void SetButtonCount(int count)
    {
        // The count is stored even when it falls outside 0–3; such a value matches no case and
        // leaves the buttons as they were, and OnPopupClosed then triggers no button.
        m_buttonCount = count;

        switch (m_buttonCount)
        {
            case 0:
                m_leftButton.SetActive(false);
                m_rightButton.SetActive(false);
                m_centerButton.SetActive(false);
                break;

            case 1:
                m_leftButton.SetActive(false);
                m_centerButton.SetActive(false);
                // With one button, only the right button shows, centred at x 0.
                m_rightButton.transform.localPosition = new Vector3(0.0f, m_rightButton.transform.localPosition.y, m_rightButton.transform.localPosition.z);
                m_rightButton.SetActive(true);
                break;

            case 2:
                m_centerButton.SetActive(false);
                // With two buttons, left and right sit symmetrically at x -355 and 355, and the
                // center button is hidden.
                m_leftButton.transform.localPosition = new Vector3(-355.0f, m_leftButton.transform.localPosition.y, m_leftButton.transform.localPosition.z);
                m_leftButton.SetActive(true);
                m_rightButton.transform.localPosition = new Vector3(355.0f, m_rightButton.transform.localPosition.y, m_rightButton.transform.localPosition.z);
                m_rightButton.SetActive(true);
                break;

            case 3:
                // With three buttons, the spacing widens to ±480 so the center button at x 0 fits
                // between them.
                m_leftButton.transform.localPosition = new Vector3(-480.0f, m_leftButton.transform.localPosition.y, m_leftButton.transform.localPosition.z);
                m_leftButton.SetActive(true);
                m_rightButton.transform.localPosition = new Vector3(480.0f, m_rightButton.transform.localPosition.y, m_rightButton.transform.localPosition.z);
                m_rightButton.SetActive(true);
                m_centerButton.transform.localPosition = new Vector3(0.0f, m_centerButton.transform.localPosition.y, m_centerButton.transform.localPosition.z);
                m_centerButton.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// タイトルを設定
    /// </summary>
    /// <param name="text"></param>
    public void SetTitleText(string text)
    {
        m_titleText.text = text;
    }

    /// <summary>
    /// タイトルを取得
    /// </summary>
    /// <returns></returns>
    public string GetTitleText()
    {
        return m_titleText.text;
    }

    /// <summary>
    /// 本文を設定
    /// </summary>
    /// <param name="text"></param>
    public void SetBodyText(string text)
    {
        m_bodyText.text = text;
    }

    /// <summary>
    /// 本文を取得
    /// </summary>
    /// <returns></returns>
    public string GetBodyText()
    {
        return m_bodyText.text;
    }

    /// <summary>
    /// 左ボタンのテキストを設定
    /// </summary>
    /// <param name="text"></param>
    public void SetLeftButtonText(string text)
    {
        m_leftButtonText.text = text;
    }

    /// <summary>
    /// 左ボタンのコールバックを設定
    /// </summary>
    /// <param name="callback"></param>
    public void SetLeftButtonCallback(UIEventListener.VoidDelegate callback)
    {
        m_leftButtonCallback = callback;
    }

    /// <summary>
    /// 右ボタンのテキストを設定
    /// </summary>
    /// <param name="text"></param>
    public void SetRightButtonText(string text)
    {
        m_rightButtonText.text = text;
    }

    /// <summary>
    /// 右ボタンのコールバックを設定
    /// </summary>
    /// <param name="callback"></param>
    public void SetRightButtonCallback(UIEventListener.VoidDelegate callback)
    {
        m_rightButtonCallback = callback;
    }

    /// <summary>
    /// ボタンの真ん中のテキストを設定
    /// </summary>
    /// <param name="text"></param>
    public void SetCenterButtonText(string text)
    {
        m_centerButtonText.text = text;
    }

    /// <summary>
    /// ボタンの真ん中のコールバックを設定
    /// </summary>
    /// <param name="callback"></param>
    public void SetCenterButtonCallback(UIEventListener.VoidDelegate callback)
    {
        m_centerButtonCallback = callback;
    }

    /// <summary>
    /// アイコンを設定
    /// </summary>
    /// <param name="sprite"></param>
    public void SetIconImage(Sprite sprite)
    {
        m_iconImage.sprite = sprite;
        // The Image is disabled when the sprite is null. A Unity Image with no sprite draws as a
        // plain rectangle, so this hides it instead.
        m_iconImage.enabled = (m_iconImage.sprite != null);
    }

    /// <summary>
    /// Dialogが終了可能か
    /// </summary>
    /// <param name="closable"></param>
    public void SetClosable(bool closable)
    {
        m_closable = closable;
    }

    /// <summary>
    /// ローディングスピナーの表示と回転処理
    /// </summary>
    /// <param name="show"></param>
    public void ShowLoadingSpinner(bool show)
    {
        if (null == m_loadingSpinner)
            return;

        if (show)
        {
            m_loadingSpinner.SetActive(true);
            // iTween adds 359 degrees of local z rotation over 2 seconds with linear easing and
            // loops it, so the spinner turns steadily while it is active.
            iTween.RotateAdd(m_loadingSpinner, iTween.Hash(@"z", 359.0f, @"looptype", @"loop", @"time", 2.0f, @"easetype", @"linear", @"islocal", true, @"name", @"LoadingSpin"));
        }
        else
        {
            m_loadingSpinner.SetActive(false);
        }
    }

    /// <summary>
    /// ポップアップ終了時操作（Androidのバックキー挙動）
    /// </summary>
    /// <returns></returns>
    public bool OnPopupClosed()
    {
        // Back key mapping: with one button it acts as the right button, and with two or three it
        // acts as the left. With a count of 0 or any other value nothing is clicked, yet the
        // method still returns true.
        if (m_buttonCount == 1)
        {
            OnRightButtonClicked();
        }
        else if (m_buttonCount == 2)
        {
            OnLeftButtonClicked();
        }
        else if (m_buttonCount == 3)
        {
            OnLeftButtonClicked();
        }
        return true;
    }

    /// <summary>
    /// 左ボタンがクリックされた際の処理
    /// </summary>
    public void OnLeftButtonClicked()
    {
        // The sound plays whether or not the dialogue is closable. The close request comes before
        // the callback, so a callback that opens another dialogue does so after this one has been
        // asked to close.
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false);

        if (m_closable)
        {
            PopupManager.Instance.CloseWindow(gameObject);
        }
        if (null != m_leftButtonCallback)
        {
            m_leftButtonCallback();
        }
    }

    /// <summary>
    /// 右ボタンがクリックされた際の処理
    /// </summary>
    public void OnRightButtonClicked()
    {
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false);

        if (m_closable)
        {
            PopupManager.Instance.CloseWindow(gameObject);
        }
        if (null != m_rightButtonCallback)
        {
            m_rightButtonCallback();
        }
    }

    /// <summary>
    /// ボタンの中央がクリックされた際の処理 
    /// </summary>
    public void OnCenterButtonClicked()
    {
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false);

        if (m_closable)
        {
            PopupManager.Instance.CloseWindow(gameObject);
        }
        if (null != m_centerButtonCallback)
        {
            m_centerButtonCallback();
        }
    }

    /// <summary>
    /// エラーテキストをセットして表示
    /// </summary>
    /// <param name="text"></param>
    public void SetErrorText(string text)
    {
        if (null != m_errorText)
        {
            m_errorText.text = text;
            // The error line stays visible until the next OnEnable empties and hides it.
            m_errorText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// アイコン画像についての補足文章
    /// </summary>
    /// <param name="text"></param>
    public void SetIconImageDesc(string text)
    {
        if (null != m_iconImageDescTxt)
        {
            m_iconImageDescTxt.text = text;
        }
    }
    public void SetIconImageDescColor(Color color)
    {
        if (null != m_iconImageDescTxt)
        {
            m_iconImageDescTxt.color = color;
        }
    }
    public void SetIconImageDescAlpha(float alpha)
    {
        // Only alpha changes, so a colour set earlier through SetIconImageDescColor keeps its RGB.
        if (null != m_iconImageDescTxt)
        {
            var color = m_iconImageDescTxt.color;
            color.a = alpha;
            m_iconImageDescTxt.color = color;
        }
    }

    /// <summary>
    /// Finds the button object and its Image and logs an error and returns if either is missing. It
    /// then loads the sprite for the colour from the shared atlas into that Image; Blue and
    /// LightBlue both map to the same blue sprite.
    /// </summary>
    public void SetButtonColor(ButtonType buttonType, ELNONEX.UI.DefaultImageColor.ColorType colorType)
    {
        GameObject buttonGameObj = null;
        string path = string.Empty;

        switch (buttonType)
        {
            case ButtonType.Right: buttonGameObj = m_rightButton; break;
            case ButtonType.Left: buttonGameObj = m_leftButton; break;
            case ButtonType.Center: buttonGameObj = m_centerButton; break;
        }

        if (buttonGameObj == null)
        {
            RiDebug.LogErrorFormat("buttonGameObj is null , buttonType = {0}", buttonType);
            return;
        }

        Image buttonImage = buttonGameObj.GetComponent<Image>();
        if (buttonImage == null)
        {
            RiDebug.LogErrorFormat("button image is null , buttonType = {0}", buttonType);
            return;
        }

        switch (colorType)
        {
            case ELNONEX.UI.DefaultImageColor.ColorType.Blue: path = "Popup_Btn_Blue"; break;
            case ELNONEX.UI.DefaultImageColor.ColorType.LightBlue: path = "Popup_Btn_Blue"; break;
            case ELNONEX.UI.DefaultImageColor.ColorType.Red: path = "Popup_Btn_Red"; break;
            case ELNONEX.UI.DefaultImageColor.ColorType.Yellow: path = "Popup_Btn_Yellow"; break;
        }

        Services.Get<ResourceManager>().LoadSprite(path, "CommonUINewAtlas", buttonImage, "atlas_common", false);
    }

    /// <summary>
    /// 通信状況を示すUIの表示と更新
    /// </summary>
    public void StartUpdatePingInformation()
    {
        // Passing null as the timer starts a chain in which each UpdatePingInformation call
        // schedules the next one.
        UpdatePingInformation(null);
    }

    private void UpdatePingInformation(ELNONEX.Timer timer)
    {
        // Unity's overloaded == makes a destroyed component equal to null, so the chain stops on
        // the first timer tick after the popup is destroyed.
        if (null == this)
        {
            return;
        }

        int pingLevel = ELNONEX.Utils.Services.Get<ELNONEX.PingService>().LastPingLevel;
        int ping = ELNONEX.Utils.Services.Get<ELNONEX.PingService>().LastPing;
        // A negative level is treated as 0 and falls into the red branch below.
        if (pingLevel < 0)
        {
            pingLevel = 0;
        }

        // The millisecond text is rewritten on every tick, but the icon and colour are rewritten
        // only when the level changes.
        SetIconImageDesc(string.Format("{0} ms", ping));

        // Example: on the first tick the level is -1, which is clamped to 0; 0 differs from the
        // initial -1, so "wifi-0" is loaded and the text turns red. A later tick with level 0
        // skips this block.
        if (m_lastPingLevel != pingLevel)
        {
            m_lastPingLevel = pingLevel;
            ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite("wifi-" + m_lastPingLevel, "JoyStickAtlas", delegate (Sprite icon)
            {
                SetIconImage(icon);
            }, "ui_joystick");
            if (m_lastPingLevel == 4)
            {
                SetIconImageDescColor(new Color(0.0627451f, 0.7647059f, 0.20392157f)); //レベル4 ⇒緑色
            }
            else if (m_lastPingLevel == 3)
            {
                SetIconImageDescColor(new Color(0.90588236f, 0.8862745f, 0.039215688f)); //レベル3 ⇒黄色
            }
            else if (m_lastPingLevel == 2)
            {
                SetIconImageDescColor(new Color(0.8392157f, 0.6039216f, 0.1254902f)); //レベル2 ⇒橙色
            }
            else
            {
                // The else branch also covers any level above 4.
                SetIconImageDescColor(Color.red); //レベル1以下の時、赤字で警告。
            }
        }
        // Schedules the next update through TimerManager with a delay argument of 1, which keeps
        // the chain going until the null check above ends it.
        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(1, UpdatePingInformation);
    }
}
