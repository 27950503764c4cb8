/*
 * Implements the car upgrade screen as an IView whose transitions only show or hide it through
 * MainUiManager, with TransitionOut also returning the floating card buttons to the left panel and
 * hiding them. Initial reads the canvas width, widens the left panel to match and scales the card
 * slots and buttons. Controllers then toggle per-slot indicators by slot index, attach SkillCard
 * data to buttons, and build stat rows and info items from templates. Geometry getters report the
 * positions and sizes of the use button and the stats panel, and the offset from each one's pivot
 * to its centre.
 */
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
    public class CarUpgradeUIView : MonoBehaviour, IView
    {
        public const string UI_PREFAB_PATH = "converted/CarUpgradeUI.prefab";
        /// <summary>
        /// Scale applied to the card slots; Initial sets it from the canvas width, from about 0.68
        /// at 2048 wide up to 1.0 at 2730 and above.
        /// </summary>
        public float cardScale = 1.0f;

        public Transform CardButtonsPanelTransform
        {
            get
            {
                return m_cardButtonsPanelTransform;
            }
        }

        public Transform SkillCollectionBannerTransform
        {
            get
            {
                return m_skillCollectionBannerTransform;
            }
        }

        public Transform CollectionPanelTransform
        {
            get
            {
                return m_collectionPanelTransform;
            }
        }

        public Transform[] SkillCardSlotTransforms
        {
            get
            {
                return m_skillCardSlotTransforms;
            }
        }

        [SerializeField]
        private RectTransform m_leftPanelTransform;
        [SerializeField]
        private RectTransform m_rightPanelTransform;

        [SerializeField]
        private Transform m_collectionPanelTransform;
        [SerializeField]
        private Transform m_cardButtonsPanelTransform;
        [SerializeField]
        private Transform m_skillCollectionBannerTransform;
        [SerializeField]
        private Button m_upgradeButton;
        [SerializeField]
        private Text m_upgradeCostText;
        [SerializeField]
        private Image m_upgradeCostCurrecyImage;

        [SerializeField]
        private Button m_infoButton;
        [SerializeField]
        private Button m_useButton;
        [SerializeField]
        private Button m_removeButton;
        /// <summary>
        /// Per-slot arrays; the slot setters below index each of them with the same slot number and
        /// ignore any index at or beyond that array's length.
        /// </summary>
        [SerializeField]
        private Transform[] m_skillCardSlotTransforms;
        [SerializeField]
        private GameObject[] m_skillCardLockedSlot;
        [SerializeField]
        private GameObject[] m_addCardText;
        [SerializeField]
        private Image[] m_EmptyCardImage;

        [SerializeField]
        private RIButtonAction m_infoButtonAction;
        [SerializeField]
        private RIButtonAction m_UpgradeButtonAction;

        [SerializeField]
        private RIButtonAction m_removeButtonAction;

        [Header("Skill Card Detail Info Panel")]
        [SerializeField]
        private GameObject m_skillCardInfoPanel;

        [SerializeField]
        private SkillCardDeatailInfo m_skillCardDetailInfo;

        [Header("Skill Stat")]
        [SerializeField]
        private GameObject SkillStatTemplate;
        [SerializeField]
        private Transform SkillStatsGrid;

        [Header("Skill Stat Popup")]
        [SerializeField]
        private GameObject m_physicStatsPopup;
        [SerializeField]
        private Transform m_physicStatsGrid; 
        [SerializeField]
        private GameObject m_skillInfoItemTemplate;

        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private ScrollRect m_scrollView;

        /// <summary>
        /// Hides the view at once through TransitionOut, which also parks the card buttons, then
        /// reports completion synchronously.
        /// </summary>
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            //avoide player going to see this UI after loading.
            TransitionOut(null);
            if (callback != null)
                callback();
        }

        /// <summary>
        /// These IView members do nothing here; showing and hiding happen in the Transition
        /// methods.
        /// </summary>
        public void Show()
        {
        }

        public void Close()
        {
        }

        public void Destroy()
        {
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(this.transform);
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Parks and hides the card buttons before hiding the view so they are not left attached to
        /// a card; TransitionBackOut hides without this step.
        /// </summary>
        public void TransitionOut(IViewDelegates.TransitionDone callback)
        {
            ResetButtons();
            MainUiManager.Instance.HideUI(this.transform);
            if (callback != null)
                callback();
        }

        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(this.transform);
            if (callback != null)
                callback();
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.HideUI(this.transform);
            if (callback != null)
                callback();
        }

        public void Initial()
        {
            // Maps canvas width onto left panel width linearly: 2048 gives delta 0 and width 1250,
            // and 2730 gives delta 1 and width 1840, with wider canvases clamped to 2730. Narrower
            // canvases are not clamped: 1700 gives delta -0.510, width 949 and cardScale 0.516.
            float width = MainUiManager.Instance.UiCanvas.sizeDelta.x;
            if (width > 2730.0f)
            {
                width = 2730.0f;
            }

            float delta = (width - 2048) / 682.0f;
            float lpWidth = 1250 + 590 * delta;
            // cardScale is the left panel width relative to its 1840 maximum, so the slots shrink
            // in proportion with the panel.
            cardScale = lpWidth / 1840.0f;

            m_leftPanelTransform.sizeDelta = new Vector2(lpWidth, m_leftPanelTransform.sizeDelta.y);
            for (int i = 0; i < m_skillCardSlotTransforms.Length; ++i)
            {
                m_skillCardSlotTransforms[i].localScale = new Vector3(cardScale, cardScale, 1.0f);
            }
            // The buttons panel is 1.6 times the card scale; GetUseButtonSizeDelta multiplies by
            // 1.6 again on top of this.
            m_cardButtonsPanelTransform.localScale = new Vector3(1.6f * cardScale, 1.6f * cardScale, 1.0f);
        }

        /// <summary>
        /// Moves the buttons panel onto a card at the parent's origin and the given scale; its
        /// active state is left as it is, so after ResetButtons the panel stays hidden until a
        /// caller activates it.
        /// </summary>
        public void SetCardButtonsPanelParent(Transform parent, Vector3 scale)
        {
            if (m_cardButtonsPanelTransform != null)
            {
                m_cardButtonsPanelTransform.SetParent(parent);
                m_cardButtonsPanelTransform.localPosition = Vector3.zero;
                m_cardButtonsPanelTransform.localScale = scale;
            }
        }

        /// <summary>
        /// Returns the panel to the left panel, keeping its world placement, and hides it; the next
        /// SetCardButtonsPanelParent sets position and scale again.
        /// </summary>
        public void ResetButtons()
        {
            if (m_cardButtonsPanelTransform != null)
            {
                m_cardButtonsPanelTransform.SetParent(m_leftPanelTransform);
                m_cardButtonsPanelTransform.gameObject.SetActive(false);
            }
        }

        public void SetUpgradeButtonActive(bool active)
        {
            if (m_upgradeButton != null)
            {
                m_upgradeButton.gameObject.SetActive(active);
            }
        }

        public void SetInfoButtonActive(bool active)
        {
            if (m_infoButton != null)
            {
                m_infoButton.gameObject.SetActive(active);
            }
        }

        public void SetUseButtonActive(bool active)
        {
            if (m_useButton != null)
            {
                m_useButton.gameObject.SetActive(active);
            }
        }

        public void SetUseAndRemoveButtonPos(Vector2 pos)
        {
            if (m_useButton != null)
            {
                ((RectTransform)m_useButton.transform).anchoredPosition = pos;
            }
            if (m_removeButton != null)
            {
                ((RectTransform)m_removeButton.transform).anchoredPosition = pos;
            }
        }

        public void SetRemoveButtonActive(bool active)
        {
            if (m_removeButton != null)
            {
                m_removeButton.gameObject.SetActive(active);
            }
        }

        public void SetLockedSlotActive(int index, bool active)
        {
            if (m_skillCardLockedSlot != null && m_skillCardLockedSlot.Length > index)
            {
                m_skillCardLockedSlot[index].SetActive(active);
            }
        }

        public void SetAddCardTextActive(int index, bool active)
        {
            if (m_addCardText != null && m_addCardText.Length > index)
            {
                m_addCardText[index].SetActive(active);
            }
        }

        public void SetEmptyCardActive(int index, bool active)
        {
            if (m_EmptyCardImage != null && m_EmptyCardImage.Length > index)
            {
                m_EmptyCardImage[index].enabled = active;
            }
        }

        /// <summary>
        /// Stores the slot's own index as its button's event data so a click reports which slot was
        /// pressed; slots without an RIButtonAction are left alone.
        /// </summary>
        public void SetSlotActionData(int index)
        {
            if (m_skillCardSlotTransforms != null && m_skillCardSlotTransforms.Length > index)
            {
                RIButtonAction action = m_skillCardSlotTransforms[index].GetComponent<RIButtonAction>();
                if (action != null)
                {
                    action.EventData = index;
                }
            }
        }

        public bool GetSkillCardDetailPanelActive()
        {
            if (m_skillCardInfoPanel != null)
            {
                return m_skillCardInfoPanel.activeSelf;
            }
            return false;
        }

        public void SetSkillCardInfoPanel(bool active)
        {
            m_skillCardInfoPanel.SetActive(active);
        }

        /// <summary>
        /// The info and upgrade buttons both carry the same card, so either action works on the
        /// card whose info is shown.
        /// </summary>
        public void SetInfoButtonEventData(SkillCard card)
        {
            if (m_infoButtonAction != null)
            {
                m_infoButtonAction.EventData = card;
            }
            if (m_UpgradeButtonAction != null)
            {
                m_UpgradeButtonAction.EventData = card;
            }
        }

        public void SetRemoveButtonEventData(SkillCard card)
        {
            if (m_removeButtonAction != null)
            {
                m_removeButtonAction.EventData = card;
            }
        }

        public void SetCardInInfo(SingleCarDataRoot data, bool isNeedUseButton)
        {
            m_skillCardDetailInfo.SetCardInInfo(data, isNeedUseButton);
        }

        /// <summary>
        /// The copy is activated in case the template is inactive, and because SetParent keeps
        /// world scale by default, local scale is reset to one to undo the grid's scaling. Without
        /// a SkillStats component the error is logged and null is returned.
        /// </summary>
        public SkillStats CreateSkillStat(string skillName, float baseValue, float addValue, float min, float max)
        {
            var go = GameObject.Instantiate(SkillStatTemplate);
            go.SetActive(true);
            go.transform.SetParent(SkillStatsGrid);
            go.transform.localScale = Vector3.one;

            SkillStats skillState = go.GetComponent<SkillStats>();
            if (skillState == null)
            {
                Debug.LogError("Can't find SkillStats component.");
                return null;
            }

            skillState.SetData(skillName, baseValue, addValue, min, max);
            return skillState;
        }

        /// <summary>
        /// Shows the next level's cost, widens the text box to the text's preferred width, then
        /// picks the currency icon by cost type; an unknown type keeps the previous icon, and a
        /// null info or text leaves everything unchanged.
        /// </summary>
        public void SetUpgradeButtonInfo(SkillCardSingleData m_nextLevelDataInfo)
        {
            if (m_upgradeCostText != null && m_nextLevelDataInfo != null)
            {
                m_upgradeCostText.text = m_nextLevelDataInfo.upgrade_cost.ToString();
                var rect = m_upgradeCostText.GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(m_upgradeCostText.preferredWidth, rect.sizeDelta.y);

                //update icon
                if (m_nextLevelDataInfo.upgrade_cost_type =="hard_currency")
                {
                    Services.Get<ResourceManager>().LoadSprite("Currency_Gold", "CommonUINewAtlas", m_upgradeCostCurrecyImage, "atlas_common", false);
                }
                else if (m_nextLevelDataInfo.upgrade_cost_type == "soft_currency")
                {
                    Services.Get<ResourceManager>().LoadSprite("Currnecy_Silvers", "CommonUINewAtlas", m_upgradeCostCurrecyImage, "atlas_common", false);
                }
                else if (m_nextLevelDataInfo.upgrade_cost_type == "parts_currency")
                {
                    Services.Get<ResourceManager>().LoadSprite("Currency_Parts", "CommonUINewAtlas", m_upgradeCostCurrecyImage, "atlas_common", false);
                }
            }
        }

        /// <summary>
        /// Shifts only the vertical scroll position by Yvalue, keeping the horizontal part.
        /// </summary>
        public void AddScrollViewNormalizedPosition(float Yvalue)
        {
            m_scrollView.normalizedPosition += new Vector2(0, Yvalue);
        }

        public void SetScrollViewNormalizedPosition(float Yvalue)
        {
            m_scrollView.normalizedPosition = new Vector2(m_scrollView.normalizedPosition.x, Yvalue);
        }

        public float GetScrollViewNormalizedYValue()
        {
            return m_scrollView.normalizedPosition.y;
        }

        public void PlayUIAnimation(string animState)
        {
            if (m_animator != null)
            {
                // Starts the state on layer 0 from normalized time 0, so it restarts even if it is
                // already playing.
                m_animator.Play(animState, 0, 0);
            }
        }

        public void EnableScrollView(bool enable)
        {
            if (m_scrollView != null)
            {
                m_scrollView.enabled = enable;
            }
        }

        public Vector3 GetUseButtonPosition()
        {
            return m_useButton.transform.position;
        }


        /// <summary>
        /// Scales the button's own size by the panel's scale and a further 1.6: with the panel at
        /// Initial's 1.6 on a 2730-wide canvas, a 100x50 button reports 256x128.
        /// </summary>
        public Vector2 GetUseButtonSizeDelta()
        {
            Vector2 btnDelta = ((RectTransform)(m_useButton.transform)).sizeDelta;
            btnDelta.x *= m_cardButtonsPanelTransform.localScale.x * 1.6f;
            btnDelta.y *= m_cardButtonsPanelTransform.localScale.y * 1.6f;
            return btnDelta;
        }

        /// <summary>
        /// Offset from the pivot to the rect centre, in the scaled size units: a pivot of (0, 0.5)
        /// on a 256x128 size gives (128, 0). The Vector3 built here is stored in a Vector2,
        /// dropping z, and returned with z 0.
        /// </summary>
        public Vector3 GetUseButtonBias()
        {
            Vector2 pivot = ((RectTransform)(m_useButton.transform)).pivot;
            Vector2 pivot_bias = new Vector3(0.5f - pivot.x, 0.5f - pivot.y);
            pivot_bias.x *= GetUseButtonSizeDelta().x;
            pivot_bias.y *= GetUseButtonSizeDelta().y;
            return pivot_bias;
        }

        public Vector3 GetStatsPosition()
        {
            return m_rightPanelTransform.position;
        }

        public Vector2 GetStatsSizeDelta()
        {
            return m_rightPanelTransform.sizeDelta;
        }

        /// <summary>
        /// Same pivot-to-centre offset as GetUseButtonBias, but taken from the right panel's
        /// unscaled sizeDelta.
        /// </summary>
        public Vector3 GetStatsBias()
        {
            Vector2 pivot = m_rightPanelTransform.pivot;
            Vector2 pivot_bias = new Vector3(0.5f - pivot.x, 0.5f - pivot.y);
            pivot_bias.x *= GetStatsSizeDelta().x;
            pivot_bias.y *= GetStatsSizeDelta().y;
            return pivot_bias;
        }

        public bool GetPhysicInfoPanelActive()
        {
            if (m_physicStatsPopup != null)
            {
                return m_physicStatsPopup.activeSelf;
            }

            return false;
        }

        public void ShowStatsPopup(bool show)
        {
            if (null != m_physicStatsPopup)
            {
                m_physicStatsPopup.SetActive(show);
            }
        }

        /// <summary>
        /// Like CreateSkillStat, but also zeroes the local position and returns null without
        /// logging when the copy has no SkillInfoItem.
        /// </summary>
        public SkillInfoItem CreateSkillInfoItem()
        {
            GameObject go = GameObject.Instantiate(m_skillInfoItemTemplate);
            go.SetActive(true);
            go.transform.SetParent(m_physicStatsGrid);         
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            SkillInfoItem item = go.GetComponent<SkillInfoItem>();
            return item;

        }

        /// <summary>
        /// Sets the grid width to 800 per item plus 800 and its height delta to 0; three items give
        /// 3200.
        /// </summary>
        public void SetPhysicPopupViewSize(int itemCount)
        {
            if (null != m_physicStatsGrid)
            {
                (m_physicStatsGrid as RectTransform).sizeDelta = new Vector2((itemCount*800) +800, 0);
            }
        }

    }
}
