/*
 * Plays a streak reward sequence over a horizontal strip of slots, using chained iTween value
 * tweens. StreakView caches each serialized slot's RectTransforms and CanvasGroups, and
 * StreakAnimation builds the views in Awake. PlayOpenAnimation lays out the slots, and then each
 * tween's oncomplete names the next step: fade in the complete marker, fly the reward to a coin
 * target, slide the strip one slot, and fade in the next unlock marker. Every callback reaches the
 * views through m_currentStreak.
 */
using UnityEngine;
using System;
using System.Collections;
using ELNONEX.Utils;
using ELNONEX.UI;
using ELNONEX.Event;

/// <summary>
/// Marked Serializable so it can be edited inline in m_streakElements. Both marker objects need a
/// RectTransform and a CanvasGroup, because StreakView fetches both.
/// </summary>
[Serializable]
public class StreakElements
{
    public GameObject UnlockGameObject;
    public GameObject CompleteGameObject;
    public CanvasGroup RewardParentCanvasGroup;
}

public class StreakView
{
    RectTransform _unlockRectTransform;
    CanvasGroup _unlockCanvasGroup;

    RectTransform _completeRectTransform;
    CanvasGroup _completeCanvasGroup;

    RectTransform _rewardParentRectTransform;
    CanvasGroup _rewardParentCanvasGroup;

    public StreakView(StreakElements elements)
    {
        _unlockRectTransform = elements.UnlockGameObject.GetComponent<RectTransform>();
        _unlockCanvasGroup = elements.UnlockGameObject.GetComponent<CanvasGroup>();

        _completeRectTransform = elements.CompleteGameObject.GetComponent<RectTransform>();
        _completeCanvasGroup = elements.CompleteGameObject.GetComponent<CanvasGroup>();

        // The reward parent is given as a CanvasGroup, so its RectTransform comes from the same
        // GameObject.
        _rewardParentRectTransform = elements.RewardParentCanvasGroup.GetComponent<RectTransform>();
        _rewardParentCanvasGroup = elements.RewardParentCanvasGroup;
    }

    public void SetUnlockGameObjectActive(bool value)
    {
        _unlockRectTransform.gameObject.SetActive(value);
    }

    public void SetUnlockAlpha(float value)
    {
        _unlockCanvasGroup.alpha = value;
    }



    public void SetCompleteGameObjectActive(bool value)
    {
        _completeRectTransform.gameObject.SetActive(value);
    }

    public void SetCompleteAlpha(float value)
    {
        _completeCanvasGroup.alpha = value;
    }



    public void SetRewardParentActive(bool value)
    {
        _rewardParentRectTransform.gameObject.SetActive(value);
    }

    public void SetRewardParentAlpha(float value)
    {
        _rewardParentCanvasGroup.alpha = value;
    }

    /// <summary>
    /// SetParent with one argument keeps the world position, so the reward does not jump on screen
    /// when it is reparented.
    /// </summary>
    public void SetRewardParent(Transform value)
    {
        _rewardParentRectTransform.SetParent(value);
    }

    public Vector3 GetRewardParentPosition()
    {
        return _rewardParentRectTransform.position;
    }

    public void SetRewardParentPosition(Vector3 value)
    {
        _rewardParentRectTransform.position = value;
    }
}

public class StreakAnimation : MonoBehaviour {

    [SerializeField]
    StreakElements[] m_streakElements;

    [SerializeField]
    GameObject m_coinTarget;

    [SerializeField]
    Transform m_coinParent;

    RectTransform m_transform;
    bool m_isPlaying;
    StreakView[] m_streakViews;
    int m_currentStreak;
    Vector3 m_startPosition;
    Vector3 m_targetPosition;

    const float POSITION_FROM = -2670f;
    /// <summary>
    /// Slot spacing in anchored units. The strip sits at x = -index * ITEM_WIDTH; for example,
    /// index 3 gives about -1144.29.
    /// </summary>
    const float ITEM_WIDTH = 381.4285f;

    void Awake()
    {
        m_transform = GetComponent<RectTransform>();
        m_streakViews = new StreakView[m_streakElements.Length];

        for(int i = 0; i < m_streakViews.Length; i++)
        {
            m_streakViews[i] = new StreakView(m_streakElements[i]);
        }
    }

    /// <summary>
    /// Unity may also call a method with this name in the editor before Awake has built the views;
    /// the null check covers that case.
    /// </summary>
    void Reset()
    {
        if (m_streakViews == null || m_streakViews.Length == 0)
        {
            return;
        }

        for(int i = 0; i < m_streakViews.Length; i++)
        {
            m_streakViews[i].SetCompleteGameObjectActive(false);
            m_streakViews[i].SetUnlockGameObjectActive(false);
            m_streakViews[i].SetRewardParentActive(true);
        }
    }

    /// <summary>
    /// For index n, the unlock marker shows on slots up to n, the complete marker on slots below n,
    /// and rewards on slots from n on. For n = 2, slots 0 and 1 are complete with no rewards, slot
    /// 2 is unlocked with its reward, and later slots are locked.
    /// </summary>
    void Initialize(int currentStreak)
    {
        if (m_streakViews == null || m_streakViews.Length == 0)
        {
            return;
        }
        
        for(int i = 0; i < m_streakViews.Length; i++)
        {                      
            m_streakViews[i].SetUnlockGameObjectActive(i <= currentStreak);
            m_streakViews[i].SetCompleteGameObjectActive(i < currentStreak);
            m_streakViews[i].SetRewardParentActive(i >= currentStreak);
        }        
        
        Vector2 pos = m_transform.anchoredPosition;
        pos.x = -currentStreak * ITEM_WIDTH;
        m_transform.anchoredPosition = pos;
    }

