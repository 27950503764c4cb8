/*
 * Spawns an arrow model as a child of a car and, on each Update, turns it to face a ball
 * transform. Destroy removes only the spawned object; the car and ball transforms stay owned by
 * the caller.
 */
using ELNONEX;
using ELNONEX.Utils;
using UnityEngine;

public class CarArrow : IUpdatable,IDestroyable
{
    private GameObject m_root;
    private Transform m_rootTrans;
    private Transform m_carTrans;
    private Transform m_ballTrans;
    public CarArrow(Transform carTrans, Transform ballTrans)
    {
        m_root = Object.Instantiate(Services.Get<ResourceManager>().Load("Model/Arrows_new")) as GameObject;
        m_root.name = "Arrows";

        m_rootTrans = m_root.transform;
        m_carTrans = carTrans;
        m_ballTrans = ballTrans;

        m_rootTrans.SetParent(m_carTrans);
        m_rootTrans.localScale = Vector3.one * 10;
        m_rootTrans.localPosition = Vector3.zero;
    }

    public GameObject Root
    {
        get {
            return m_root;
        }
    }

    public void Update(float deltaTime)
    {
        // After Destroy, Unity's null comparison treats the destroyed transform as null, so LookAt
        // is skipped instead of touching a dead object.
        if(null == m_rootTrans)
        {
            return;
        }

        m_rootTrans.LookAt(m_ballTrans);
    }

    public void Destroy()
    {
        Object.Destroy(m_root);
    }
}
