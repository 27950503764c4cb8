/*
 * Shows the local player's name, level and an XP progress slider in the upper bar, and refreshes
 * them on name-change events. The first Show sets the slider straight to the current ratio and
 * records the level and XP. Later Shows compare the profile with those records and tween the
 * slider with iTween. A level change runs two tweens: from the old ratio to full, then, from the
 * completion callback, from empty to the new level's ratio.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using ELNONEX;
using ELNONEX.Utils;
using UnityEngine.UI;
using System.Collections;

public class UpperBarProfileController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_playerName;
    [SerializeField]
    private TextMeshProUGUI m_level;
    [SerializeField]
    private TextMeshProUGUI m_levelOnIcon;
    [SerializeField]
    private Slider m_sliderXpBar;

    private int m_levelCurrent;
    private int m_levelLast;
    private int m_xpCurrent;
    private int m_xpLast;
    private bool m_isXpDataInit = false;
    /// <summary>
    /// False while a level-up tween is running whose completion must start the second tween toward
    /// the new level.
    /// </summary>
    private bool m_isLastTween = true;
    private RectTransform m_levelSizeTransform;
    private ELNONEX.Event.GameEventListener m_eventListener;

    private void Start()
    {
        m_eventListener = new ELNONEX.Event.GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.Lobby_PlayerNameChanged, OnPlayerNameChanged);
    }

    ELNONEX.Event.EventResult OnPlayerNameChanged(object args)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a late
        // event returns without touching the UI.
        if (null == this)
        {
            return null;
        }

        Show();
        return null;
    }

    private void Awake()
    {
        if (null == m_levelSizeTransform && null != m_level)
        {
            m_levelSizeTransform = m_level.gameObject.GetComponent<RectTransform>();
        }
    }

    void OnDestroy()
    {
        if (null != m_eventListener)
        {
            m_eventListener.Destroy();
        }
    }

    public void Show()
    {
        LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer();

        if (null != player)
        {
            // Show playername
            string playerName = player.Name;

            m_playerName.text = string.Format("<color={0}>{1}</color>", "#C4CAF4ff", playerName);

            // Level
            m_level.text = LocalizationManager.Localize((int)LocalizationKey.TEL_SHARED_WORDS_LEVEL) + " " + player.GetPlayerXP().Level.ToString();
            m_levelOnIcon.text = player.GetPlayerXP().Level.ToString();
            InitXpData();
        }
        else
        {
            RiDebug.LogError("Unable to get player's profile data");
        }
    }

    public void ShowSmallSizeExpBar(bool value)
    {
        if (null == m_levelSizeTransform)
        {
            return;
        }

        if (value == true)
        {
            // Only the level label's width changes: 230 for the small bar and 310 otherwise, with
            // the height kept at 45.
            m_levelSizeTransform.sizeDelta = new Vector2(230f, 45f);
        }
        else
        {
            m_levelSizeTransform.sizeDelta = new Vector2(310f, 45f);
        }
    }

    private void InitXpData()
    {
        if (m_isXpDataInit == true)
        {
            InfoTween();
        }
        else
        {
            // Level
            m_levelCurrent = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.level;
            List<XpLevelDataBase> XpLevelDataBases = Services.Get<PlayerManager>().GetLocalPlayer().GetXpLevelData();
            // The XP table is indexed directly by the level number, so the level must be a valid
            // index. The bar ratio is score over that entry's xp, e.g. 150 of 600 gives 0.25.
            int xpGetLimit = XpLevelDataBases[m_levelCurrent].xp;

            // XP
            m_xpCurrent = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.score;
            // init
            OnInfoTweenUpdate((float)m_xpCurrent / (float)xpGetLimit);

            m_xpLast = m_xpCurrent;
            m_levelLast = m_levelCurrent;
            m_isXpDataInit = true;
        }
    }

    /// <summary>
    /// Check information update
    /// </summary>
    private void InfoTween()
    {
        // Level
        m_levelCurrent = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.level;

        // XP
        m_xpCurrent = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.score;

        float xpStart = 0.0f;
        float xpEnd = 0.0f;
        // On a level change the old level's ratio tweens to full. The new level's ratio is tweened
        // afterwards by InfoTweenNextLevel, which is also where m_xpLast is updated.
        if (m_levelCurrent != m_levelLast)
        {
            xpStart = GetXpRatio(m_levelLast, m_xpLast);
            xpEnd = 1.0f;
            m_isLastTween = false;
            m_levelLast = m_levelCurrent;
        }
        else // no level change
        {
            if (m_xpLast == m_xpCurrent)
            {
                // not need update
                return;
            }
            xpStart = GetXpRatio(m_levelCurrent, m_xpLast);
            // E.g. at one level with a limit of 1000, moving from 200 to 500 XP tweens the slider
            // from 0.2 to 0.5.
            xpEnd = GetXpRatio(m_levelCurrent, m_xpCurrent);
            m_xpLast = m_xpCurrent;
        }

        ShowXpBarTween(xpStart, xpEnd);
    }

    /// <summary>
    /// Called after lvup tween to new level
    /// </summary>
    private void InfoTweenNextLevel()
    {
        float xpEnd = GetXpRatio(m_levelCurrent, m_xpCurrent);
        m_xpLast = m_xpCurrent;
        ShowXpBarTween(0.0f, xpEnd);
    }

    private void ShowXpBarTween(float from, float to)
    {
        Hashtable hashTable = new Hashtable();
        hashTable.Add("from", from);
        hashTable.Add("to", to);
        hashTable.Add("time", 0.4f);
        // iTween reaches the update and completion handlers by name on the target game object, so
        // OnInfoTweenUpdate and OnInfoTweenComplete must keep these names and signatures.
        hashTable.Add("onupdate", "OnInfoTweenUpdate");
        hashTable.Add("onupdatetarget", this.gameObject);
        hashTable.Add("oncomplete", "OnInfoTweenComplete");
        hashTable.Add("oncompletetarget", this.gameObject);
        hashTable.Add("name", "XpBarTween");

        iTween.ValueTo(this.gameObject, hashTable);
    }

    public void OnInfoTweenUpdate(float value)
    {
        m_sliderXpBar.value = value;
    }

    public void OnInfoTweenComplete()
    {
        // Runs the second half of a level-up only once; a plain XP tween leaves the flag true and
        // does nothing here.
        if (m_isLastTween == false)
        {
            m_isLastTween = true;
            InfoTweenNextLevel();
        }
    }

    /// <summary>
    /// Remain XP - To Next XP
    /// </summary>
    private float GetXpRatio(int level, int xp)
    {
        float res = 0.0f;

        List<XpLevelDataBase> XpLevelDataBases = Services.Get<PlayerManager>().GetLocalPlayer().GetXpLevelData();
        int xpGetLimit = XpLevelDataBases[level].xp;
        // E.g. level 3 with a limit of 400 and 100 XP returns 0.25.
        res = (float)xp / xpGetLimit;
        return res;
    }
}
