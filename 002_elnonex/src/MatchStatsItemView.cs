/*
 * Shows one match entry in a stats list and turns its play button into a join request. Outside
 * code fills the labels, profile image and match key through the setters. Awake wires the button
 * so that a click plays a sound and checks whether a popup player is already in a match. If not,
 * it sends the stored key through the event manager.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using ELNONEX.UI;

public class MatchStatsItemView : MonoBehaviour
{
    /* private property
	------------------------------------------------------------------------------*/
    // Serialize Field
    [SerializeField]
    private ProfileImageView m_profileImageView;

    [SerializeField]
    private RiText m_titleText;

    [SerializeField]
    private RiText m_descriptionText;

    [SerializeField]
    private RiText m_timeText;

    [SerializeField]
    private GameObject m_playButton;

    // variable
    private string m_matchKey;

    /* private function
	------------------------------------------------------------------------------*/
    private void Awake()
    {
        // Assigning onClick replaces any handler already on the listener, so this item becomes the
        // button's single click target.
        UIEventListener.Get(m_playButton).onClick = OnPlayButtonClick;
    }

    /* public function
	------------------------------------------------------------------------------*/
    public void SetProfileImage(long userId)
    {
        Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userId);
    }

    public void SetProfleImageActive(bool active)
    {
        m_profileImageView.gameObject.SetActive(active);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetMatchKey(string matchKey)
    {
        m_matchKey = matchKey;
    }

    public void SetTitleText(string text)
    {
        m_titleText.text  = text;
    }

    public void SetDescriptionText(string text)
    {
        m_descriptionText.text = text;
    }

    public void SetTimeText(string text)
    {
        m_timeText.text = text;
    }

    public void SetPlayButtonActive(bool active)
    {
        m_playButton.SetActive(active);
    }

    private void OnPlayButtonClick()
    {
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        // The click sound has already played even when the join is blocked here.
        if (Services.Get<CreateMatchService>().IsPopupPlayerInMatch())
            return;

        // m_matchKey stays null until SetMatchKey is called, so the key sent is whatever was last
        // set.
        Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.REQ_JOIN_MATCH, m_matchKey);
    }
}
