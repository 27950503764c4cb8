/*
 * Plays a chest-opening sequence driven by the Animation clip's events: the opening-finish event
 * starts the chest-open clip, the chest-open event enables every chest Animator, and the
 * chest-open-finish event sends FakePlayFinish through the EventManager. Other methods switch the
 * camera, countdown chests, second-open trigger, result clip and depth of field.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

public class OpenChestAnimationView : MonoBehaviour
{
    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_camera;

    [SerializeField]
    private GameObject[] m_countdownChests;

    [SerializeField]
    private Animator[] m_chestAnimators;

    public void SetCameraActive(bool active)
    {
        m_camera.SetActive(active);
    }

    public void OpenCountdownChest(int index)
    {
        // index must lie within m_countdownChests; chests are only ever switched on here, never
        // off.
        m_countdownChests[index].SetActive(true);
    }

    public void PlaySecondOpenAnimation()
    {
        for (int i = 0; i < m_chestAnimators.Length; ++i)
        {
            m_chestAnimators[i].SetTrigger("SecondOpen");
        }
    }

    public void PlayResultAnimation()
    {
        m_animation.Play("OpenChestAnimation_Result");
    }

    public void AnimationEvent_OpeningFinish()
    {
        m_animation.Play("OpenChestAnimation_ChestOpen");
    }

    public void AnimationEvent_ChestOpen()
    {
        for (int i = 0; i < m_chestAnimators.Length; ++i)
        {
            // The chest Animators run only after this event enables them.
            m_chestAnimators[i].enabled = true;
        }
    }

    public void AnimationEvent_ChestOpenFinish()
    {
        Services.Get<EventManager>().SendEvent((int)EGameEvents.FakePlayFinish);
    }

    public void EnableDoFEffect(bool enable)
    {
        var dof = m_camera.GetComponent<Kino.Bokeh>();
        // If the camera has no Kino.Bokeh component, the call does nothing.
        if (dof != null)
        {
            dof.enabled = enable;
        }
    }
}
