/*
 * Drives an Animator from the keyboard: the reset key fires its Stop trigger and the play key
 * fires Play, both checked once per frame in Update.
 */
using UnityEngine;

public class OpeningIntroController : MonoBehaviour
{

    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private KeyCode m_playButton = KeyCode.Space;

    [SerializeField]
    private KeyCode m_resetButton = KeyCode.R;

    void Update()
    {
        //重置动画到最初
        if (Input.GetKeyDown(m_resetButton))
        {
            m_animator.SetTrigger("Stop");
        }

        //播放动画
        if (Input.GetKeyDown(m_playButton))
        {
            m_animator.SetTrigger("Play");
        }       
    }
}
