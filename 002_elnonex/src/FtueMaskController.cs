using System.Collections.Generic;
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Tasks;

/// <summary>
/// The tutorial mask window: darkens the screen except a hole over the button a tutorial step
/// points at, with a hand beside it. Each step points at one or more buttons in turn; the
/// screen owning a button answers its FTUE_GET_MASK_DATA_ event with the button's rectangle.
/// A click on the hole moves to the next button, and after the last one the mask hides.
/// </summary>
public class FtueMaskController : MonoBehaviour
{
    /// <summary>
    /// A button's rectangle on screen: its world position, its size, and the offset from its
    /// pivot to its centre.
    /// </summary>
    public class FtueMaskData
    {
        public Vector3 position;
        public Vector2 sizeDelta;
        public Vector3 bias;
    }

    [SerializeField]
    private RectTransform m_maskHole;

    [SerializeField]
    private GameObject m_hand;

    private List<EGameEvents> m_targets = new List<EGameEvents>();
    private int m_targetIndex;

    /// <summary>
    /// Starts a step from its first button.
    /// </summary>
    public void StartFtueStep(FtueTask.FtueStep ftueStep)
    {
        m_targets.Clear();
        m_targets.AddRange(GetTargets(ftueStep));
        m_targetIndex = 0;

        gameObject.SetActive(m_targets.Count > 0);
        ShowTarget();
    }

    /// <summary>
    /// Called by the button over the mask hole.
    /// </summary>
    public void OnMaskClicked()
    {
        m_targetIndex++;
        if (m_targetIndex >= m_targets.Count)
        {
            m_targets.Clear();
            gameObject.SetActive(false);
            if (m_matchSelectionUi != null)
            {
                m_matchSelectionUi.SetBlockEnterAnyMatch(false);
            }
            return;
        }

        ShowTarget();
    }

    /// <summary>
    /// Asks the owner of the current button for its rectangle and puts the hole and the hand
    /// over it; with no answer the hole and hand stay hidden.
    /// </summary>
    private void ShowTarget()
    {
        if (m_targetIndex >= m_targets.Count)
        {
            return;
        }

        EventResult result = Services.Get<EventManager>().SendEvent(m_targets[m_targetIndex]);
        FtueMaskData data = result != null ? result.Response as FtueMaskData : null;

        m_maskHole.gameObject.SetActive(data != null);
        m_hand.SetActive(data != null);
        if (data == null)
        {
            return;
        }

        m_maskHole.position = data.position + data.bias;
        m_maskHole.sizeDelta = data.sizeDelta;
        m_hand.transform.position = m_maskHole.position;
    }

    private static EGameEvents[] GetTargets(FtueTask.FtueStep ftueStep)
    {
        switch (ftueStep)
        {
            case FtueTask.FtueStep.Shop:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_SHOP_BUTTON, EGameEvents.FTUE_GET_MASK_DATA_GACHA_BUTTON };
            case FtueTask.FtueStep.Training:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_TRAINING_BUTTON, EGameEvents.FTUE_GET_MASK_DATA_TRAINING_DETAIL };
            case FtueTask.FtueStep.GarageBack:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_BACK_BUTTON };
            case FtueTask.FtueStep.PracticeMatch:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_CAREER_BUTTON, EGameEvents.FTUE_GET_MASK_DATA_FIRST_CAREER, EGameEvents.FTUE_GET_MASK_DATA_CAREER_PLAY_BUTTON };
            case FtueTask.FtueStep.PracticeGift:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_CAREER_BUTTON };
            case FtueTask.FtueStep.Achievement:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_ACHIEVEMENT_BUTTON, EGameEvents.FTUE_GET_MASK_DATA_ACHIEVEMENT_COLLECT_BUTTON };
            case FtueTask.FtueStep.NextAchievement:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_ACHIEVEMENT_NEXT_TARGET };
            case FtueTask.FtueStep.FtueFinishGetCar:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_GARAGE_BUTTON };
            case FtueTask.FtueStep.UnlockChest:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_CHEST_BUTTON, EGameEvents.FTUE_GET_MASK_DATA_CHEST_UNLOCK_BUTTON };
            case FtueTask.FtueStep.OpenChest:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_CHEST_BUTTON };
            case FtueTask.FtueStep.CarUpgrade:
                return new EGameEvents[] { EGameEvents.FTUE_GET_MASK_DATA_GARAGE_BUTTON, EGameEvents.FTUE_GET_MASK_DATA_UPGRADE_BUTTON, EGameEvents.FTUE_GET_MASK_DATA_CARD_BUTTON, EGameEvents.FTUE_GET_MASK_DATA_USE_BUTTON, EGameEvents.FTUE_GET_MASK_DATA_STATS };
        }
        return new EGameEvents[0];
    }

    private MatchSelectionUi m_matchSelectionUi;

    /// <summary>
    /// The match selection screen the mask points into; its match entry is unblocked once the
    /// last button of the step is clicked.
    /// </summary>
    public void SetMatchSelectionUiRef(MatchSelectionUi p_matchSelectionUi)
    {
        m_matchSelectionUi = p_matchSelectionUi;
    }

    public void ShowIndicateGacha()
    {
        StartFtueStep(FtueTask.FtueStep.Shop);
    }

    public void ShowIndicateTraining()
    {
        StartFtueStep(FtueTask.FtueStep.Training);
    }

    /// <summary>
    /// Points at the training details only, the second half of the training step.
    /// </summary>
    public void ShowIndicateTrainingInfo()
    {
        m_targets.Clear();
        m_targets.Add(EGameEvents.FTUE_GET_MASK_DATA_TRAINING_DETAIL);
        m_targetIndex = 0;

        gameObject.SetActive(true);
        ShowTarget();
    }

    public void ShowCareerModeIndicate()
    {
        StartFtueStep(FtueTask.FtueStep.PracticeMatch);
    }

    /// <summary>
    /// Points at the way from the garage back to play.
    /// </summary>
    public void ShowIndicatePlayTabButton()
    {
        StartFtueStep(FtueTask.FtueStep.GarageBack);
    }
}
