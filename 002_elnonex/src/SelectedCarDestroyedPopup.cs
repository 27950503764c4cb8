/*
 * A modal popup with a title, body, optional icon, two car images, an instant-repair cost and two
 * buttons whose callbacks the caller registers. Awake hides every child text and image and leaves
 * the two background images almost transparent. OnEnable resets texts and state and starts tweens
 * that fade the backgrounds and then the rest of the UI back in, while Update keeps the popup
 * above its siblings. A button click plays a sound, runs the stored callback and, when closable,
 * closes through PopupManager; if a ScBtnEffect is assigned, the callback and close wait for that
 * effect. A close request through IPopupClosed opens a quit confirmation dialogue instead.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.RB.Data;

public class SelectedCarDestroyedPopup : MonoBehaviour, IPopupClosed
{
    [SerializeField]
    private Image m_blackBackgroundImage;

    [SerializeField]
    private Image m_backgroundImage;

    [SerializeField]
    private TextMeshProUGUI m_titleText;
    [SerializeField]
    private Image m_iconImage;
    [SerializeField]
    private TextMeshProUGUI m_bodyText;

    [SerializeField]
    private GameObject m_leftButton;
    [SerializeField]
    private TextMeshProUGUI m_leftButtonText;
    [SerializeField]
    private ScBtnEffect m_leftButtonEffect;
    private UIEventListener.VoidDelegate m_leftButtonCallback;

    [SerializeField]
    private GameObject m_rightButton;
    [SerializeField]
    private TextMeshProUGUI m_rightButtonText;
    [SerializeField]
    private ScBtnEffect m_rightButtonEffect;
    private UIEventListener.VoidDelegate m_rightButtonCallback;

    [SerializeField]
    private GameObject m_loadingSpinner;

    [SerializeField]
    private Image m_leftCarImage;

    [SerializeField]
    private Image m_rightCarImage;

    [SerializeField]
    private TextMeshProUGUI m_instantServiceCostText;

    /// <summary>
    /// When false, the buttons still run their callbacks but leave the popup open. OnEnable sets it
    /// back to true on every enable.
    /// </summary>
    private bool m_closable = true;
    private int m_buttonCount = 2;

    //cached texts
    private TextMeshProUGUI[] m_allTexts;
    /// <summary>
    /// Filled lazily on the first SetAllUiAlpha call and reused afterwards, so children added later
    /// are not faded.
    /// </summary>
    private Image[] m_allImages;

    private void Awake()
    {
        // All child texts and images start fully transparent so nothing shows before the fade-in.
        // The two backgrounds are skipped by SetAllUiAlpha and set here to alpha 1/255 (about
        // 0.004) instead.
        SetAllUiAlpha( 0.0f );
        m_blackBackgroundImage.color = new Color(m_blackBackgroundImage.color.r, m_blackBackgroundImage.color.g, m_blackBackgroundImage.color.b, 1.0f / 255.0f);
        m_backgroundImage.color = new Color(m_backgroundImage.color.r, m_backgroundImage.color.g, m_backgroundImage.color.b, 1.0f / 255.0f);
    }

    private void OnEnable()
    {
        // Texts, spinner and closable flag are reset on each enable so values from an earlier
        // display do not carry over; the button callbacks are not cleared here, so callers set
        // content after enabling.
        this.SetTitleText( string.Empty );
        this.SetBodyText( string.Empty );
        this.ShowLoadingSpinner( false );
        this.SetClosable( true );
        this.SetLeftButtonText( ELNONEX.LocalizationManager.Localize(3) );
        this.SetRightButtonText( ELNONEX.LocalizationManager.Localize(16) );
        this.PlayFadeInAnimation();
    }

    private void Update()
    {
        // Moving to last sibling every frame keeps this popup drawn over any UI added later under
        // the same parent.
        this.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Changes only alpha and keeps each colour's RGB. Inactive children are included because
    /// GetComponentsInChildren is called with true, and the null checks skip entries destroyed
    /// since caching.
    /// </summary>
    private void SetAllUiAlpha( float alpha )
    {
        if( null == m_allTexts )
        {
            m_allTexts = this.GetComponentsInChildren<TextMeshProUGUI>( true );
        }

        Color tempColor = Color.clear;
        for( int i = 0; i < m_allTexts.Length; ++i )
        {
            if( null != m_allTexts[ i ] )
            {
                tempColor = m_allTexts[ i ].color;
                tempColor.a = alpha;
                m_allTexts[ i ].color = tempColor;
            }
        }

        if( null == m_allImages )
        {
            m_allImages = this.GetComponentsInChildren<Image>( true );
        }

        for( int i = 0; i < m_allImages.Length; ++i )
        {
            // The two backgrounds are excluded so the separate tweens in PlayFadeInAnimation stay
            // in control of them.
            if(null != m_allImages[ i ]
                && ( m_allImages[i] != m_blackBackgroundImage )
                && ( m_allImages[i] != m_backgroundImage ) )
            {
                tempColor = m_allImages[ i ].color;
                tempColor.a = alpha;
                m_allImages[ i ].color = tempColor;
            }
        }
    }

    /// <summary>
    /// Three tweeners start at once. The black backdrop goes from 0 to 225/255 (about 0.88) rather
    /// than full opacity, and the panel background goes to 1, both with 0.2 and 0.0 timing values;
    /// the rest of the content goes through SetAllUiAlpha with 1.0 and 0.3.
    /// </summary>
    public void PlayFadeInAnimation()
    {
        // Shared by the first two lambdas; each reads the current colour into it before changing
        // alpha, so nothing carries over between calls.
        Color cacheColor = Color.clear;

        new ELNONEX.Utils.RiLinearTweener( 0.0f, 225.0f / 255.0f, 0.2f, 0.0f, ( float p_val ) =>
        {
            // Unity's null check is also true for a destroyed image, so a tween still running
            // after the popup is gone does nothing.
            if( null != m_blackBackgroundImage )
            {
                cacheColor = m_blackBackgroundImage.color;
                cacheColor.a = p_val;
                m_blackBackgroundImage.color = cacheColor;
            }
        }, 0.03f );

        new ELNONEX.Utils.RiLinearTweener( 0.0f, 1.0f, 0.2f, 0.0f, (float p_val) =>
        {
            if( null != m_backgroundImage )
            {
                cacheColor = m_backgroundImage.color;
                cacheColor.a = p_val;
                m_backgroundImage.color = cacheColor;
            }
        }, 0.03f );

        new ELNONEX.Utils.RiLinearTweener( 0.0f, 1.0f, 1.0f, 0.3f, (float p_val) =>
        {
            SetAllUiAlpha( p_val );
        }, 0.03f );
    }

    public void SetTitleText( string text )
    {
        m_titleText.text = text;
    }

    public string GetTitleText()
    {
        return m_titleText.text;
    }

    public void SetBodyText( string text )
    {
        m_bodyText.text = text;
    }

    public void SetLeftButtonText( string text )
    {
        m_leftButtonText.text = text;
    }

    public void SetLeftButtonCallback( UIEventListener.VoidDelegate callback )
    {
        m_leftButtonCallback = callback;
    }

    public void SetRightButtonText( string text )
    {
        m_rightButtonText.text = text;
    }

    public void SetRightButtonCallback( UIEventListener.VoidDelegate callback )
    {
        m_rightButtonCallback = callback;
    }

    public void SetIconImage(Sprite sprite)
    {
        m_iconImage.sprite = sprite;
        // Hiding the Image when the sprite is null avoids Unity drawing a plain white rectangle in
        // its place.
        m_iconImage.enabled = ( m_iconImage.sprite != null );
    }

    public void SetClosable( bool closable )
    {
        m_closable = closable;
    }

    public void ShowLoadingSpinner( bool show )
    {
        // The spinner is optional; with none assigned, showing or hiding it does nothing.
        if ( null == m_loadingSpinner )
        {
            return;
        }

        if ( show )
        {
            m_loadingSpinner.SetActive( true );
            // Adds 359 degrees of local z rotation every 2 seconds, looping linearly. The name
            // LoadingSpin identifies this tween to iTween.
            iTween.RotateAdd( m_loadingSpinner, iTween.Hash( "z", 359.0f, "looptype", "loop", "time", 2.0f, "easetype", "linear", "islocal", true, "name", "LoadingSpin" ) );
        }
        else
        {
            m_loadingSpinner.SetActive( false );
        }
    }

    /// <summary>
    /// A close request does not close this popup directly. It opens a two-button dialogue whose
    /// right button quits the application.
    /// </summary>
    public bool OnPopupClosed()
    {
        PopupManager.Instance.LoadDialoguePopup(( DialoguePopup p_popup ) =>
        {
            p_popup.transform.SetAsLastSibling();

            p_popup.SetTitleText( ELNONEX.LocalizationManager.Localize( 130 ) );
            // The localized body is a format string that takes the product name as {0}.
            p_popup.SetBodyText( string.Format( ELNONEX.LocalizationManager.Localize( 131 ), Application.productName ) );
            p_popup.SetButtonCount( 2 );
            p_popup.SetRightButtonCallback(() =>
            {
                Application.Quit();
            });
        });

        return true;
    }

    /// <summary>
    /// Without a button effect, the sound, callback and close run at once. With one, clicks during
    /// a running effect are ignored, and the callback and close wait in the effect's registered
    /// callback. In both paths the callback runs before the close.
    /// </summary>
    public void OnLeftButtonClicked()
    {
        if( null == m_leftButtonEffect )
        {
            SoundManager.Instance.PlaySfx( SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1 );
            if ( m_leftButtonCallback != null )
            {
                m_leftButtonCallback();
            }

            if ( m_closable )

            {
                PopupManager.Instance.CloseWindow( gameObject );
            }
        }
        else
        {
            if(!m_leftButtonEffect.m_IsShowing)
            {
                // A failure while playing the click sound is swallowed here, so the click still
                // proceeds to the effect.
                try
                {
                    SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1);
                }
                catch (Exception)
                {
                }

                m_leftButtonEffect.RegisterCb(() =>
                {
                    if (m_leftButtonCallback != null)
                    {
                        m_leftButtonCallback();
                    }

                    if (m_closable)
                    {
                        PopupManager.Instance.CloseWindow(gameObject);
                    }
                });
                m_leftButtonEffect.ShowEffect();
            }
        }
    }

    /// <summary>
    /// Same flow as OnLeftButtonClicked, using the right button's effect and callback.
    /// </summary>
    public void OnRightButtonClicked()
    {
        if( null == m_rightButtonEffect )
        {
            SoundManager.Instance.PlaySfx( SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1 );
            if ( m_rightButtonCallback != null )
            {
                m_rightButtonCallback();
            }

            if ( m_closable )
            {
                PopupManager.Instance.CloseWindow( gameObject );
            }
        }
        else
        {
            if(!m_rightButtonEffect.m_IsShowing)
            {
                try
                {
                    SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1);
                }
                catch (Exception)
                {
                }
                
                m_rightButtonEffect.RegisterCb(() =>
                {
                    if (m_rightButtonCallback != null)
                    {
                        m_rightButtonCallback();
                    }

                    if (m_closable)
                    {
                        PopupManager.Instance.CloseWindow(gameObject);
                    }
                });
                m_rightButtonEffect.ShowEffect();
            }
        }
    }

    /// <summary>
    /// Looks up each car's resource setting and loads its 2D sprite from the named atlas into the
    /// matching image. An id with no setting leaves that image as it was.
    /// </summary>
    public void SetLeftRightCarIcon( int leftCarId, int rightCarId )
    {
        CarResSettings carResSettings = ELNONEX.Utils.Services.Get<CarResSettings>();
        CarResSettings.Setting leftCarResSetting = carResSettings.GetSetting( leftCarId );
        CarResSettings.Setting rightCarResSetting = carResSettings.GetSetting( rightCarId );

        ELNONEX.ResourceManager resourceManager = ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>();
        if ( leftCarResSetting != null )
        {
            resourceManager.LoadSprite( leftCarResSetting.car2Dimage,
                leftCarResSetting.car2DimagesAtlas,
                m_leftCarImage,
                "atlas",
                false );
        }

        if ( rightCarResSetting != null )
        {
            resourceManager.LoadSprite( rightCarResSetting.car2Dimage,
                rightCarResSetting.car2DimagesAtlas,
                m_rightCarImage,
                "atlas",
                false );
        }
    }

    public void SetInstantRepairCost(int cost)
    {
        // Shown as a bare integer, with no grouping or currency formatting.
        m_instantServiceCostText.text = cost.ToString();
    }
}
