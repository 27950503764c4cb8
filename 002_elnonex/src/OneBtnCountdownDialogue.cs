/*
 * Drives a single-button popup with a title, a description and a live hh:mm:ss countdown. A caller
 * fills in the texts, the remaining seconds and the callbacks. Update then counts the time down
 * each frame and redraws the clock only when the seconds value changes. Either button plays the
 * same click sound, runs its callback if one was given, and then asks PopupManager to close this
 * object.
 */
using UnityEngine;
using TMPro;
using System;
using System.Text;

public class OneBtnCountdownDialogue : MonoBehaviour 
{
    [SerializeField]
    TextMeshProUGUI m_titleText;
    [SerializeField]
    TextMeshProUGUI m_descText;
    [SerializeField]
    TextMeshProUGUI m_btnText;

    [SerializeField]
    TextMeshProUGUI m_timeText;

    PopupManager.OnBtnClickCallback m_cb;

    UIEventListener.VoidDelegate m_closeWindowOnClicked;

    float m_getCoinRemainingTime = 0;
    TimeSpan timeSpan = new TimeSpan();
    /// <summary>
    /// Starts at 99, a value TimeSpan.Seconds never takes, so the first Update always draws the
    /// clock.
    /// </summary>
    int tempSecond = 99;

    StringBuilder tempStr = new StringBuilder();

    /// <summary>
    /// Zero-padded strings for 0 to 59, built once in Start, so a redraw indexes into this array
    /// instead of formatting numbers each second.
    /// </summary>
    string[] m_numTextAry;

    void Start()
    {
        if (m_numTextAry == null)
        {
            m_numTextAry = GenerateNumTextArray(0, 59);
        }
    }

    void Update()
    {
        // Clamps at zero so the clock stops at 00:00:00. The subtraction at the end of Update can
        // push the value slightly negative again before the next frame clamps it.
        if (m_getCoinRemainingTime <= 0)
            m_getCoinRemainingTime = 0;

        timeSpan = TimeSpan.FromSeconds(m_getCoinRemainingTime);

        if (tempSecond != timeSpan.Seconds)
        {
            tempSecond = timeSpan.Seconds;
            tempStr.Length = 0;
            // Example: 3725 seconds gives Hours 1, Minutes 2 and Seconds 5, drawn as 01:02:05.
            tempStr.Append(m_numTextAry[timeSpan.Hours]);
            tempStr.Append(":");
            tempStr.Append(m_numTextAry[timeSpan.Minutes]);
            tempStr.Append(":");
            tempStr.Append(m_numTextAry[timeSpan.Seconds]);
            m_timeText.text = tempStr.ToString();
        }

        m_getCoinRemainingTime -= Time.deltaTime;
    }

    public void SetupTitle(string p_str)
    {
        m_titleText.text = p_str;
    }

    public void SetupDesc(string p_str)
    {
        m_descText.text = p_str;
    }

    public void SetupBtnText(string p_str)
    {
        m_btnText.text = p_str;
    }

    public void SetCountDownTime(float remainTime)
    {
        m_getCoinRemainingTime = remainTime;
    }

    public void SetupCallBack(PopupManager.OnBtnClickCallback p_cb)
    {
        m_cb = p_cb;
    }

    public void OnBtnClick()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0.0f);

        if (null != m_cb)
        {
            m_cb();
        }
        ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
    }

    public void SetCloseWindowCallBcak(UIEventListener.VoidDelegate p_cb)
    {
        m_closeWindowOnClicked = p_cb;
    }

    public void OnCloseWindowClicked()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4, false, false, 0.0f);
        if (null != m_closeWindowOnClicked)
        {
            m_closeWindowOnClicked();
        }
        ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
    }

    string[] GenerateNumTextArray(int p_from, int p_to)
    {
        string[] returnVal = new string[p_to - p_from + 1];

        int ii = 0;
        for (int i = p_from; i <= p_to; ++i)
        {
            if (i < 10)
            {
                returnVal[ii] = "0" + i.ToString();
            }
            else
            {
                returnVal[ii] = i.ToString();
            }
            ++ii;
        }

        return returnVal;
    }
}
