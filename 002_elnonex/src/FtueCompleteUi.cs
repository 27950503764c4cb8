/*
 * Runs the popup shown after the first-time tutorial. On start, the title and a highlight along
 * the window edge are reset, then animated 0.2 s later. The OK button plays its own effect and
 * then swaps this popup for a reward popup of FTUE_BILL_AMOUNT bills. Collecting there destroys
 * the tutorial's explosion and teleport objects, opens the bill-collect popup with the player's
 * car, and sends the achievement-list event 3 s later.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script shows the popup window when the first-time tutorial is completed.
/// The popup window plays its title and edge effects and grants the tutorial bill reward.
/// </summary>
public class FtueCompleteUi : MonoBehaviour
{
    /// <summary>
    /// The same amount is passed to the reward popup and to the bill-collect popup, so the two
    /// always agree.
    /// </summary>
    const int FTUE_BILL_AMOUNT = 70;

    #pragma warning disable 0649 //Disable warnings as a lot of fields are grabbed from the editor

    [SerializeField] ScBtnEffect m_btnEffect;
    [SerializeField] TextMeshProUGUI m_titleTextEffect;
    [SerializeField] Image m_windowEdgeEffect;

    [SerializeField] RectTransform m_contents;

	#pragma warning restore 0649 //Enable warnings now that grabbing from the editor is done.

    /// <summary>
    /// This method is called after all Awake methods of the scene finishes.
    /// Resets the effects and plays them after a short delay.
    /// </summary>
    private void Start()
    {
        ResetEffects();
        Services.Get<TimerManager>().Schedule(0.2f, delegate (Timer timer) {
            ShowTitleEffect();
            ShowWindowEdgeEffect();
        });
    }

    /// <summary>
    /// Click on the OK button.
    /// </summary>
    public void OnOkBtnClick()
    {
        // While the button effect is already showing, further clicks are ignored, so the callback
        // is never registered twice.
        if(!m_btnEffect.m_IsShowing)
        {
            // Registered before ShowEffect is called. The callback restores the normal joystick
            // visual, logs the completion step, opens the reward popup and closes this one.
            m_btnEffect.RegisterCb(delegate()
            {
                Services.Get<MainGameDataManager>().JoyStickVisualTypeValue = ri.Joystick.JoyStickVisualType.Normal;
                Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.COMPLETE_AWARD);
                // The reward popup's collect callback runs OnCollectBill and then closes the
                // reward window it was handed.
                ManagerComponent<PopupManager>.Instance.ShowRewardUI(string.Empty, AchievementListRequest.TrainingMedal.NONE, FTUE_BILL_AMOUNT, false, LocalizationManager.Localize(428), LocalizationManager.Localize(429), delegate(GameObject gameObject) {
                        OnCollectBill();

                        ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
                    });
                
                ManagerComponent<PopupManager>.Instance.CloseWindow(this.gameObject);
            });
            
            m_btnEffect.ShowEffect();
        }
    }
        
    private void ResetEffects()
    {
        // Starting state for the edge sweep: at the content's left edge (x = -width/2) and fully
        // transparent, with the title at normal size and opaque.
        float leftEdgeXPos = -m_contents.rect.width * 0.5f;
        float rightEdgeXPos = m_contents.rect.width * 0.5f;

        m_windowEdgeEffect.transform.localPosition = new Vector3(leftEdgeXPos, 
            m_windowEdgeEffect.transform.localPosition.y, 
            m_windowEdgeEffect.transform.localPosition.z);
        m_windowEdgeEffect.color = new Color (1f, 1f, 1f, 0f);
        m_titleTextEffect.transform.localScale = Vector3.one;
        m_titleTextEffect.color = new Color(1f, 1f, 1f, 1f);
    }

    private void ShowWindowEdgeEffect()
    {
        float leftEdgeXPos = -m_contents.rect.width * 0.5f;
        float rightEdgeXPos = m_contents.rect.width * 0.5f;

        RiLinearTweener transparencyTweenerStart;
        RiLinearTweener positionTweener;
        RiLinearTweener transparencyEndTweener;
        // Three tweeners: alpha 0 to 1, x from the left edge to the right edge, and alpha 1 to 0.
        // For a content width of 600, x moves from -300 to 300. None of them is stored after being
        // created.
        transparencyTweenerStart = new RiLinearTweener(
            0, 1, 0.2f, 0, delegate(float p_val)
        {
            m_windowEdgeEffect.color = new Color (m_windowEdgeEffect.color.r, m_windowEdgeEffect.color.g, m_windowEdgeEffect.color.b, p_val);
        }
        );
        positionTweener = new RiLinearTweener(
            leftEdgeXPos, rightEdgeXPos, 0.8f, 0.18f, delegate(float p_val)
        {
            m_windowEdgeEffect.transform.localPosition = new Vector3(p_val, 
                m_windowEdgeEffect.transform.localPosition.y, 
                m_windowEdgeEffect.transform.localPosition.z);
        }
        );
        transparencyEndTweener = new RiLinearTweener(
            1, 0, 0.2f, 1, delegate(float p_val)
        {
            m_windowEdgeEffect.color = new Color (m_windowEdgeEffect.color.r, m_windowEdgeEffect.color.g, m_windowEdgeEffect.color.b, p_val);
        }
        );
    }

    private void ShowTitleEffect()
    {
        RiLinearTweener scaleTweener;

        scaleTweener = new RiLinearTweener(
            1, 0, 0.4f, 0, delegate(float p_val)
            {
                // The tween value p runs from 1 to 0, so scale is 2 - p and grows from 1 to 2
                // while alpha falls with p. At p = 0.5 the title is 1.5 times its size at half
                // opacity.
                m_titleTextEffect.transform.localScale = new Vector3(1 + (1 - p_val), 1 + (1 - p_val), 1 + (1 - p_val));
                m_titleTextEffect.color = new Color (m_titleTextEffect.color.r, m_titleTextEffect.color.g, m_titleTextEffect.color.b, p_val);
            }
            );
    }
    
    private void OnCollectBill()
    {
        // clear up 
        Services.Get<MainGameDataManager>().DestroyFTUEExplosion();
        // The tutorial-only scene objects are destroyed before the bill-collect popup is loaded.
        Services.Get<MainGameDataManager>().DestroyFTUETeleport();

        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueBillCollectUI>("Assets/Bundles/UIPrefabs/Popup/FtueBillCollectUI.prefab", 
            delegate(FtueBillCollectUI p_popup) {
                // Once loaded, the popup receives the player's car transform and the bill amount.
                p_popup.GetBillWithAmount(Services.Get<MainGameDataManager>().MyBulletCar.transform, FTUE_BILL_AMOUNT);
            }, false, "ui_prefabs");
        // The achievement-list event follows 3 s later rather than right away.
        Services.Get<TimerManager>().Schedule(3f, OnCollectBillFinished);
    }

    private void OnCollectBillFinished(Timer timer)
    {
        // The event is sent with no data.
        Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_ACHIEVEMENT_LIST_HANDLER, null);
    }
}
