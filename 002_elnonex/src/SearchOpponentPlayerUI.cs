/*
 * Wraps one player card on the opponent-search screen in a plain class rather than a component.
 * The constructor clones a template under a parent and keeps a TextMeshPro label supplied by the
 * caller. Init then finds the four team icons, their profile images and the coin text by child
 * path. InitValue resets the card to the searching state, SetPlayersData shows the player's name,
 * and SetProfile requests a profile texture that is applied to every icon once it arrives.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using TMPro;
using ELNONEX.Networking.Messages;
using ELNONEX.Utils;
using ELNONEX.Event;

public class SearchOpponentPlayerUI
{
    /// <summary>
    /// Number of icons Init expects, which are the children RollingIcons/TeamIcon0 to TeamIcon3.
    /// </summary>
    private int ICON_NUMS = 4;
	private TextMeshPro m_searchText;
    public GameObject Root;
    public RectTransform RootTrans;
    public bool HasPlayer = false;

    public GameObject RollingIconRootObj;
    public GameObject[] RoolingIcons;
    public UnityEngine.UI.RawImage[] ProfileImages;
    public TextMeshProUGUI CoinText;
    public SetUpCustomMatch.PlayerData PlayerData;

    public SearchOpponentPlayerUI( GameObject root, GameObject unitObj, TextMeshPro p_searchText )
    {
        Root = Object.Instantiate(unitObj) as GameObject;
        Root.SetActive( true );
        Root.transform.SetParent( root.transform );
        Root.transform.localPosition = Vector3.zero;
        Root.transform.localScale = Vector3.one;
        RootTrans = Root.GetComponent<RectTransform>();
        this.m_searchText = p_searchText;
        Init();
    }

	public TextMeshPro m_SearchText
	{
		get { return m_searchText; }
	}

    public void SetPosition(Vector2 pos)
    {
        RootTrans.anchoredPosition = pos;
    }

    private void Init()
    {
        RoolingIcons = new GameObject[ ICON_NUMS ];
        ProfileImages = new UnityEngine.UI.RawImage[ ICON_NUMS ];

        RollingIconRootObj = GameObjectUtils.FindChildByPath( Root, "RollingIcons" );
        for(int i=0; i < ICON_NUMS; i++)
        {
            RoolingIcons[i] = GameObjectUtils.FindChildByPath( Root, "RollingIcons/TeamIcon" +i.ToString() );
            // Each icon must have a child named ProfileImage with a RawImage component, and the
            // template must contain MyCoins with a TextMeshProUGUI.
            ProfileImages[i] = GameObjectUtils.FindChild( RoolingIcons[i], "ProfileImage" ).GetComponent<UnityEngine.UI.RawImage>();
        }

        CoinText = GameObjectUtils.FindChildByPath( Root, "MyCoins" ).GetComponent<TextMeshProUGUI>();
    }

    public void InitValue()
    {
        HasPlayer = false;
        // -1 marks an empty card. SetProfile ignores this id.
        PlayerData.userID = -1;

        m_searchText.text = "Searching";
        CoinText.gameObject.SetActive( false );
    }

    public void SetVisible(bool isVisible)
    {
        Root.SetActive( isVisible );
    }

    public void SetPlayersData(SetUpCustomMatch.PlayerData data)
    {
        PlayerData = data;
        // The data is always stored, but the label changes only for a positive id with a non-empty
        // name. For example, id 0 keeps "Searching".
        if(PlayerData.userID > 0 && data.playerName != string.Empty)
        {
            m_searchText.text = data.playerName;
        }

    }

    public void SetProfile(long userID)
    {
        if( userID == -1) return;

        Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId( userID, OnProfileReady );
    }

    private void OnProfileReady(Texture2D texture)
    {
        // The same texture goes to all four profile images, and each one is activated.
        if( texture != null && ProfileImages != null)
        {
            for(int i=0; i< ProfileImages.Length; i++)
            {
                if( ProfileImages[i] != null )
                {
                    ProfileImages[i].texture = texture;
                    ProfileImages[i].gameObject.SetActive( true );
                }
            }
        }
    }

}
