/*
 * Drives one lobby chest slot's visuals. SetChestState picks which child group is visible for each
 * ChestState, and the other setters fill in texts, the cost icon, the highlight and the chest
 * sprite. SetChestId gives the same id to all three slot buttons. PlayAnimation moves the chest
 * image along a quadratic Bezier curve from a start point, past a control point, to an end point;
 * iTween supplies the progress value and calls OnTweenUpdate by name on each frame.
 */
using System.Collections;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.Chest
{
public class LobbyChestSlotView : MonoBehaviour
{
    /// <summary>
    /// The chest image is the object that PlayAnimation moves. Only the Empty state hides it, and
    /// only SetChestImage or SetChestImageActive(true) shows it again.
    /// </summary>
    [SerializeField]
    private Image m_imageChest;

    [Header("Empty Chest")]
    [SerializeField]
    private GameObject m_emptyParent;

    [Header("Locked Chest")]
    [SerializeField]
    private GameObject m_normalParent;

    [SerializeField]
    private Text m_takeTimeText;

    [Header("Unlocking Chest")]
    [SerializeField]
    private GameObject m_countdownParent;

    /// <summary>
    /// Shown only in the Unlocking state, together with the countdown group.
    /// </summary>
    [SerializeField]
    private GameObject m_countdownOpenNowText;
    
    [SerializeField]
    private Text m_countdownText;

    [SerializeField]
    private IconWithText m_instantUnlockIconWithText;

    [Header("Unlocked Chest")]
    [SerializeField]
    private GameObject m_openParent;

    [SerializeField]
    private GameObject m_highlight;

    [Header("Button")]
    [SerializeField]
    private RIButtonAction m_claimChestButtonAction;

    [SerializeField]
    private RIButtonAction m_unlockChestButtonAction;

    [SerializeField]
    private RIButtonAction m_instantUnlockChestButtonAction;

    [Header("Animation")]
    [SerializeField]
    private Animator m_chestAnimator;

    [SerializeField]
    private Transform m_startTransform;

    [SerializeField]
    private Transform m_bezierTransform;

    [SerializeField]
    private Transform m_endTransform;

    /// <summary>
    /// Length of the Bezier move in seconds, passed to iTween as "time".
    /// </summary>
    [SerializeField]
    private float m_duration = 0.75f;

    /// <summary>
    /// All three buttons carry the same id, so whichever one is pressed reports this slot.
    /// </summary>
    public void SetChestId(int id)
    {
        m_claimChestButtonAction.EventData = id;
		m_unlockChestButtonAction.EventData = id;
		m_instantUnlockChestButtonAction.EventData = id;
	}

    /// <summary>
    /// A state not listed in the switch leaves every group as it was.
    /// </summary>
    public void SetChestState(ChestState state)
    {
        switch (state)
        {
            case ChestState.Empty:
                SetEmptyState();
                break;
            case ChestState.Locked:
                SetLockedState();
                break;
            case ChestState.Unlocking:
                SetUnlockingState();
                break;
            case ChestState.Open:
                SetOpenState();
                break;
        }
    }

    /// <summary>
    /// No other state turns the chest image back on, so a slot that leaves Empty needs
    /// SetChestImage or SetChestImageActive(true).
    /// </summary>
    private void SetEmptyState()
    {
        m_emptyParent.SetActive(true);
        m_normalParent.SetActive(false);
        m_countdownParent.SetActive(false);
        m_countdownOpenNowText.SetActive(false);
        m_openParent.SetActive(false);
        SetChestImageActive(false);
    }

    private void SetLockedState()
    {
        m_emptyParent.SetActive(false);
        m_normalParent.SetActive(true);
        m_countdownParent.SetActive(false);
        m_countdownOpenNowText.SetActive(false);
        m_openParent.SetActive(false);
    }

    /// <summary>
    /// Each state turns on exactly one parent group. Unlocking also shows the open-now text.
    /// </summary>
    private void SetUnlockingState()
    {
        m_emptyParent.SetActive(false);
        m_normalParent.SetActive(false);
        m_countdownParent.SetActive(true);
        m_countdownOpenNowText.SetActive(true);
        m_openParent.SetActive(false);
    }

    private void SetOpenState()
    {
        m_emptyParent.SetActive(false);
        m_normalParent.SetActive(false);
        m_countdownParent.SetActive(false);
        m_countdownOpenNowText.SetActive(false);
        m_openParent.SetActive(true);
    }

    public void SetTakeTimeText(string text)
    {
        m_takeTimeText.text = text;
    }

    public void SetInstantUnlockCostType(IAPSettings.EItemType type)
    {
        m_instantUnlockIconWithText.SetIconSprite(type);
    }

    public void SetInstantUnlockCostText(string text)
    {
        m_instantUnlockIconWithText.SetText(text);
    }

    public void SetHighLightActive(bool active)
    {
        m_highlight.SetActive(active);
    }

	public Transform GetChestImageTransform()
	{
		return m_imageChest.transform;
	}

	public Sprite GetChestImage()
	{
		return m_imageChest.sprite;
	}

    public void SetChestImageActive(bool active)
    {
        m_imageChest.gameObject.SetActive(active);
    }

    public void SetChestImage(Sprite sprite)
    {
        m_imageChest.sprite = sprite;
        SetChestImageActive(true);
    }

    /// <summary>
    /// The countdown text is checked for null, so a slot without one ignores this call. The other
    /// setters have no such check.
    /// </summary>
    public void SetRemainTime(string text)
    {
        if (null != m_countdownText)
        {
            m_countdownText.text = text;
        }
    }

    /// <summary>
    /// The "Play" trigger is set and the image is moved to the start point before the tween begins,
    /// so the first frame does not jump from its old position. ValueTo runs a value from 0 to 1
    /// over m_duration and sends each value to the method named in "onupdate". That method must
    /// stay public and keep the name OnTweenUpdate.
    /// </summary>
    public void PlayAnimation()
    {
        m_chestAnimator.SetTrigger("Play");

        m_imageChest.transform.position = m_startTransform.position;

        var args = new Hashtable();
        args.Add("from", 0);
        args.Add("to", 1);
        args.Add("time", m_duration);
        args.Add("onupdate", "OnTweenUpdate");
        iTween.ValueTo(gameObject, args);
    }

    /// <summary>
    /// Quadratic Bezier: (1-t)²·P0 + 2(1-t)t·P1 + t²·P2. For example, t = 0.5 gives 0.25·P0 +
    /// 0.5·P1 + 0.25·P2. The three positions are read again on each call, so moving a marker
    /// changes the curve while the tween runs.
    /// </summary>
    public void OnTweenUpdate(float t)
    {
        var P0 = m_startTransform.position;
        var P1 = m_bezierTransform.position;
        var P2 = m_endTransform.position;
        var c = 1 - t;

        m_imageChest.transform.position = c * c * P0 + 2 * c * t * P1 + t * t * P2;
    }
}
}
