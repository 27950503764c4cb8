/*
 * Shows or hides a car's two trail children, "TrailL" and "TrailR", always together, and starts
 * them hidden as soon as the wrapper is built.
 */
using ELNONEX.Utils;
using UnityEngine;

public class CarTrail
{
    private GameObject m_car;
    private GameObject m_trailL;
    private GameObject m_trailR;

    public CarTrail(GameObject car)
    {
        m_car = car;

        m_trailL = GameObjectUtils.FindChild(m_car, "TrailL");
        m_trailR = GameObjectUtils.FindChild(m_car, "TrailR");

        SetTrail(false);
    }

    public void SetTrail(bool enable)
    {
        m_trailL.SetActive(enable);
        m_trailR.SetActive(enable);
    }
}