    /// <summary>
    /// A win completes slot currentStreak - 1 and moves on; a loss only fades in the clamped slot's
    /// unlock marker. The index can reach 7, so eight slots are needed.
    /// </summary>
    public void PlayOpenAnimation(int currentStreak, bool isWon)
    {
        if (m_isPlaying)
        {
            return;
        }

        if(isWon)
        {
            currentStreak--;
        }

        m_isPlaying = true;

        // A win at 0 gives -1, which the clamp raises to 0; values above 7 become 7.
        m_currentStreak = Mathf.Clamp(currentStreak, 0, 7);

        Reset();
        Initialize(m_currentStreak);

        if(isWon)
        {         
            PlayFadeInCompleteAnimation();
        }
        else
        {
            // The unlock fade targets m_currentStreak + 1, so after this step a loss at 3 fades
            // slot 3.
            m_currentStreak--;

            PlayFadeInUnlockAnimation();
        }
    }

    /// <summary>
    /// iTween finds OnFadeInCompleteUpdate and PlayCoinAnimation by name on this GameObject.
    /// Renaming either method breaks the chain without a compile error.
    /// </summary>
    void PlayFadeInCompleteAnimation()
    {
        Hashtable hashTable = new Hashtable();
        hashTable.Add("from", 0f);
        hashTable.Add("to", 1f);
        hashTable.Add("time", 0.5f);
        hashTable.Add("onupdate", "OnFadeInCompleteUpdate");
        hashTable.Add("oncomplete", "PlayCoinAnimation");
        iTween.ValueTo(this.gameObject, hashTable);
    }

    void OnFadeInCompleteUpdate(float value)
    {
        m_streakViews[m_currentStreak].SetCompleteAlpha(value);
        m_streakViews[m_currentStreak].SetCompleteGameObjectActive(true);
    }

    void PlayCoinAnimation()
    {
        m_startPosition = m_streakViews[m_currentStreak].GetRewardParentPosition();
        m_targetPosition = m_coinTarget.transform.position;
        m_streakViews[m_currentStreak].SetRewardParent(m_coinParent);
        
        Hashtable hashTable = new Hashtable();
        hashTable.Add("from", 0f);
        hashTable.Add("to", 1f);
        hashTable.Add("time", 0.5f);
        hashTable.Add("onupdate", "OnCoinAnimationUpdate");
        hashTable.Add("oncomplete", "OnCoinAnimationComplete");
        iTween.ValueTo(this.gameObject, hashTable);
    }

    void OnCoinAnimationUpdate(float value)
    {
        m_streakViews[m_currentStreak].SetRewardParentPosition(Vector3.Lerp(m_startPosition, m_targetPosition, value));        
        m_streakViews[m_currentStreak].SetRewardParentAlpha(1f - value);
    }

    /// <summary>
    /// Slot 7 ends the chain without sliding; any lower slot slides to the next one.
    /// </summary>
    void OnCoinAnimationComplete()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.TriggerCarnivalFlyMoveUp);

        if(m_currentStreak == 7)
        {
            OnAnimationComplete();
        }
        else
        {
            PlayMoveItemAnimation();
        }
    }

    /// <summary>
    /// For index 2, this moves x from about -762.86 to about -1144.29, one slot to the left.
    /// </summary>
    void PlayMoveItemAnimation()
    {
        Hashtable hashTable = new Hashtable();
        hashTable.Add("from", -m_currentStreak * ITEM_WIDTH);
        hashTable.Add("to", -(m_currentStreak + 1) * ITEM_WIDTH );
        hashTable.Add("time", 0.5f);
        hashTable.Add("onupdate", "OnMoveItemUpdate");
        hashTable.Add("oncomplete", "PlayFadeInUnlockAnimation");
        iTween.ValueTo(this.gameObject, hashTable);
    }

    void OnMoveItemUpdate(float value)
    {
        Vector2 pos = m_transform.anchoredPosition;
        pos.x = value;
        m_transform.anchoredPosition = pos;
    }

    void PlayFadeInUnlockAnimation()
    {
        Hashtable hashTable = new Hashtable();
        hashTable.Add("from", 0f);
        hashTable.Add("to", 1f);
        hashTable.Add("time", 0.5f);
        hashTable.Add("onupdate", "OnFadeInUnlockUpdate");
        hashTable.Add("oncomplete", "OnAnimationComplete");
        iTween.ValueTo(this.gameObject, hashTable);
    }

    /// <summary>
    /// On a win this is the slot the strip has just moved to; on a loss it is the clamped slot.
    /// </summary>
    void OnFadeInUnlockUpdate(float value)
    {
        m_streakViews[m_currentStreak + 1].SetUnlockAlpha(value);
        m_streakViews[m_currentStreak + 1].SetUnlockGameObjectActive(true);
    }

    void OnAnimationComplete()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.OnCarnivalFlyComplete);
    }
}
