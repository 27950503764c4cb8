/*
 * Plays a frame animation by showing one Image at a time. All images are hidden first, then each
 * is shown in turn while the previous one is hidden, spaced evenly over the total time. When
 * looping, the routine restarts itself through a fresh coroutine. Stop or disabling the object
 * halts the current one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using System.Collections;

public class SimpleSpriteSeqPlayer : MonoBehaviour
{
    [SerializeField]
    private Image[] m_sprites;
    [SerializeField]
    private float m_totalTime;
    [SerializeField]
    private bool m_loop;

    private Coroutine m_playSpritesRoutine;

    public void PlaySprites()
    {
        m_playSpritesRoutine = StartCoroutine(PlaySpritesRoutine());
    }

    private IEnumerator PlaySpritesRoutine()
    {
        for (int i = 0; i < m_sprites.Length; i++)
        {
            m_sprites[i].gameObject.SetActive(false);
        }

        float tempGapPeriod = m_totalTime;

        if (m_sprites.Length > 1)
        {
            // Gaps are counted between frames, so 5 sprites over 2 seconds give 0.5 s each, and
            // one more wait still follows the last frame.
            tempGapPeriod = m_totalTime / (m_sprites.Length - 1);
        }

        for (int i = 0; i < m_sprites.Length; i++)
        {
            m_sprites[i].gameObject.SetActive(true);

            if (i - 1 >= 0)
            {
                m_sprites[i - 1].gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(tempGapPeriod);
        }

        if (m_loop)
        {
            PlaySprites();
        }
    }

    public void Stop()
    {
        if (null != m_playSpritesRoutine)
        {
            StopCoroutine(m_playSpritesRoutine);
            m_playSpritesRoutine = null;
        }
    }

    private void OnDisable()
    {
        Stop();
    }
}
