/*
 * Runs the garage left sidebar as an IView. Transitions show or hide it through MainUiManager. The
 * full transition out also hides the four item pages, disables the scroll views, hides the buy,
 * activate and in-use controls, and clears every tab toggle. Each tab-click handler plays its tab
 * effect and turns toggle interaction off until the effect's callback turns it back on. After
 * Initial has added its listener, a dropdown change sends GARAGE_EQUIP_SHOW_TYPE_CHANGE with the
 * selected index. The view also places and tweens the item-name banner and forwards slide requests
 * to GarageSideBarAnimation. The IViewDelegates holder for the view callback types is declared
 * here too.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{

    public class GarageLeftSideBarView : MonoBehaviour, IView
    {
        /// <summary>
        /// Public prefab path. The class does not use it itself.
        /// </summary>
        public const string UI_PREFAB_PATH = "converted/GarageLeftSideBar.prefab";

        [Header("LeftSideBar")]
        [SerializeField]
        private RectTransform m_sideTabs;

        [SerializeField]
        private ToggleGroup m_toggleGroup;

        [SerializeField]
        private GameObject m_closeBtn;

        [SerializeField]
        private RectTransform m_pageBg;

        [SerializeField]
        private GarageSideBarAnimation barAnimation;

        /// <summary>
        /// Enabled by TransitionIn and disabled by TransitionOut. The back transitions leave them
        /// as they are.
        /// </summary>
        [SerializeField]
        private ScrollRect[] m_scrollRects;

        [SerializeField]
        private GameObject m_itemName;

        [SerializeField]
        private Text m_itemNameText;

        [SerializeField]
        private Image m_itemNameIcon;

        [SerializeField]
        private Text m_pageTitleText;

        [SerializeField]
        private Dropdown m_dropDown;

        [SerializeField]
        private GameObject m_buyBtn;

        [SerializeField]
        private GameObject m_activateBtn;

        [SerializeField]
        private GameObject m_inUseImage;

        [SerializeField]
        private Text m_buyPriceText;

        [SerializeField]
        private GameObject m_rightDarkBg;

        [Header("Trails")]
        [SerializeField]
        private ScBtnEffect m_trailsTabEffect;

        [SerializeField]
        private Toggle m_trailsPageToggle;

        [Header("Wheels")]
        [SerializeField]
        private ScBtnEffect m_wheelsTabEffect;

        [SerializeField]
        private Toggle m_wheelsPageToggle;

        [Header("Toppers")]
        [SerializeField]
        private ScBtnEffect m_toppersTabEffect;

        [SerializeField]
        private Toggle m_toppersPageToggle;

        [Header("Explosions")]
        [SerializeField]
        private ScBtnEffect m_explosionsTabEffect;

        [SerializeField]
        private Toggle m_explosionsPageToggle;

        [Header("Pages")]
        [SerializeField]
        private GarageTrailsPage m_trailsPage;

        [SerializeField]
        private GarageWheelsPage m_wheelsPage;

        [SerializeField]
        private GarageToppersPage m_toppersPage;

        [SerializeField]
        private GarageExplosionsPage m_explosionsPage;

        /// <summary>
        /// Each helper's GameObject must carry a Toggle, because ResetToggles reads it without a
        /// null check. The Image is optional.
        /// </summary>
        [SerializeField]
		private ScTabBtnHelper[] m_toggles;

        public GarageTrailsPage TrailsPage { get { return m_trailsPage; } }
        public GarageWheelsPage WheelsPage { get { return m_wheelsPage; } }
        public GarageToppersPage ToppersPage { get { return m_toppersPage; } }
        public GarageExplosionsPage ExplosionsPage { get { return m_explosionsPage; } }

        /// <summary>
        /// Runs the full TransitionOut with no callback, so the view starts hidden with pages,
        /// buttons and toggles reset, and only then reports that preloading is done.
        /// </summary>
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            TransitionOut(null);

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Show and Close are empty. Visibility changes only through the transition methods.
        /// </summary>
        public void Show()
        {

        }

        public void Close()
        {

        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Shows the view and enables the scroll views only. The pages stay hidden until one of the
        /// Set...PageActive methods turns one on.
        /// </summary>
        public void TransitionIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(transform);

            for (int i = 0; i < m_scrollRects.Length; ++i)
            {
                m_scrollRects[i].enabled = true;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Also turns off the buttons and every toggle, so the next TransitionIn opens with no tab
        /// selected.
        /// </summary>
        public void TransitionOut(IViewDelegates.TransitionDone callback)
		{
			SetAllPagesActive(false);
            MainUiManager.Instance.HideUI(transform);

            for (int i = 0; i < m_scrollRects.Length; ++i)
            {
                m_scrollRects[i].enabled = false;
            }

            SetInUseImageActive(false);
            SetActivateButtonActive(false);
            SetBuyButtonActive(false);

            SetAllTogglesOff();

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Only shows the view again. The scroll views keep whatever state they had before.
        /// </summary>
        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Hides the pages and buttons but, unlike TransitionOut, leaves the toggles and scroll
        /// views as they are.
        /// </summary>
        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            SetAllPagesActive(false);
			SetAllButtonsActive(false);
			MainUiManager.Instance.HideUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Every call adds one more listener, so calling it twice sends the event and plays the
        /// sound twice for each change. The listener ignores its argument and reads the dropdown's
        /// value instead.
        /// </summary>
        public void Initial()
        {
            m_dropDown.onValueChanged.AddListener((int a) =>
            {
                OnShowTypeValueChange(m_dropDown);
				SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_5);
			});
        }

        public void SetAllTogglesOff()
        {
            m_toggleGroup.SetAllTogglesOff();
        }

        public void SetSideTabsAnchoredPosition(Vector2 anchoredPosition)
        {
            m_sideTabs.anchoredPosition = anchoredPosition;
        }

        public Vector2 GetSideTabsAnchoredPosition()
        {
            return m_sideTabs.anchoredPosition;
        }

        public Vector3 GetSideTabsLocalPosition()
        {
            return m_sideTabs.localPosition;
        }

        public void ResetAnimation()
        {
            barAnimation.Reset();
        }

        public bool IsBarMoving()
        {
            return barAnimation.IsPlaying;
        }

        public bool IsBarOpen()
        {
            return barAnimation.IsOpen;
        }

        /// <summary>
        /// Hands the target x and the duration to the sidebar animation. IsBarMoving and IsBarOpen
        /// report that animation's state.
        /// </summary>
        public void OnAnimationPlay(float posX, float duration)
        {
            barAnimation.Play_X(posX, duration);
        }

        /// <summary>
        /// Clears the group first. Then, for each tab, it turns off the helper's active look,
        /// resets the image alpha to 1 and sets isOn false on that tab's Toggle.
        /// </summary>
        public void ResetToggles()
        {
			m_toggleGroup.SetAllTogglesOff();
            for (int i = 0; i < m_toggles.Length; i++)
			{
				m_toggles[i].ShowActive(false);
				Image img = m_toggles[i].gameObject.GetComponent<Image>();
				if (null != img)
				{
					SetImageAlpha(img, 1.0f);
				}
				Toggle _toggle = m_toggles[i].gameObject.GetComponent<Toggle>();
				_toggle.isOn = false;
			}
		}

		/// <summary>
		/// Resets only the alpha. Toggle states and active looks stay as they are.
		/// </summary>
		public void ResetTogglesImage()
		{
			for (int i = 0; i < m_toggles.Length; i++)
			{
				Image img = m_toggles[i].gameObject.GetComponent<Image>();
				if (null != img)
				{
					SetImageAlpha(img, 1.0f);
				}
			}
		}

		public void SetAllTogglesInteractable(bool isOn)
		{
			m_trailsPageToggle.interactable = isOn;
		}

		/// <summary>
		/// Color is a struct, so the whole value is rebuilt and assigned again. RGB is kept and
		/// only alpha is replaced.
		/// </summary>
		private void SetImageAlpha(Image image, float value)
		{
			image.color = new Color(image.color.r, image.color.g, image.color.b, value);
		}

        /// <summary>
        /// The m_IsShowing check stops a second click from restarting an effect that is already
        /// playing. Interaction is turned off before ShowEffect and turned back on by the callback
        /// registered with RegisterCb. The other three tab handlers follow the same pattern.
        /// </summary>
        public void OnTrailsPageTabClick()
        {
            if (m_trailsPageToggle.isOn && !m_trailsTabEffect.m_IsShowing)
            {
                SetPageTogglesInteractable(false);

                m_trailsTabEffect.ShowEffect();
                m_trailsTabEffect.RegisterCb(() =>
                {
                    SetPageTogglesInteractable(true);
                });
            }
        }

        public void OnWheelsPageTabClick()
        {
            if (m_wheelsPageToggle.isOn && !m_wheelsTabEffect.m_IsShowing)
            {
                SetPageTogglesInteractable(false);

                m_wheelsTabEffect.ShowEffect();
                m_wheelsTabEffect.RegisterCb(() =>
                {
                    SetPageTogglesInteractable(true);
                });
            }
        }

        public void OnToppersPageTabClick()
        {
            if (m_toppersPageToggle.isOn && !m_toppersTabEffect.m_IsShowing)
            {
                SetPageTogglesInteractable(false);

                m_toppersTabEffect.ShowEffect();
                m_toppersTabEffect.RegisterCb(() =>
                {
                    SetPageTogglesInteractable(true);
                });
            }
        }

        public void OnExplosionsPageTabClick()
        {
            if (m_explosionsPageToggle.isOn && !m_explosionsTabEffect.m_IsShowing)
            {
                SetPageTogglesInteractable(false);

                m_explosionsTabEffect.ShowEffect();
                m_explosionsTabEffect.RegisterCb(() =>
                {
                    SetPageTogglesInteractable(true);
                });
            }
        }

        public void SetAllPagesActive(bool active)
        {
            m_trailsPage.SetActive(active);
            m_wheelsPage.SetActive(active);
            m_toppersPage.SetActive(active);
            m_explosionsPage.SetActive(active);
        }

        public void SetTrailsPageActive(bool active)
        {
            m_trailsPage.SetActive(active);
        }

        public void SetWheelsPageActive(bool active)
        {
            m_wheelsPage.SetActive(active);
        }

        public void SetToppersPageActive(bool active)
        {
            m_toppersPage.SetActive(active);
        }

        public void SetExplosionsPageActive(bool active)
        {
            m_explosionsPage.SetActive(active);
        }

		private void SetPageTogglesInteractable(bool p_interactable)
		{
			m_trailsPageToggle.interactable = p_interactable;
		}

        public void SetCloseButtonActive(bool active)
        {
            m_closeBtn.SetActive(active);
        }

        public void AddDropDownOptions(List<string> options)
        {
            m_dropDown.ClearOptions();
            m_dropDown.AddOptions(options);
        }

        /// <summary>
        /// The selected option index is the event payload. Choosing the third option, for example,
        /// sends 2.
        /// </summary>
        private void OnShowTypeValueChange(Dropdown dropdownList)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.GARAGE_EQUIP_SHOW_TYPE_CHANGE, dropdownList.value);
        }

        /// <summary>
        /// Setting Dropdown.value to a new index fires onValueChanged. So once Initial has run,
        /// this also sends the event and plays the sound.
        /// </summary>
        public void SetDropDownValue(int showType)
        {
            m_dropDown.value = showType;
        }

        public void SetItemNameText(string text)
        {
            m_itemNameText.text = GarageService.UppercaseFirst(text);
        }

        public void SetItemNameActive(bool active)
        {
            m_itemName.SetActive(active);
        }

        public void SetItemNamePos(Vector2 pos)
        {
            m_itemName.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        /// <summary>
        /// distance is the gap between the banner's local x and its anchored x, and it is added so
        /// that a target given in anchored terms becomes a local target for the islocal move.
        /// Example: local 120 and anchored 20 give a distance of 100, so posX 50 becomes local 150.
        /// The tween is named "trailname", so it can be found by that name.
        /// </summary>
        public void PlayItemNameTweening(float posX, float duration)
        {
            var distance = Mathf.Abs(m_itemName.transform.localPosition.x - m_itemName.GetComponent<RectTransform>().anchoredPosition.x);
            posX += distance;
            var iTweenArgs = new System.Collections.Hashtable();
            iTweenArgs.Add("x", posX);
            iTweenArgs.Add("time", duration);
            iTweenArgs.Add("islocal", true);
            iTweenArgs.Add("name", "trailname");
            iTween.MoveTo(m_itemName, iTweenArgs);
        }

        /// <summary>
        /// Returns the width the current string needs, not the width of the text rect.
        /// </summary>
        public float GetItemNameExactlyLength()
        {
            return m_itemNameText.preferredWidth;
        }

        /// <summary>
        /// Changes only x and keeps the current anchored y.
        /// </summary>
        public void SetItemNameIconPosX(float posX)
        {
            m_itemNameIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, m_itemNameIcon.GetComponent<RectTransform>().anchoredPosition.y);
        }

        public void SetItemNameIcon(string spriteName)
        {
            Services.Get<ResourceManager>().LoadSprite(spriteName, "GarageIconAtlas", m_itemNameIcon, "ui_garage");
        }

        public void SetBuyPriceText(string text)
        {
            m_buyPriceText.text = text;
        }

        public void SetBuyButtonActive(bool active)
        {
            m_buyBtn.SetActive(active);
        }

        public void SetActivateButtonActive(bool active)
        {
            m_activateBtn.SetActive(active);
        }

        public void SetInUseImageActive(bool active)
        {
            m_inUseImage.SetActive(active);
        }

        public void SetPageTitleText(string text)
        {
            m_pageTitleText.text = text;
        }

        public void SetRightDarkBg(bool active)
        {
            m_rightDarkBg.SetActive(active);
        }

        /// <summary>
        /// The in-use image is switched along with the two buttons.
        /// </summary>
        public void SetAllButtonsActive(bool active)
        {
            m_buyBtn.SetActive(active);
            m_inUseImage.SetActive(active);
            m_activateBtn.SetActive(active);
        }
    }

    /// <summary>
    /// Holds the delegate types passed to the views' Preload and transition methods.
    /// </summary>
    public class IViewDelegates
    {
        public delegate void OnPreloaded();
        public delegate void TransitionDone();
    }
}
