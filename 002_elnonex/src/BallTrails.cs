/*
 * Switches a ball's per-team trail renderers on and off and sets how long their trails last,
 * skipping trail display entirely under the low quality setting.
 */
using ri.MainGame;
using ELNONEX.Service;

using UnityEngine;

public class BallTrails : MonoBehaviour
{
    [SerializeField]
    private TrailRenderer[] m_orageTeamTrails;

    [SerializeField]
    private TrailRenderer[] m_blueTeamTrails;

    public TrailRenderer[] MOrageTeamTrails
    {
        get { return m_orageTeamTrails; }
    }

    public TrailRenderer[] MBlueTeamTrails
    {
        get { return m_blueTeamTrails; }
    }

    public void ShowTeamTrails(TeamType p_team)
    {
        QualityService.QualityType gameQualityType = ELNONEX.Utils.Services.Get<QualityService>().GameQualityType;
        if(gameQualityType == QualityService.QualityType.Low)
        {
            return;
        }
        // Red shows only the orage set and Blue only the blue set; any other team value hides both
        // sets.
        for (int i = 0; i < m_orageTeamTrails.Length; ++i)
        {
            m_orageTeamTrails[i].gameObject.SetActive(p_team == TeamType.Red);
        }

        for (int i = 0; i < m_blueTeamTrails.Length; ++i)
        {
            m_blueTeamTrails[i].gameObject.SetActive(p_team == TeamType.Blue);
        }
    }

    /// <summary>
    /// Shortens every trail's current time by lifetime instead of setting it, so calls accumulate:
    /// a trail at 0.5 s becomes 0.3 after one call with 0.2.
    /// </summary>
    public void FadeOutTrail(float lifetime)
    {
        for (int i = 0; i < m_orageTeamTrails.Length; ++i)
        {
            m_orageTeamTrails[i].time -= lifetime;
        }
        for (int i = 0; i < m_blueTeamTrails.Length; ++i)
        {
            m_blueTeamTrails[i].time -= lifetime;
        }
    }

    /// <summary>
    /// Absolute counterpart to FadeOutTrail, overwriting time on both sets.
    /// </summary>
    public void SetTrailLifetime(float lifetime)
    {
        for (int i = 0; i < m_orageTeamTrails.Length; ++i)
        {
            m_orageTeamTrails[i].time = lifetime;
        }
        for (int i = 0; i < m_blueTeamTrails.Length; ++i)
        {
            m_blueTeamTrails[i].time = lifetime;
        }

    }

}
