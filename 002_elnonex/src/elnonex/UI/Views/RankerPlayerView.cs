/*
 * One row of a ranking or tournament list. SetValues fills the row from a zero-based rank and
 * player data, stores the user id in any RIButtonAction on the friend, unfriend and head buttons
 * so their clicks carry it, and asks services for the profile and tier images. A caller can then
 * adjust pieces separately: ShowTierAndStar switches the row to tier display, SetRankBackground
 * picks frame and medal art from the rank, and the friend and status setters toggle single
 * elements. Rank art is loaded by sprite name from RankingsAtlas through ResourceManager.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.UI.Views;
using ELNONEX.UI;
using Debug = RiDebug;

namespace ELNONEX.UI.Views
{
    public class RankerPlayerView : MonoBehaviour
    {
        [Header("Rank")]
        [SerializeField] private Image m_backgroundImage;
        [SerializeField] private Image m_rankBackgroundImage;
        [SerializeField] private Image m_rankTextBackgroundImage;
        [SerializeField] private Text m_rankText;

        [Header("Profile")]
        [SerializeField] private Button m_headIconButton;
        [SerializeField] private ProfileImageView m_profileImageView;
        [SerializeField] private Text m_valueText;
        [SerializeField] private Text m_playerNameText;
        [SerializeField] private Text m_levelText;
        [SerializeField] private GameObject m_onlineTextObject;
        [SerializeField] private GameObject m_inMatchTextObject;
        [SerializeField] private GameObject m_tierObject;
        [SerializeField] Image m_tierImage;
        [SerializeField] private Text m_starText;

        [Header("Buttons")]
        [SerializeField] private Text m_friendRequestText;
        [SerializeField] private Button m_friendRequestButton;
        [SerializeField] private ScBtnEffect m_friendRequestEffect;
        [SerializeField] private Button m_unFriendRequestButton;
        [SerializeField] private ScBtnEffect m_unFriendRequestEffect;

        [SerializeField] private LayoutElement m_layoutElement;
        [SerializeField] private Color m_localBackGroundColor;

        /// <summary>
        /// Set by SetValues and read back by GetUserId; it is also the id passed to the profile
        /// image service.
        /// </summary>
        private long m_userId;
        
        private int m_tournamentTier;
        public int TournamentTier
        {
            get { return m_tournamentTier; }
        }
        private int m_tournamentStar;
        public int TournamentStar
        {
            get { return m_tournamentStar; }
        }

        public void DestoryElements()
        {
            Destroy(gameObject);
        }

        public GameObject GetRankTextBackgroundImage()
        {
            return m_rankTextBackgroundImage.gameObject;
        }

        /// <summary>
        /// rank is zero-based and a negative rank means unranked: rank 0 shows "1", rank 41 shows
        /// "42", and -1 shows localized text 1054.
        /// </summary>
        public void SetValues(long userID, string name, int rank, int value, int level, int tier, int star)
        {
            // Each button may lack an RIButtonAction, so every lookup is null-checked before the
            // user id is stored; m_headIconButton itself is also optional.
            var actionFriend = m_friendRequestButton.GetComponent<RIButtonAction>();
            if (null != actionFriend)
                actionFriend.EventData = userID;
            var actionUnFriend = m_unFriendRequestButton.GetComponent<RIButtonAction>();
            if (null != actionUnFriend)
                actionUnFriend.EventData = userID;

            if (null != m_headIconButton)
            {
                var action = m_headIconButton.GetComponent<RIButtonAction>();
                if (null != action)
                    action.EventData = userID;
            }
            m_userId = userID;
            m_playerNameText.text = name;
            if (0 > rank)
                m_rankText.text = LocalizationManager.Localize(1054);
            else
                m_rankText.text = (rank + 1).ToString("N0");

            // N0 gives group separators and no decimals in the current culture, e.g. 12345 becomes
            // "12,345" under en-US; zero or less shows text 1054.
            if (value <= 0)
                m_valueText.text = LocalizationManager.Localize(1054);
            else
                m_valueText.text = value.ToString("N0");

            //Show Tier when Tournament or show score text when ranking
            m_tierObject.SetActive(0 != tier && 0 <= rank);
            m_valueText.gameObject.SetActive(0 == tier || 0 > rank);
            LoadTierImage(tier);
            m_tournamentTier = tier;

            m_starText.text = star.ToString();
            m_tournamentStar = star;

            // A level of 0 leaves m_levelText unchanged.
            if (0 != level)
                m_levelText.text = LocalizationManager.LocalizeFormat(709, level.ToString("N0"));

            Utils.Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, m_userId);

            // These assignments run last, so they decide what stays visible: a nonzero tier shows
            // the tier object and hides the value text, and tier 0 does the reverse, whatever the
            // rank.
            m_tierObject.SetActive(0 == tier ? false : true);
            m_valueText.gameObject.SetActive(0 == tier);
            // The online marker starts hidden; SetOnlineTextActive can show it afterwards.
            m_onlineTextObject.SetActive(false);
        }

        /// <summary>
        /// Unlike SetValues, this forces the tier view on for any tier value and leaves name, value
        /// and level untouched; the rank uses the same zero-based display rule.
        /// </summary>
        public void ShowTierAndStar(int rank, int tier, int star)
        {
            if (0 > rank)
                m_rankText.text = LocalizationManager.Localize(1054);
            else
                m_rankText.text = (rank + 1).ToString("N0");

            m_tierObject.SetActive(true);
            m_valueText.gameObject.SetActive(false);
            LoadTierImage(tier);
            m_tournamentTier = tier;

            m_starText.text = star.ToString();
            m_tournamentStar = star;
        }

        public void SetLevel(int level)
        {
            m_levelText.text = LocalizationManager.LocalizeFormat(709, level.ToString("N0"));
        }

        public void ShowFriendButton(bool value)
        {
            m_friendRequestButton.gameObject.SetActive(value);
        }

        public void SetFriendRequestButtonInterable(bool interactable)
        {
            m_friendRequestButton.interactable = interactable;
        }

        public bool GetFriendRequestButtonInterable()
        {
            return m_friendRequestButton.interactable;
        }

        public void SetFriendRequestButtonText(int textId)
        {
            m_friendRequestText.text = LocalizationManager.Localize(textId);
        }

        /// <summary>
        /// Takes a zero-based rank and passes it on one-based: rank 0 gets the first-place frame,
        /// highlight and icon, ranks 1 and 2 the second frame with their icons, and rank 3 or more
        /// the plain frame with numeric text.
        /// </summary>
        public void SetRankBackground(int rank)
        {
            LoadBackGroundImage(rank + 1);
            LoadRankBackGroundImage(rank + 1);
            LoadRankBackGroundImageText(rank + 1);
        }

        /// <summary>
        /// Position is local to the parent transform, not world or screen space.
        /// </summary>
        public float GetPosY()
        {
            float fPos = 0f;
            fPos = transform.localPosition.y;
            return fPos;
        }

        public long GetUserId()
        {
            return m_userId;
        }

        public string GetUserName()
        {
            return m_playerNameText.text;
        }

        public string GetUserValue()
        {
            return m_valueText.text;
        }

        /// <summary>
        /// Targets the RIButtonAction on this row's own GameObject, not the ones on the friend or
        /// head buttons.
        /// </summary>
        public void SetButtionActionEventData(object data)
        {
            var action = GetComponent<RIButtonAction>();
            if (null != action)
                action.EventData = data;
        }

        public void HideRankerImageBackground()
        {
            m_rankTextBackgroundImage.gameObject.SetActive(false);
            m_rankBackgroundImage.gameObject.SetActive(false);
        }

        public void SetName(string name)
        {
            m_playerNameText.text = name;
        }

        private void LoadTierImage(int tier)
        {
            Utils.Services.Get<TournamentService>().SetTierImg(tier, m_tierImage, 0.6f, true);
        }

        /// <summary>
        /// rank here is one-based; ranks 2 and 3 share the same frame sprite.
        /// </summary>
        private void LoadBackGroundImage(int rank)
        {   
            string strImageName = string.Empty;
            if (1 == rank)
            {
                strImageName = "LeaderBoard_Frame_No1";
            }
            else if (2 == rank || 3 == rank)
            {
                strImageName = "LeaderBoard_Frame_No2";
            }
            else
            {
                strImageName = "LeaderBoard_Frame_After_No4";
            }
            Utils.Services.Get<ResourceManager>().LoadSprite(strImageName, "RankingsAtlas", m_backgroundImage, "ui_rankings", false);
        }

        private void LoadRankBackGroundImage(int rank)
        {
            if (1 == rank)
            {
                m_rankBackgroundImage.gameObject.SetActive(true);
            }
            else
            {
                m_rankBackgroundImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Public and one-based, unlike SetRankBackground's input: ranks 1 to 3 hide the number and
        /// show icon ranked_position_icon_01 to _03, while any other value, including 0, shows the
        /// number text.
        /// </summary>
        public void LoadRankBackGroundImageText(int rank)
        {
            m_rankTextBackgroundImage.gameObject.SetActive(false);
            if (3 >= rank && 0 < rank)
            {
                m_rankText.gameObject.SetActive(false);
                string strImageName = string.Empty;
                strImageName = string.Format("ranked_position_icon_0{0}", rank);
                Utils.Services.Get<ResourceManager>().LoadSprite(strImageName, "RankingsAtlas", m_rankTextBackgroundImage, "ui_rankings", false);
                m_rankTextBackgroundImage.gameObject.SetActive(true);
            }
            else
            {
                m_rankText.gameObject.SetActive(true);

            }
        }

        public void SetOnlineTextActive(bool active)
        {
            m_onlineTextObject.SetActive(active);
        }

        public void SetInMatchTextActive(bool active)
        {
            m_inMatchTextObject.SetActive(active);
        }
    }
}
