/*
 * A confirmation panel for exchanging or buying a shop item that slides horizontally between a
 * shown and a hidden local x position with iTween. Awake builds the two tween argument tables once
 * from the serialized positions and period. Show and Hide start a move and set m_isMoving, which
 * OnMoveComplete clears when iTween calls it; requests made during a move are dropped. Setup fills
 * the prices and confirm callback, SetIcons and SetProductType fill icons and texts, and OnOkClick
 * runs the callback once the button effect finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELNONEX.RB.Data;

public class ShoppingExchangeConfirmUi : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_titleText;
    [SerializeField]
    private TextMeshProUGUI m_descriptionText;

    [SerializeField]
    private TextMeshProUGUI m_firstPrice;
    [SerializeField]
    private Image m_firstIcon;

    [SerializeField]
    private TextMeshProUGUI m_secondPrice;
    [SerializeField]
    private Image m_secondIcon;

    [SerializeField]
    private float m_showPosX;
    [SerializeField]
    private float m_hidePosX;

    [SerializeField]
    private Sprite[] m_icons;

    [SerializeField]
    private ScBtnEffect m_purchaseBtnEffect;
    private UIEventListener.VoidDelegate m_okBtnCb;

    /// <summary>
    /// Set while a slide runs so a second Show or Hide cannot start over it.
    /// </summary>
    private bool m_isMoving;
    /// <summary>
    /// Records the last requested state and is set as soon as a move starts, not when it finishes.
    /// </summary>
    private bool m_isShow;

    [SerializeField]
    private float m_movePeriod = 0.3f;
    private Hashtable m_showMoveArgs = new Hashtable();
    private Hashtable m_hideMoveArgs = new Hashtable();

    public bool m_IsShow { get { return m_isShow; } }

    private void Awake()
    {
        // Ui show
        m_showMoveArgs.Add( "x", m_showPosX );
        // Positions and period are read once here, so changes to them after Awake do not affect
        // the slides.
        m_showMoveArgs.Add( "time", m_movePeriod );
        m_showMoveArgs.Add( "name", "ShowUi" );
        m_showMoveArgs.Add( "islocal", true );
        // iTween calls this method by name on the moving object when the tween ends. If it is
        // renamed, m_isMoving stays true and every later Show and Hide is ignored.
        m_showMoveArgs.Add( "oncomplete", "OnMoveComplete" );

        // hide
        m_hideMoveArgs.Add( "x", m_hidePosX );
        m_hideMoveArgs.Add( "time", m_movePeriod );
        m_hideMoveArgs.Add( "name", "HideUi" );
        m_hideMoveArgs.Add( "islocal", true );
        m_hideMoveArgs.Add( "oncomplete", "OnMoveComplete" );
    }

    public void OnMoveComplete()
    {
        m_isMoving = false;
    }

    public void Setup( string getPrice, string payPrice, UIEventListener.VoidDelegate p_cb = null )
    {
        m_firstPrice.text = getPrice;
        m_secondPrice.text = payPrice;
        m_okBtnCb = p_cb;
    }

    public void Show()
    {
        // A call during a move is dropped, not queued; for example, a Hide during the show slide
        // leaves the panel shown.
        if ( m_isMoving )
            return;

        m_isMoving = true;
        m_isShow = true;
        iTween.MoveTo( gameObject, m_showMoveArgs );
    }

    public void Hide()
    {
        if (m_isMoving)
            return;

        m_isMoving = true;
        m_isShow = false;
        iTween.MoveTo( gameObject, m_hideMoveArgs );
    }

    public void OnOkClick()
    {
        // Clicks during a running effect are ignored. With no callback set, nothing happens after
        // the effect.
        if(!m_purchaseBtnEffect.m_IsShowing)
        {
            m_purchaseBtnEffect.RegisterCb(() =>
            {
                if (m_okBtnCb != null)
                    m_okBtnCb();
            });
            m_purchaseBtnEffect.ShowEffect();
        }
    }

    private void OnDestroy()
    {
        // Stops any running slide by its name when the panel is destroyed.
        iTween.StopByName( gameObject, "ShowUi" );
        iTween.StopByName(gameObject, "HideUi");
    }

    /// <summary>
    /// Enum values index m_icons directly; for example, a purchaseEnumType of 2 uses m_icons[2]
    /// when the array has at least three entries. An out-of-range value keeps the previous sprite.
    /// The second icon is hidden for a cost type of None, but its sprite is still assigned if the
    /// index is in range.
    /// </summary>
    public void SetIcons(IAPSettings.Setting setting)
    {
        if((int)setting.purchaseEnumType < m_icons.Length)
        {
            m_firstIcon.sprite = m_icons[(int)setting.purchaseEnumType];
            m_firstIcon.SetNativeSize();
        }

        m_secondIcon.enabled = setting.costEnumType != IAPSettings.EItemType.None;

        if ((int)setting.costEnumType < m_icons.Length)
        {
            m_secondIcon.sprite = m_icons[(int)setting.costEnumType];
            m_secondIcon.SetNativeSize();
        }
    }

    public void SetProductType(ELNONEX.RB.Data.IAPSettings.EProductType productType)
    {
        // Any other product type leaves the title and description unchanged.
        switch (productType)
        {
            case IAPSettings.EProductType.Exchange:
                SetTitle(ELNONEX.LocalizationManager.Localize(307));
                SetDescription(string.Empty);
                break;
            case IAPSettings.EProductType.Purchase:
                SetTitle(ELNONEX.LocalizationManager.Localize(309));
                SetDescription(ELNONEX.LocalizationManager.Localize(311));
                break;
        }
    }

    private void SetTitle(string value)
    {
        m_titleText.text = value;
    }

    private void SetDescription(string value)
    {
        m_descriptionText.text = value;
    }
}
