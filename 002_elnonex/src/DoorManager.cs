/*
 * Stores one door Transform per team and derives distances from them. A door registered for a team
 * is the one that team aims at, and its own door is the one registered for the other team. Every
 * distance is a fixed fraction of the gap between the two doors' parents, or of 40 when either
 * door is unset.
 */
using UnityEngine;
using ri.MainGame;

public class DoorManager
{
    private Transform m_blueTarget;
    private Transform m_redTarget;

    public DoorManager()
    {

    }

    public void SetTargetDoor(TeamType teamType, Transform doorTrans)
    {
        if (teamType == TeamType.Blue)
        {
            m_blueTarget = doorTrans;
        }
        else if (teamType == TeamType.Red)
        {
            m_redTarget = doorTrans;
        }
    }

    public Transform GetTargetDoor(TeamType teamType)
    {
        if (teamType == TeamType.Blue)
        {
            return m_blueTarget;
        }
        else if (teamType == TeamType.Red)
        {
            return m_redTarget;
        }
        return null;
    }

    public Transform GetOwnDoor(TeamType teamType)
    {
        if (teamType == TeamType.Blue)
        {
            // The slots are swapped here: Blue's own door is the one stored for Red, and the other
            // way round.
            return m_redTarget;
        }
        else if (teamType == TeamType.Red)
        {
            return m_blueTarget;
        }
        // Any team other than Blue or Red has no door, so null is returned.
        return null;
    }

    //2面のドアがなと,デフォルト値は40とする。
    public float GetLongGoalDistance()
    {
        // With the 40 fallback, this gives 20, the shot-on-goal distance gives 16 and the
        // epic-save distance gives 4.
        return GetTwoDoorsDistance() * 0.5f;
    }

    public float GetShotOnGoalDistance()
    {
        return GetTwoDoorsDistance() * 0.4f;
    }

    public float GetEpicSaveDistance()
    {
        return GetTwoDoorsDistance() * 0.1f;
    }

    public float GetTwoDoorsDistance()
    {
        if (null != m_blueTarget && null != m_redTarget)
        {
            // The distance is measured between the parents of the door transforms, not the
            // registered transforms themselves.
            return (m_redTarget.parent.position - m_blueTarget.parent.position).magnitude;
        }
        return 40f;
    }
}
