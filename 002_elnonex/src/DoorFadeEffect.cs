/*
 * Fades the `_TintColor` alpha of one material in a coroutine. It waits m_periodBeforeFade, lowers
 * the alpha from 1 to 0 over m_fadeOutTime, then raises it from 0 to 1 over m_fadeInTime. If
 * m_loop is set, it starts the cycle again. The latest coroutine handle is kept in m_fadeRoutine
 * so that OnDestroy can stop it.
 */
using System.Collections;
using UnityEngine;

public class DoorFadeEffect : MonoBehaviour
{
    [SerializeField]
    private Material m_mat;
    Coroutine m_fadeRoutine;
    [SerializeField]
    float m_periodBeforeFade = 3f;
    [SerializeField]
    float m_fadeOutTime = 1f;
    [SerializeField]
    float m_fadeInTime = 1f;
    [SerializeField]
    bool m_loop = true;

    void Start()
    {
        ExecuteFade();
    }

    void ExecuteFade()
    {
        m_fadeRoutine = StartCoroutine(FadeLoopRoutine());
    }

    IEnumerator FadeLoopRoutine()
    {
        // The color is read here only for its RGB; the alpha is always written by the loops below.
        // The fade-out therefore starts at 1, whatever alpha the material had.
        Color tempColor = m_mat.GetColor("_TintColor");
        yield return new WaitForSeconds(m_periodBeforeFade);

        float tempFadeOutTimer = m_fadeOutTime;
        while (tempFadeOutTimer > 0f)
        {
            if (null != m_mat)
            {
                // The alpha is the fraction of time left. For example, with 0.25 s left of 1 s,
                // the alpha is 0.25.
                m_mat.SetColor("_TintColor", new Color(tempColor.r, tempColor.g, tempColor.b, tempFadeOutTimer / m_fadeOutTime));
            }
            tempFadeOutTimer -= Time.deltaTime;
            yield return null;
        }

        float tempFadeInTimer = m_fadeInTime;
        while (tempFadeInTimer > 0f)
        {
            if (null != m_mat)
            {
                m_mat.SetColor("_TintColor", new Color(tempColor.r, tempColor.g, tempColor.b, 1f - tempFadeInTimer / m_fadeInTime));
                tempFadeInTimer -= Time.deltaTime;
            }
            yield return null;
        }

        if (m_loop)
        {
            // Each cycle starts a new coroutine and overwrites m_fadeRoutine. The handle always
            // points at the cycle that is currently running.
            ExecuteFade();
        }
    }

    void OnDestroy()
    {
        if (null != m_fadeRoutine)
        {
            StopCoroutine(m_fadeRoutine);
            m_fadeRoutine = null;
        }
    }
}
