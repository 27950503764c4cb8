/*
 * Drives one crate card in the shop from an integer tier plus a set of plain setters. The tier
 * setters share one mapping: a tier equal to GarageGachaButton's bronze, silver or gold constant
 * picks the matching background, title frame, icon sprite or localized title, and any other value
 * falls back to bronze. Sprites are fetched on each call from the ResourceManager service, out of
 * "ShoppingUIAtlas" with "ui_shopping" as the last argument. The crate effect instead indexes an
 * array by tier - 1 and has no fallback. The remaining setters toggle panels and buttons, write
 * texts, gray out the background and store ids in RIButtonAction.EventData.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageGachaItemView : MonoBehaviour
{
    // gacha background
    [SerializeField]
    private Image               m_crateBG;

    // gacha title, name, icon
    [SerializeField]
    private Image               m_titleBG;
    [SerializeField]
    private Image               m_crateIcon;
    [SerializeField]
    private Text                m_titleText;

    // gacha preview
    [SerializeField]
    private GameObject[]        m_crateEffects;

    [SerializeField]
    private Button              m_buyButton;
    [SerializeField]
    private Button              m_freeBuyButton;
    [SerializeField]
    private GameObject          m_billIcon;
    [SerializeField]
    private GameObject          m_coinIcon;
    [SerializeField]
    private Text                m_priceText;
    [SerializeField]
    private Slider              m_progressBar;
    [SerializeField]
    private Text                m_progressText;
    [SerializeField]
    private GameObject          m_loadingScreen;
    [SerializeField]
    private GameObject          m_progressPanel;
    [SerializeField]
    private GameObject          m_commingSoonText;
    [SerializeField]
    private GameObject          m_gameObjectNumber;
    [SerializeField]
    private GameObject          m_gameObjectFree;

    /// <summary>
    /// Applied to m_crateBG by SetBackgroundGray(true); assigning null there restores the Image's
    /// default material.
    /// </summary>
    [SerializeField]
    private Material            m_grayoutMat;

    // sprite
    private const string BRONZE_SPRITE                  = "Bronze";
    private const string SILVER_SPRITE                  = "Silver";
    private const string GOLD_SPRITE                    = "Gold";

    /// <summary>
    /// Sprite names looked up in ShoppingUIAtlas; each tier has a background, a title frame and an
    /// icon entry, chosen by the tier switches below.
    /// </summary>
    private const string BRONZE_TITLE_SPRITE            = "Shop_TitleFrame_Bronze";
    private const string SILVER_TITLE_SPRITE            = "Shop_TitleFrame_Silver";
    private const string GOLD_TITLE_SPRITE              = "Shop_TitleFrame_Gold";

    private const string BRONZE_ICON_SPRITE             = "Icon_BronzeCrate";
    private const string SILVER_ICON_SPRITE             = "Icon_SilverCrate";
    private const string GOLD_ICON_SPRITE               = "Icon_GoldCrate";

	// ============================== public =======================================
    public void SetDiscriptionButtonActionData( int tier )
    {
        // Reads the RIButtonAction on this card's own object, not on the buy buttons; a card
        // without one is skipped silently.
        RIButtonAction riButtonAction = gameObject.GetComponent<RIButtonAction>();
        if( riButtonAction != null )
        {
            riButtonAction.EventData = tier;
        }
   }		

	public void SetLoadingScreenActive( bool active )
	{
        m_loadingScreen.SetActive( active );
	}

	public void SetCrateBG( int tier )
	{
		if( null == m_crateBG )
			return;
		
		// Unknown tiers land in default and load the bronze sprite, so the card is never left
		// without a background.
		switch( tier )
		{
		case GarageGachaButton._BRONZE_TIER:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( BRONZE_SPRITE, "ShoppingUIAtlas", m_crateBG, "ui_shopping");
			break;

		case GarageGachaButton._SILVER_TIER:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( SILVER_SPRITE, "ShoppingUIAtlas", m_crateBG, "ui_shopping");
			break;

		case GarageGachaButton._GOLD_TIER:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( GOLD_SPRITE, "ShoppingUIAtlas", m_crateBG, "ui_shopping");
			break;

		default:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( BRONZE_SPRITE, "ShoppingUIAtlas", m_crateBG, "ui_shopping");
			break;
		}
	}

	public void SetCrateTitleBG( int tier )
	{
		if( null == m_titleBG )
			return;
		
		// Same tier mapping and bronze fallback as SetCrateBG, using the title frame sprites.
		switch( tier )
		{
		case GarageGachaButton._BRONZE_TIER:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( BRONZE_TITLE_SPRITE, "ShoppingUIAtlas", m_titleBG, "ui_shopping");
			break;

		case GarageGachaButton._SILVER_TIER:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( SILVER_TITLE_SPRITE, "ShoppingUIAtlas", m_titleBG, "ui_shopping");
			break;

		case GarageGachaButton._GOLD_TIER:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( GOLD_TITLE_SPRITE, "ShoppingUIAtlas", m_titleBG, "ui_shopping");
			break;

		default:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( BRONZE_TITLE_SPRITE, "ShoppingUIAtlas", m_titleBG, "ui_shopping"); 
			break;
		}
	}

	public void SetCrateTitleText( int tier )
	{
		if( null == m_titleText )
			return;
		
		// Text comes from the localization table, so the title follows the current language;
		// unknown tiers get the bronze title.
		switch( tier )
		{
		case GarageGachaButton._BRONZE_TIER:
			m_titleText.text = ELNONEX.LocalizationManager.Localize( (int)ELNONEX.LocalizationTable.MID_GARAGE_BRONZE_CRATE ); 
			break;

		case GarageGachaButton._SILVER_TIER:
			m_titleText.text = ELNONEX.LocalizationManager.Localize( (int)ELNONEX.LocalizationTable.MID_GARAGE_SILVER_CRATE ); 
			break;

		case GarageGachaButton._GOLD_TIER:
			m_titleText.text = ELNONEX.LocalizationManager.Localize( (int)ELNONEX.LocalizationTable.MID_GARAGE_GOLD_CRATE ); 
			break;

		default:
			m_titleText.text = ELNONEX.LocalizationManager.Localize( (int)ELNONEX.LocalizationTable.MID_GARAGE_BRONZE_CRATE ); 
			break;
		}
	}

	public void SetCrateIcon( int tier )
	{
		if( null == m_crateIcon )
			return;
		
		// Same tier mapping and bronze fallback as SetCrateBG, using the icon sprites.
		switch( tier )
		{
		case GarageGachaButton._BRONZE_TIER:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( BRONZE_ICON_SPRITE, "ShoppingUIAtlas", m_crateIcon, "ui_shopping");
			break;

		case GarageGachaButton._SILVER_TIER:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( SILVER_ICON_SPRITE, "ShoppingUIAtlas", m_crateIcon, "ui_shopping");
			break;

		case GarageGachaButton._GOLD_TIER:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( GOLD_ICON_SPRITE, "ShoppingUIAtlas", m_crateIcon, "ui_shopping");
			break;

		default:
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite ( BRONZE_ICON_SPRITE, "ShoppingUIAtlas", m_crateIcon, "ui_shopping");
			break;
		}
	}

	public void SetCrateEffect( int tier )
	{
		// All effects are turned off first so that exactly one stays on afterwards; with tier 2,
		// index 1 is activated and the others are left off.
		for( int index = 0; index < m_crateEffects.Length; index++ )
		{
			m_crateEffects[ index ].SetActive( false );
		}
			
		// Tier must lie between 1 and m_crateEffects.Length, otherwise the array access throws.
		m_crateEffects [tier - 1].SetActive (true);
	}

	public void SetBillIconActive( bool active )
	{
		m_billIcon.SetActive( active );
	}

	public void SetCoinIconActive( bool active )
	{
		m_coinIcon.SetActive( active );
	}

	public void SetPriceText( string text )
	{
		m_priceText.text = text;
	}

	public string GetPriceText()
	{
		// Returns null instead of the text when no Text is assigned, so callers must handle null.
		if (null != m_priceText)
			return m_priceText.text;

		return null;
	}

	public void SetBuyButtonActive( bool active )
	{
        // The button and m_gameObjectNumber are switched together so that they always share a
        // visibility state.
        m_buyButton.gameObject.SetActive( active );
		m_gameObjectNumber.SetActive (active);
	}

	public void SetFreeBuyButtonActive( bool active )
	{
		m_freeBuyButton.gameObject.SetActive( active );
		m_gameObjectFree.SetActive (active);
	}
		
	public void SetProgressText( string text )
	{
		m_progressText.text = text;
	}

	public void SetProgressBarSize( float size )
	{
		if ( null == m_progressBar )
            return;

		m_progressBar.value = size;
	}

	public void SetRIButtonActionId( int id )
	{
        // Both buttons receive the same id, so EventData cannot tell paid and free purchases
        // apart; each button needs an RIButtonAction component.
        m_buyButton.GetComponent<RIButtonAction>().EventData = id;
        m_freeBuyButton.GetComponent<RIButtonAction>().EventData = id;
	}

	public Vector3 GetCrateScreenPosition()
	{
        // This is transform.position, the world-space position of the card.
        return gameObject.transform.position;
	}

	public Vector3 GetCrateScreenSizeDelta()
	{
        // sizeDelta is a Vector2; it is widened to a Vector3 with z = 0.
        return gameObject.GetComponent<RectTransform>().sizeDelta;
	}

	public void SetProgressPanelActive( bool active )
	{
        m_progressPanel.SetActive( active );
	}

	public void SetCommingSoonTextActive( bool active )
	{
        m_commingSoonText.SetActive( active );
	}

	public void SetBackgroundGray(bool enable)
	{
		if( enable )
		{
			// Swapping the material grays out only the background image, not the icon or the
			// texts.
			m_crateBG.material = m_grayoutMat;
		}
		else
		{
			m_crateBG.material = null;
		}
	}
}
