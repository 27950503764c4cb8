using UnityEngine;

namespace ELNONEX
{
    /// <summary>
    /// Sits on the arena prefab and hands the match the arena's parts: the parent of the boost
    /// node markers, the goal and no-door effects of each team and the practice brake circle.
    /// </summary>
    public class ArenaController : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_boostNodes;
        [SerializeField]
        private GameObject m_redGoalEffect;
        [SerializeField]
        private GameObject m_blueGoalEffect;
        [SerializeField]
        private GameObject m_redNoDoorEffect;
        [SerializeField]
        private GameObject m_blueNoDoorEffect;
        [SerializeField]
        private GameObject m_brakeCircle;

        public GameObject GetBoostNodes()
        {
            return m_boostNodes;
        }

        public GameObject GetRedGoalEffect()
        {
            return m_redGoalEffect;
        }

        public GameObject GetBlueGoalEffect()
        {
            return m_blueGoalEffect;
        }

        public GameObject GetRedNoDoorEffect()
        {
            return m_redNoDoorEffect;
        }

        public GameObject GetBlueNoDoorEffect()
        {
            return m_blueNoDoorEffect;
        }

        public void SetBrakeCircleActive(bool active)
        {
            if (m_brakeCircle != null)
            {
                m_brakeCircle.SetActive(active);
            }
        }
    }
}
