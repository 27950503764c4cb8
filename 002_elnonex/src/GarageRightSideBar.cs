/*
 * Drives a garage side panel with crate, parts and purchase tabs that slides in and out
 * horizontally with iTween. Init must run before use. It stores the garage data, reloads IAP
 * settings when their JSON has changed, builds the purchase list and resets the panel to the
 * closed position. A tab click chooses which page is shown and hides the others. If the panel is
 * closed, the click also closes the garage's other side bar and calls Open. The open and closed
 * flags only change in the tween completion handlers, so they trail the slide by the animation
 * duration.
 */
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GarageRightSideBar : MonoBehaviour
{
    [SerializeField] RectTransform m_sideTabs = null;

    [SerializeField] GarageUi m_garageUiRef = null;

    [SerializeField] ToggleGroup m_toggleGroup = null;

    [SerializeField] GameObject m_closeBtn = null;

    [Header("Crates")]
    [SerializeField] Toggle m_gachaToggle = null;

    [SerializeField] GameObject m_cratesPage = null;

    /// <summary>
    /// Indexed by GetCrateScreen; every entry gets UpdateProgress each time Open starts a slide.
    /// </summary>
    [SerializeField] CrateScreen[] m_crateScreens = null;

    [SerializeField] ScBtnEffect m_crateTabEffect = null;

    [SerializeField] RectTransform m_scrollViewRectTrans = null;

    [SerializeField] RectTransform m_content = null;

    [SerializeField] GridLayoutGroup m_gridLayoutGroup = null;

    [Header("Parts")]
    [SerializeField] GameObject m_partsPage;

    [Header("Purchase")]
    [SerializeField] Toggle m_purchaseToggle = null;

    [SerializeField] GameObject m_purchasePage = null;

    [SerializeField] ScBtnEffect m_purchaseTabEffect = null;

    [SerializeField] GameObject m_purchaseTemplate = null;

    [SerializeField] Transform m_purchasePageContent = null;

    [SerializeField] RectTransform m_purchaseScrollViewRectTrans = null;

    GarageData m_setting;

    /// <summary>
    /// True from the start of a slide tween until its completion handler runs; OnCloseBtnClick
    /// ignores clicks while it is set.
    /// </summary>
    bool m_isMoving;
    /// <summary>
    /// Set true only by OnOpenMovingAnimFinished, so during the opening slide the panel still
    /// counts as closed and Close does nothing.
    /// </summary>
    bool m_isOpen;

    // Old Resolution: 1536x1152 (Aspect Ratio 4:3)
    // Current Size: Actual.x = 2008 * (old.x / old.y) / (16 / 9) & Actual.y = 2008 * (old.y / old.x)
    float m_sideBarEndPos = -1700f;

    /// <summary>
    /// Seconds each slide tween lasts, shared by Open and Close.
    /// </summary>
    float m_animationDuration = 0.3f;
    /// <summary>
    /// Anchored x of the tabs when closed; Init, OnEnable and Open snap the tabs back here before
    /// doing anything else.
    /// </summary>
    float m_sideBarStartPos = 0f;

    /// <summary>
    /// Index of the selected tab, with 0 meaning none; compared with the three tab constants so
    /// that reselecting the current tab closes the panel.
    /// </summary>
    int m_tabsCurrent = 0;

    int m_tabsCrate = 1;
    int m_tabsPart = 2;
    int m_tabsPurchase = 3;

    Action m_onOpenFinishCallback = null;

    /// <summary>
    /// Starts empty and is filled by Init from the IAP manager's JSON; SetupPurchasePage reads its
    /// datas array.
    /// </summary>
    IAPSettings m_iapSettings = new IAPSettings(null);
    /// <summary>
    /// Last JSON string parsed, so Init calls LoadFromJson again only when the manager's string
    /// differs from it.
    /// </summary>
    string m_cacheIapSettingString = null;

    /// <summary>iTween doesn't support sizeDelta for rect, so we need to use this variable to set size delta</summary>
    public RectTransform ScollViewRectTransform
    {
        get { return m_scrollViewRectTrans; }
    }

    public bool m_IsOpen
    {
        get { return m_isOpen; }

        set { m_isOpen = value; }
    }

    /// <summary>
    /// Recomputes the open offset from the screen aspect. At 1920x1080, -1536 * 1920/1080 * 0.75 =
    /// -2048, so both scroll views become 2048 wide. The tabs are also put back at the closed x,
    /// but m_isOpen is left as it was.
    /// </summary>
    void OnEnable()
    {
        // The size of left side bar after devicing the aspectratio
        m_sideBarEndPos = -1536f * Screen.width / Screen.height * 0.75f;

        // Make Scroll view always left anchor
        m_scrollViewRectTrans.sizeDelta = new Vector2(-m_sideBarEndPos, m_scrollViewRectTrans.sizeDelta.y);
        m_purchaseScrollViewRectTrans.sizeDelta = new Vector2(-m_sideBarEndPos, m_scrollViewRectTrans.sizeDelta.y);
        // The width fits every grid child plus one gap on each side: 3 children of cell width 400
        // with spacing 20 give 3*400 + 4*20 = 1280.
        m_content.sizeDelta = new Vector2(m_gridLayoutGroup.cellSize.x * m_gridLayoutGroup.transform.childCount + m_gridLayoutGroup.spacing.x * (m_gridLayoutGroup.transform.childCount+1),
           m_content.sizeDelta.y);

        Vector3 localPos = this.m_content.localPosition;
        // Scrolls the crate content back to its left edge.
        this.m_content.localPosition = new Vector3(0, localPos.y, localPos.z);

        // Stops any slide still running on the tabs before snapping them to the closed x.
        iTween.Stop(this.m_sideTabs.gameObject);
        Vector2 anchoredPos = this.m_sideTabs.anchoredPosition;
        this.m_sideTabs.anchoredPosition = new Vector2(this.m_sideBarStartPos, anchoredPos.y);
    }

    public void Init(GarageData p_setting)
    {
        this.m_setting = p_setting;
        if (this.m_cacheIapSettingString != Services.Get<IAPManager>().m_IapSettingJsonStr)
        {
            this.m_cacheIapSettingString = Services.Get<IAPManager>().m_IapSettingJsonStr;
            this.m_iapSettings.LoadFromJson(this.m_cacheIapSettingString);
        }

        // Builds the purchase items only the first time; once the content holds children, later
        // Init calls leave the list as it is even if the settings were reloaded.
        this.SetupPurchasePage();

        // Every tab starts deselected and the close button hidden, matching the closed position
        // set below.
        this.m_toggleGroup.SetAllTogglesOff();
        this.m_closeBtn.SetActive(false);

        Vector2 anchoredPos = this.m_sideTabs.anchoredPosition;
        this.m_sideTabs.anchoredPosition = new Vector2(this.m_sideBarStartPos, anchoredPos.y);

        this.m_isMoving = false;
        this.m_isOpen = false;
    }

    public void SetOpenCallback(Action callback)
    {
        this.m_onOpenFinishCallback = callback;
    }

    /// <summary>
    /// Returns null for an index outside the array instead of throwing.
    /// </summary>
    public CrateScreen GetCrateScreen(int num)
    {
        if (num < 0 || num >= this.m_crateScreens.Length)
        {
            return null;
        }
        return this.m_crateScreens[num];
    }
    public void Open()
    {
        if (!this.m_isOpen)
        {
            Vector2 anchoredPos = this.m_sideTabs.anchoredPosition;
            // Snapping to the closed x first gives the tween a known start. With start 0 and end
            // -2048, the delta is 2048 and the tabs slide to localPosition.x - 2048.
            this.m_sideTabs.anchoredPosition = new Vector2(this.m_sideBarStartPos, anchoredPos.y);

            float delta = Mathf.Abs(this.m_sideBarStartPos - this.m_sideBarEndPos);

            Hashtable hashTable = new Hashtable();
            hashTable.Add("x", this.m_sideTabs.localPosition.x - delta);
            hashTable.Add("time", this.m_animationDuration);
            hashTable.Add("islocal", true);
            // iTween calls the handler by method name on oncompletetarget, so renaming
            // OnOpenMovingAnimFinished would stop the open sequence from finishing.
            hashTable.Add("oncomplete", "OnOpenMovingAnimFinished");
            hashTable.Add("oncompletetarget", this.gameObject);
            iTween.MoveTo(this.m_sideTabs.gameObject, hashTable);
            this.m_isMoving = true;

            // Moves the panel to the end of its parent's children so it draws above its siblings.
            this.transform.SetAsLastSibling();

            Services.Get<EventManager>().SendEvent(EGameEvents.OnGachaOpen, null);
            if (this.m_crateScreens != null && this.m_crateScreens.Length > 0)
            {
                for (int i = 0; i < this.m_crateScreens.Length; i++)
                {
                    this.m_crateScreens[i].UpdateProgress();
                }
            }
        }
    }

    public void Close()
    {
        // Ignored while a crate or purchase tab effect is still playing.
        if (this.IsTabEffectShowing())
        {
            return;
        }

        if (this.m_isOpen)
        {
            this.m_toggleGroup.SetAllTogglesOff();
            this.m_garageUiRef.RotateCar(false);
            this.m_closeBtn.SetActive(false);

            Vector2 anchoredPos = this.m_sideTabs.anchoredPosition;
            // Mirrors Open: it snaps to the open x, then tweens right by the same delta back to
            // the closed position.
            this.m_sideTabs.anchoredPosition = new Vector2(this.m_sideBarEndPos, anchoredPos.y);

            float delta = Mathf.Abs(this.m_sideBarStartPos - this.m_sideBarEndPos);

            Hashtable hashTable = new Hashtable();
            hashTable.Add("x", this.m_sideTabs.localPosition.x + delta);
            hashTable.Add("time", this.m_animationDuration);
            hashTable.Add("islocal", true);
            hashTable.Add("oncomplete", "OnCloseMovingAnimFinished");
            hashTable.Add("oncompletetarget", this.gameObject);
            iTween.MoveTo(this.m_sideTabs.gameObject, hashTable);
            this.m_isMoving = true;
        }
    }

    /// <summary>
    /// Tween completion for Open: it marks the panel open, starts the car rotation, then runs the
    /// callback from SetOpenCallback if one is set.
    /// </summary>
    public void OnOpenMovingAnimFinished()
    {
        this.m_isMoving = false;
        this.m_isOpen = true;

        this.m_garageUiRef.RotateCar(true);
        if (this.m_onOpenFinishCallback != null)
        {
            this.m_onOpenFinishCallback();
        }
    }

    public void OnCloseMovingAnimFinished()
    {
        this.m_isMoving = false;
        this.m_isOpen = false;

        // The left side bar that a crate or purchase tab click hid is shown again only after the
        // closing slide ends.
        this.m_garageUiRef.LeftSideBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds one item for each setting of type PurchaseCar whose car the garage data reports as
    /// released; other product types are skipped. Each item is a copy of the template, parented to
    /// the content with a reset local transform and set up with its setting.
    /// </summary>
    public void SetupPurchasePage()
    {
        if (this.m_purchasePageContent.childCount > 0)
        {
            return;
        }

        IAPSettings.Setting setting = null;
        for (int i = 0; i < this.m_iapSettings.DataObj.datas.Length; i++)
        {
            setting = this.m_iapSettings.DataObj.datas[i];
            if (setting.productEnumType == IAPSettings.EProductType.PurchaseCar)
            {
                // Only car that has been released add to purchase page
                if (!Services.Get<MainGameDataManager>().m_GarageData.IsCarReleased(setting.carId))
                {
                    continue;
                }

                GameObject itemObj = GameObject.Instantiate(this.m_purchaseTemplate, Vector3.zero, Quaternion.identity);
                if (null != itemObj)
                {
                    itemObj.transform.SetParent(this.m_purchasePageContent);
                    itemObj.transform.localScale = Vector3.one;
                    itemObj.transform.localPosition = Vector3.zero;	
					itemObj.transform.localRotation = Quaternion.identity;
                    itemObj.SetActive(true);

                    GaragePurchaseTemplate template = itemObj.GetComponent<GaragePurchaseTemplate>();
                    if (null != template)
                    {
                        template.Setup(setting);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the chosen tab and returns true. Picking the tab that is already current closes the
    /// panel through OnCloseBtnClick and returns false.
    /// </summary>
    bool SetTabIndex(int index)
    {
        if (this.m_tabsCurrent == index)
        {
            this.OnCloseBtnClick();
            return false;
        }

        this.m_tabsCurrent = index;
        return true;
    }

    public void OnOpenGachaTab()
    {
        this.m_gachaToggle.isOn = true;
        this.m_gachaToggle.GetComponent<ScTabBtnHelper>().SetActive(this.m_gachaToggle);
    }

    /// <summary>
    /// Unlike Close, this clears the flags directly, with no tween or completion handler.
    /// </summary>
    public void OnCloseGachaTab()
    {
        this.m_gachaToggle.isOn = false;
        this.m_gachaToggle.GetComponent<ScTabBtnHelper>().SetActive(this.m_gachaToggle);
        this.m_isMoving = false;
        this.m_isOpen = false;
    }

    public void OnCratesTabClick()
    {
        this.OnCratesTabClick(this.m_gachaToggle);
    }

    /// <summary>
    /// Does nothing while any tab effect on this bar or on the garage's other side bar is playing.
    /// The crate effect plays only while the icon is still visible. The gacha and purchase toggles
    /// stay disabled until the effect's callback turns them back on.
    /// </summary>
    public void OnCratesTabClick(Toggle p_toggle)
    {
        if (this.IsTabEffectShowing() || this.m_garageUiRef.m_SideBar.IsTabEffectShowing())
        {
            return;
        }

        Image iconImage = p_toggle.GetComponent<Image>();

        if (p_toggle.isOn)
        {
			if (null != this.m_crateTabEffect && !this.m_crateTabEffect.m_IsShowing)
			{
                // Alpha above zero means the tab's icon is still shown, because selecting the tab
                // sets that alpha to 0 further down.
                if (iconImage.color.a > 0)
                {
                    this.SetPageTogglesInteractable(false);
				    this.m_crateTabEffect.ShowEffect();
                    this.m_crateTabEffect.RegisterCb(() =>
                    {
                        this.SetPageTogglesInteractable(true);
                    });
                }
			}

			this.SetTabIndex(this.m_tabsCrate);
        }

        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        // When closed, hides the left side bar, closes the other side bar and slides this one in.
        // When already open, it only flags the tab click on the garage UI.
        if (!this.m_isOpen)
        {
            this.m_garageUiRef.LeftSideBar.gameObject.SetActive(false);

            this.m_garageUiRef.CloseSideBar();
            this.Open();

            // log event
            Services.Get<AnalyticsManager>().OnGachaOpen();
        }
        else
        {
            this.m_garageUiRef.m_isTabClicked = true;
        }

        // A selected tab hides its icon and shows only its own page; a deselected toggle gets its
        // icon back at full alpha.
        if( p_toggle.isOn )
        {
            if (null != iconImage)
            {
                this.SetImageAlpha(iconImage, 0f);
            }

            this.m_cratesPage.SetActive(true);
            this.m_partsPage.SetActive(false);
            this.m_purchasePage.SetActive(false);

            this.m_garageUiRef.SetForceBoostEffect(false);
        }
        else
        {
            if (null != iconImage)
            {
                this.SetImageAlpha(iconImage, 1f);
            }
        }
    }

    /// <summary>
    /// Same flow as the crate tab, but with no effect guard and no effect, and the left side bar
    /// stays active when the panel opens.
    /// </summary>
    public void OnPartsTabClick(Toggle p_toggle)
    {
        if (p_toggle.isOn)
        {
            this.SetTabIndex(this.m_tabsPart);
        }

        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        if (!this.m_isOpen)
        {
            this.m_garageUiRef.CloseSideBar();
            this.Open();
        }
        else
        {
            this.m_garageUiRef.m_isTabClicked = true;
        }

        Image iconImage = p_toggle.GetComponent<Image>();
        if (p_toggle.isOn)
        {
            if (null != iconImage)
            {
                this.SetImageAlpha(iconImage, 0f);
            }

            this.m_cratesPage.SetActive(false);
            this.m_partsPage.SetActive(true);
            this.m_purchasePage.SetActive(false);

            this.m_garageUiRef.SetForceBoostEffect(false);
        }
        else
        {
            if (null != iconImage)
            {
                this.SetImageAlpha(iconImage, 1f);
            }
        }
    }

    /// <summary>
    /// Mirrors OnCratesTabClick, using the purchase effect and the purchase page instead.
    /// </summary>
    public void OnPurchaseTabClick(Toggle p_toggle)
    {
        if (this.IsTabEffectShowing() || this.m_garageUiRef.m_SideBar.IsTabEffectShowing())
        {
            return;
        }

        Image iconImage = p_toggle.GetComponent<Image>();

        if (p_toggle.isOn)
        {
			if (null != this.m_purchaseTabEffect && !this.m_purchaseTabEffect.m_IsShowing)
			{
                if (iconImage.color.a > 0)
                {
                    this.SetPageTogglesInteractable(false);
				    this.m_purchaseTabEffect.ShowEffect();
                    this.m_purchaseTabEffect.RegisterCb(() =>
                    {
                        this.SetPageTogglesInteractable(true);
                    });
                }
			}

            this.SetTabIndex(this.m_tabsPurchase);
        }

        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        if (!this.m_isOpen)
        {
            this.m_garageUiRef.LeftSideBar.gameObject.SetActive(false);

            this.m_garageUiRef.CloseSideBar();
            this.Open();
        }
        else
        {
            this.m_garageUiRef.m_isTabClicked = true;
        }

        if (p_toggle.isOn)
        {
            if (null != iconImage)
            {
                this.SetImageAlpha(iconImage, 0f);
            }

            this.m_cratesPage.SetActive(false);
            this.m_partsPage.SetActive(false);
            this.m_purchasePage.SetActive(true);

            this.m_garageUiRef.SetForceBoostEffect(false);
        }
        else
        {
            if (null != iconImage)
            {
                this.SetImageAlpha(iconImage, 1f);
            }
        }
    }

    /// <summary>
    /// Keeps the RGB values and replaces only alpha; Color is a struct, so the whole value is
    /// reassigned.
    /// </summary>
    void SetImageAlpha(Image image, float value)
    {
        image.color = new Color(image.color.r, image.color.g, image.color.b, value);
    }

    public void OnCloseBtnClick()
    {
        // Ignored mid-slide or when already closed. Resetting the current tab makes the next tab
        // click count as a new selection.
        if (this.m_isOpen && !this.m_isMoving)
        {
            this.m_tabsCurrent = 0;
            this.Close();
        }
    }

    public void HideTab()
    {
        this.gameObject.SetActive(false);
    }

    public void ShowTab()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns false whenever either effect reference is missing; otherwise returns true if either
    /// effect is playing.
    /// </summary>
    public bool IsTabEffectShowing()
    {
        if (null == this.m_crateTabEffect || null == this.m_purchaseTabEffect)
        {
            return false;
        }

        return this.m_crateTabEffect.m_IsShowing || this.m_purchaseTabEffect.m_IsShowing;
    }

    /// <summary>
    /// Only the gacha and purchase toggles held here are switched.
    /// </summary>
    void SetPageTogglesInteractable(bool p_interactable)
    {
        this.m_gachaToggle.interactable = p_interactable;
        this.m_purchaseToggle.interactable = p_interactable;
    }
}
