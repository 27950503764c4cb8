/*
 * Attaches a pair of trail effects, both cloned from one loaded prefab, under a left and a right
 * locator child, and fades their trail length in or out. CatchFlipEffectLocators has to find both
 * locators before InstallFlipTrail will install anything; otherwise installation only logs an
 * error. Each install first destroys any pair already installed. EnableFlipEffect switches between
 * two coroutines that share m_trailTime, ramping it between 0 and 0.5 seconds and copying the
 * value to every TrailRenderer found under both clones.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 왔다갔다 이펙트
/// </summary>
public class FlipEffectInstaller : MonoBehaviour
{
    // 우
    private Transform m_locationR;
    // 좌
    private Transform m_locationL;

    /// 왼쪽날개 위치에 설치된 이펙트.
    private GameObject m_installedEffectGoL;
    /// 오른쪽날개 위치에 설치된 이펙트.
    private GameObject m_installedEffectGoR;

    /// 왼쪽날개의 트레일.
    private TrailRenderer[] m_trailL;
    /// 오른쪽날개의 트레일.
    private TrailRenderer[] m_trailR;

    
    /// <summary>
    /// Handles of the running fades. EnableFlipEffect stops the opposite fade before starting its
    /// own. A finished fade leaves its handle set, so a fade of one kind starts again only after
    /// the opposite kind has been requested.
    /// </summary>
    private Coroutine m_fadeInRoutine;
    private Coroutine m_fadeOutRoutine;
    /// <summary>
    /// Trail length in seconds shared by both fades. It starts at 0 (no trail) and settles at
    /// exactly 0 or 0.5 when a fade completes.
    /// </summary>
    private float m_trailTime = 0f;
    /// <summary>
    /// Trail seconds gained or lost per real second: at 2.5, a full fade from 0 to 0.5 takes about
    /// 0.2 s.
    /// </summary>
    private float m_fadeSpeed = 2.5f;

    /// <summary>
    /// 이펙트 결합 로케이터 검색
    /// </summary>
    public void CatchFlipEffectLocators()
    {
        // 왼쪽날개 이펙트 설치 위치 얻기
        if (null == m_locationL)
        {
            // The lookup runs only while the field is still null, so a failed search is retried on
            // the next call and a found locator is kept.
            m_locationL = gameObject.transform.Find("FlipWing_Loc L");
        }

        // 오른날개 이펙트 설치 위치 얻기
        if (null == m_locationR)
        {
            m_locationR = gameObject.transform.Find("FlipWing_Loc R");
        }
    }
    
    /// <summary>
    /// 왔다갔다 이펙트 로드
    /// </summary>
    public void InstallFlipTrail(FlipTrailData p_data)
    {
        // 기존 설치된 이펙트가 있으면 제거
        if (null != m_installedEffectGoR)
        {
            // The old clone is destroyed at once and the trail arrays that pointed into it are
            // cleared; this happens even if the new load below fails.
            DestroyImmediate(m_installedEffectGoR);
            m_installedEffectGoR = null;
            m_trailR = null;
        }
        if (null != m_installedEffectGoL)
        {
            DestroyImmediate(m_installedEffectGoL);
            m_installedEffectGoL = null;
            m_trailL = null;
        }

        // 로케이터가 있으면 설치 실행
        if ((null != m_locationL) && (null != m_locationR))
        {
            // 프리팹 로드
            GameObject goPrefab = ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().Load(p_data.resPath, p_data.bundleName) as GameObject;
            // If the load returns nothing or a non-GameObject, the `as` cast gives null and no
            // pair is installed.
            if (null != goPrefab)
            {
                // 로드한 프리팹을 하나 더 인스턴스화
                m_installedEffectGoR = Instantiate(goPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                // The same prefab is instantiated twice, once for each side, before both clones
                // are parented and reset to the locator's origin.
                m_installedEffectGoL = Instantiate(goPrefab, Vector3.zero, Quaternion.identity) as GameObject;

                // 인스턴스화에 성공했으면...
                if ((null != m_installedEffectGoR) && (null != m_installedEffectGoL))
                {
                    // 계층오브젝트(부모지정)
                    m_installedEffectGoL.transform.SetParent(m_locationL);
                    // 스케일 초기화
                    m_installedEffectGoL.transform.localScale = Vector3.one;
                    // 회전 초기화
                    m_installedEffectGoL.transform.localRotation = Quaternion.identity;
                    // translation 초기화
                    m_installedEffectGoL.transform.localPosition = Vector3.zero;

                    // 설치된 트레일
                    m_trailL = m_installedEffectGoL.GetComponentsInChildren<TrailRenderer>();



                    // 계층오브젝트(부모지정)
                    m_installedEffectGoR.transform.SetParent(m_locationR);
                    // 스케일 초기화
                    m_installedEffectGoR.transform.localScale = Vector3.one;
                    // 회전 초기화
                    m_installedEffectGoR.transform.localRotation = Quaternion.identity;
                    // translation 초기화
                    m_installedEffectGoR.transform.localPosition = Vector3.zero;

                    // 설치된 트레일
                    m_trailR = m_installedEffectGoR.GetComponentsInChildren<TrailRenderer>();
                }
            }
        }
        else
        {
            // Reached when either locator is missing; any previous pair has already been removed.
            RiDebug.LogError("No flip effect locator found");
        }
    }

    /// <summary>
    /// 왔다갔다 이펙트 활성화
    /// </summary>
    public void EnableFlipEffect(bool p_enable)
    {
        // 남아있는 트레일을 다 지워준다.
        if (null != m_trailL)
        {
            for (int i = 0; i < m_trailL.Length; ++i)
            {
                // The current trail time is applied here; the fades then copy m_trailTime to the
                // trails each frame.
                m_trailL[i].time = m_trailTime;
            }
        }
        if (null != m_trailR)
        {
            for (int i = 0; i < m_trailR.Length; ++i)
            {
                m_trailR[i].time = m_trailTime;
            }
        }

        // Each fade continues from the current m_trailTime, so reversing mid-fade carries on from
        // the partly faded length instead of jumping to an end value.
        if (p_enable)
        {
            if (null != m_fadeOutRoutine)
            {
                StopCoroutine(m_fadeOutRoutine);
                m_fadeOutRoutine = null;
            }

            if (null == m_fadeInRoutine)
            {
                m_fadeInRoutine = StartCoroutine(FadeInTrail());
            }
        }
        else
        {
            if (null != m_fadeInRoutine)
            {
                StopCoroutine(m_fadeInRoutine);
                m_fadeInRoutine = null;
            }

            if (null == m_fadeOutRoutine)
            {
                m_fadeOutRoutine = StartCoroutine(FadeOutTrail());
            }
        }
    }

    /// <summary>
    /// Adds deltaTime × 2.5 each frame until the value reaches 0.5; at 60 fps a step is about
    /// 0.042, so a fade from 0 takes 12 frames. The final assignment snaps any overshoot back to
    /// 0.5.
    /// </summary>
    private IEnumerator FadeInTrail()
    {
        while (m_trailTime < 0.5f)
        {

            m_trailTime += Time.deltaTime * m_fadeSpeed;
            ApplyTrailTime();
            yield return null;
        }

        m_trailTime = 0.5f;
        ApplyTrailTime();
    }

    /// <summary>
    /// Mirror of FadeInTrail: steps down by deltaTime × 2.5 and snaps to exactly 0 at the end.
    /// </summary>
    private IEnumerator FadeOutTrail()
    {
        while (m_trailTime > 0f)
        {

            m_trailTime -= Time.deltaTime * m_fadeSpeed;
            ApplyTrailTime();
            yield return null;
        }

        m_trailTime = 0f;
        ApplyTrailTime();
    }

    private void ApplyTrailTime()
    {
        // The clamp covers frames inside the loops, where the value can overshoot before the final
        // snap; for example, 0.49 + 0.042 = 0.532 is applied as 0.5.
        float time = Mathf.Clamp(m_trailTime, 0f, 0.5f);
        if (null != m_trailL)
        {
            for (int i = 0; i < m_trailL.Length; ++i)
            {
                m_trailL[i].time = time;
            }
        }
        if (null != m_trailR)
        {
            for (int i = 0; i < m_trailR.Length; ++i)
            {
                m_trailR[i].time = time;
            }
        }
    }
}
