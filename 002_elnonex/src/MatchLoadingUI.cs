/*
 * Builds the screen shown while a battle loads. On wake it fades the music, adjusts the layout for
 * narrow screens, picks a random tip and hides every player slot. UpdatePlayerElements then fills
 * one slot per player from NetworkDataManager's battle info and starts two asynchronous sprite
 * loads per player, counting them in m_loadingCount. Each load callback decrements the count, and
 * Update fires the stored callback once the count reaches zero. Update and LateUpdate both move
 * the object to the last sibling so it draws above the rest of its canvas.
 */
using ELNONEX;
using ELNONEX.RB.Data;
using ELNONEX.Networking.Messages;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.UI;

public class MatchLoadingUI : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_teamBlueRoot;
    [SerializeField]
    private MatchLoadingPlayerElements[] m_teamBluePlayerElements;

    [SerializeField]
    private RectTransform m_teamRedRoot;
    [SerializeField]
    private MatchLoadingPlayerElements[] m_teamRedPlayerElements;

    [SerializeField]
    private TextMeshProUGUI m_tipText;

    /// <summary>
    /// Localization ids for the tips; one is picked at random on each Awake.
    /// </summary>
    private int[] m_tipTextIds = new int[] { 1323, 1324, 1325, 1326, 1327, 1328, 1329, 1330, 1331, 1332, 1333, 1334, 1335, 1336, 1337, 1338 };

    /// <summary>
    /// Pending sprite loads. It starts at zero, so Update fires the callback on the first frame
    /// after SetCallback unless UpdatePlayerElements has already raised it.
    /// </summary>
    private int m_loadingCount = 0;
    /// <summary>
    /// Keeps the callback to one call per loading pass; UpdatePlayerElements clears it to begin a
    /// new pass.
    /// </summary>
    private bool m_finishedLoading = false;
    private System.Action m_callback;
    
    private void Awake()
    {
        SoundManager.Instance.PlayBgmVolumeFade(false, 0.5f, 0f, 1f, false);

        AdjustScreenRatio();
        InitHintText();
        InitPlayerElements();
    }

    private void AdjustScreenRatio()
    {
        float screenRatio = ((float)Screen.width / (float)Screen.height);

        // A 1024x768 screen gives about 1.333, which is below the limit, so both team roots shrink
        // to 0.9 and move to fixed x positions. A 16:9 screen gives about 1.78 and keeps the
        // layout as placed.
        if (screenRatio < 1.34f)
        {
            Vector2 temp = m_teamBlueRoot.anchoredPosition;
            temp.x = -495.0f;
            m_teamBlueRoot.anchoredPosition = temp;
            m_teamBlueRoot.localScale = new Vector3(0.9f, 0.9f, 1f);

            temp = m_teamRedRoot.anchoredPosition;
            temp.x = 610.0f;
            m_teamRedRoot.anchoredPosition = temp;
            m_teamRedRoot.localScale = new Vector3(0.9f, 0.9f, 1f);
        }

    }

    private void InitHintText()
    {
        // Random.Range with int arguments excludes the upper bound, so the index stays inside the
        // array.
        m_tipText.text = LocalizationManager.Localize(m_tipTextIds[Random.Range(0, m_tipTextIds.Length)]);
    }

    private void Update()
    {
        // Repeated here and in LateUpdate so the screen stays on top even if other objects reorder
        // during the frame.
        transform.SetAsLastSibling();
        if (!m_finishedLoading && m_loadingCount == 0) 
        {
            m_finishedLoading = true;
            if (m_callback != null)
            {
                m_callback();
            }
        }
    }

    private void LateUpdate()
    {
        transform.SetAsLastSibling();
    }

    private void InitPlayerElements()
    {
        //off all
        for(int i = 0; i < m_teamBluePlayerElements.Length; i++)
        {
            m_teamBluePlayerElements[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < m_teamRedPlayerElements.Length; i++)
        {
            m_teamRedPlayerElements[i].gameObject.SetActive(false);
        }
    }

    public void UpdatePlayerElements()
    {
        // userIds is indexed in step with playerDatas, so both arrays must share the same order
        // and length.
        StartBattle.PlayerData[] playerDatas = Services.Get<NetworkDataManager>().BattleInfo.players;
        long[] userIds = Services.Get<NetworkDataManager>().BattleUserId;

        if (playerDatas == null || playerDatas.Length == 0)
        {
            return;
        }

        // Slots fill in the order players appear within each team; a team with more players than
        // its element array holds would index past the end.
        int blueTeamCount = 0;
        int redTeamCount = 0;
        m_loadingCount = 0;
        m_finishedLoading = false;
        StartBattle.PlayerData cacheData = new StartBattle.PlayerData();
        MatchLoadingPlayerView cacheView = null;
        for (int i = 0; i < playerDatas.Length; i++)
        {
            cacheData = playerDatas[i];

            if (cacheData.teamType == ri.MainGame.TeamType.Blue)
            {
                m_teamBluePlayerElements[blueTeamCount].gameObject.SetActive(true);
                cacheView = new MatchLoadingPlayerView(m_teamBluePlayerElements[blueTeamCount]);
                blueTeamCount++;
            }
            else if(cacheData.teamType == ri.MainGame.TeamType.Red)
            {
                m_teamRedPlayerElements[redTeamCount].gameObject.SetActive(true);
                cacheView = new MatchLoadingPlayerView(m_teamRedPlayerElements[redTeamCount]);
                redTeamCount++;
            }
            else
            {
                // A player on neither team gets no slot and adds nothing to the count.
                continue;
            }
            // Two loads per player, the tier sprite and the car sprite, and each callback
            // decrements the count once.
            m_loadingCount += 2;
            SetPlayerElements(cacheData, userIds[i], cacheView);
        }

    }

    private void SetPlayerElements(StartBattle.PlayerData cacheData, long userId, MatchLoadingPlayerView cacheView)
    {
        // Highlights only the local player's slot.
        cacheView.SetHighlightActive(userId == Services.Get<PlayerManager>().GetLocalPlayerUserID());
        // A positive id is treated as a real account. Zero or less takes the bot path, which gets
        // level 1 and a fixed tier sprite.
        if (userId > 0)
        {
            cacheView.SetPlayerProfile(userId);
        }
        cacheView.SetNameText(cacheData.name);
        if (userId > 0)
        {
            // The local player's level comes from the cached profile. Other players' profiles
            // arrive asynchronously, and those fetches do not affect the loading count.
            if (userId == Services.Get<PlayerManager>().GetLocalPlayerUserID())
            {
                cacheView.SetLevelText(LocalizationManager.Localize(220) + " " + Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.level);
            }
            else
            {
                Services.Get<PlayerManager>().GetProfile(userId, (obj) =>
                {
                    cacheView.SetLevelText(LocalizationManager.Localize(220) + " " + obj.data.level);
                });
            }
            Services.Get<PlayerManager>().GetPlayerRankedData(userId, (rankedData) =>
            {
                // The converted tier number is zero-padded to two digits, so tier 3 loads
                // "Tier_03".
                Services.Get<ResourceManager>().LoadSprite(string.Format("Tier_{0:00}", Services.Get<TournamentService>().GetTierNumByServerFormat(rankedData.tier)), "TournamentTierAtlas", (sprite) =>
                {
                    m_loadingCount--;
                    cacheView.SetTierImage(sprite);
                }, "atlas_tier");
            });
        }
        else
        {
            //unranked bot
            cacheView.SetLevelText(LocalizationManager.Localize(220) + " 1");
            Services.Get<ResourceManager>().LoadSprite(string.Format("Tier_{0:00}", 7), "TournamentTierAtlas", (sprite) =>
            {
                m_loadingCount--;
                cacheView.SetTierImage(sprite);
            }, "atlas_tier");
        }

        // A car sprite is loaded for every placed player, bots included.
        CarResSettings.Setting carInfo = Services.Get<CarResSettings>().GetSetting(cacheData.selectedCarId);
        Services.Get<ResourceManager>().LoadSprite(carInfo.car2Dimage, carInfo.car2DimagesAtlas, (sprite) =>
        {
            m_loadingCount--;
            cacheView.SetCarImage(sprite);
        }, "atlas");
    }

    public void SetTipText(string text)
    {
        m_tipText.text = text;
    }

    public void SetCallback(System.Action callback)
    {
        m_callback = callback;
    }
}
