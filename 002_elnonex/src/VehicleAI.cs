/*
 * Wraps a VehicleAIData brain around a VehicleBase car and relays setup calls (zones, shooting
 * buckets, id, name, build) into it. Start resolves the ball transform and then reapplies the
 * team, which recolors the body and syncs the AI's team. Each unpaused frame tracks which zone the
 * ball is in; a zone change restarts the AI's role and skips that frame, otherwise the AI updates
 * and may jump on lasting vehicle contact.
 */
using ELNONEX.AI;
using UnityEngine;

/// <summary>
/// Computer-controlled vehicle driven by VehicleAIData.
/// </summary>
public class VehicleAI : VehicleBase
{
	private VehicleAIData m_aiData = new VehicleAIData();
    [SerializeField]
    private ri.MainGame.TeamType _teamType;
    /// <summary>
    /// The setter keeps m_teamType and _teamType equal, recolors the body and hands the team to the
    /// AI data, while the getter reads only _teamType.
    /// </summary>
    public override ri.MainGame.TeamType Teamtype
    {
        get
        {
            return _teamType;
        }

        set
        {
            m_teamType = value;
            _teamType = value;

            ELNONEX.CarObject.CarUtils.SetBodyColor(this.gameObject, _teamType);

            if (m_aiData != null)
            {
                m_aiData.Team = value;
            }
        }
    }

    /// <summary>
    /// Invalid means no zone is recorded yet, so the first unpaused Update stores the ball's
    /// current zone.
    /// </summary>
    ZoneType m_previousBallZone = ZoneType.Invalid;

    //------------------------------------------------------------------------

    private void Start()
    {
        // The ball comes from MainGameDataManager first, with a scene object named "Ball" as the
        // fallback.
        if (ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball != null)
        {
            m_aiData.Ball = ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball.transform;
        }
        else
        {
            GameObject ballObject = GameObject.Find("Ball");
            m_aiData.Ball = ballObject != null ? ballObject.transform : null;
        }

        if (m_aiData.Ball == null)
        {
            RiDebug.LogError("can't find ball transform!");
            // Returning here skips the Teamtype reassignment, so neither body color nor AI team is
            // applied.
            return;
        }

        // Running the setter with the serialized value applies the inspector's team to color and
        // AI.
        Teamtype = _teamType;
    }

    //------------------------------------------------------------------------

    // Update is called once per frame
    private void Update()
    {
        if (IsPause)
        {
            return;
        }

        if (m_previousBallZone == ZoneType.Invalid)
        {
            m_previousBallZone = m_aiData.GetBallsCurrentZone();
        }
        else if (!m_aiData.IsPointInZone(m_previousBallZone, m_aiData.Ball.transform.position))
        {
            m_previousBallZone = m_aiData.GetBallsCurrentZone();

            // The return skips UpdateAI and the collision checks for the frame in which the role
            // restarts.
            m_aiData.StartRole(m_aiData.DetermineNewRole(), true, false);
            return;
        }

        m_aiData.UpdateAI();

        foreach (var vehicleColl in m_vehicleCollisions)
        {
            // With an entry recorded at 10.0 s, at 10.6 s the gap 0.6 exceeds 0.5, so Jump(false)
            // is called once for that entry this frame.
            if (Time.time - vehicleColl.Value > 0.5f)
            {
                m_aiData.Jump(false);
            }
        }
    }

    //------------------------------------------------------------------------

    public void SetZones(Bounds[] zones)
    {
        m_aiData.Zones = zones;
    }

    public void SetShooting(ELNONEX.Collections.Bucket<float>[] buckets, int aiLevel)
    {
        m_aiData.ShotAccuracy = new AIShootingAccuracy();

        // Init receives the bucket count before SetBucket fills indexes 0 to Length-1.
        m_aiData.ShotAccuracy.Init(buckets.Length, aiLevel);
        for (int i = 0; i < buckets.Length; i++)
        {
            m_aiData.ShotAccuracy.SetBucket(buckets[i], i);
        }
    }

    public override void SetPlayerName(string aiName)
    {
        m_aiData.Name = aiName;
		m_StatsData.name = aiName;
        if (PlayerNameObj != null)
        {
            // The Red team gets one name color and every other team gets the other.
            PlayerNameObj.SetPlayerName(aiName, Teamtype == ri.MainGame.TeamType.Red ? new Color32(211, 144, 42, 255) : new Color32(24, 158, 211, 255));
            PlayerNameObj.GetComponent<RectTransform>().localScale = Vector3.one * 0.1f;
            CarMsgObj.GetComponent<RectTransform>().localScale = Vector3.one * 0.1f;
            PlayerNameObj.gameObject.SetActive(true);
        }
    }

    public void SetTipOff(bool value)
    {
        if (m_aiData != null)
        {
            m_aiData.SetTipOff(value);
            // The role is recomputed immediately so the new tip-off state takes effect.
            m_aiData.StartRole(m_aiData.DetermineNewRole(), false, false);
        }
    }

    public void SetAIID(int id)
    {
        m_aiData.PlayerId = id;
    }

    public void BuildAI()
    {
        m_aiData.BuildAI();
    }

    public int GetRole()
    {
        return m_aiData.GetCurrentRole();
    }
}
