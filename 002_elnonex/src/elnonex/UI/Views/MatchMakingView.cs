/*
 * Stages the pre-match scene for two teams. It holds a 3D car area with its own camera, per-team
 * root slots, start and end markers, door particle effects, number badges, a white fade overlay
 * and a match info and ready panel. The view only exposes lookups and setters; other code reads
 * the positions and rotations, reparents car objects under the 3D root, plays animator states and
 * drives the effects and texts. It also switches its own GameObject on and off, so it stays
 * inactive from Preload until TransitionIn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.UI.Views
{
    public class MatchMakingView : MonoBehaviour, IView
    {
        /* private property
        ------------------------------------------------------------------------------*/
        [SerializeField]
        private Animator m_animatorObj;

        [SerializeField]
        private GameObject m_car3DRoot;

        [SerializeField]
        private GameObject m_car3DCameraObj;

        [SerializeField]
        private Camera m_car3DCamera;

        /// <summary>
        /// Per-team slot transforms indexed by player position; GetRedTeamRoot and GetBlueTeamRoot
        /// log and return null for an index outside the list.
        /// </summary>
        [SerializeField]
        private List<Transform> m_teamRedRoots;

        [SerializeField]
        private List<Transform> m_teamBlueRoots;

        /// <summary>
        /// Start and end markers per team, read by index through GetTeamStartPosition,
        /// GetTeamStartRotation and GetTeamEndPosition.
        /// </summary>
        [SerializeField]
        private Transform[] m_teamBlueStartTrans;

        [SerializeField]
        private Transform[] m_teamBlueEndTrans;

        [SerializeField]
        private Transform[] m_teamRedStartTrans;

        [SerializeField]
        private Transform[] m_teamRedEndTrans;

        /// <summary>
        /// Door effects indexed like the team slots; any team other than Red uses the blue list.
        /// </summary>
        [SerializeField]
        private List<ParticleSystem> m_redDoorEffects;

        [SerializeField]
        private List<ParticleSystem> m_blueDoorEffects;

        /// <summary>
        /// Full-screen overlay; SetWhiteScreenAlpha changes only its alpha.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Image m_whiteScreen;

        [SerializeField]
        private List<GameObject> m_blueNumbers;

        [SerializeField]
        private List<GameObject> m_redNumbers;

        [Header("MatchInfo")]
        [SerializeField]
        private GameObject m_matchInfoRoot;

        [SerializeField]
        private RiText m_matchInfoTitleTxt;

        [SerializeField]
        private RiText m_readyCountTxt;

        [SerializeField]
        private RiText m_countdownTxt;

        [Header("ReadyArea")]
        [SerializeField]
        private GameObject m_readyAreaRoot;

        /// <summary>
        /// Reference width-to-height ratio at which the 3D camera uses CAMERA_SIZE unchanged.
        /// </summary>
        private const float SCREEN_RATE = 1.77777f;

        /// <summary>
        /// Field of view in degrees applied at the reference ratio and scaled for other ratios.
        /// </summary>
        private const float CAMERA_SIZE = 65f;

        /* public function
        ------------------------------------------------------------------------------*/
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            gameObject.SetActive(false);
            if (null != callback)
                callback();
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback = null)
        {
            // The GameObject is activated before ShowUI because Preload and TransitionOut switch
            // it off.
            gameObject.SetActive(true);
            MainUiManager.Instance.ShowUI(transform);
            if (null != callback)
                callback();
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback = null)
        {
            // Only deactivates the GameObject; MainUiManager.HideUI is not called here.
            gameObject.SetActive(false);
            if (null != callback)
                callback();
        }

        /// <summary>
        /// Back transitions change nothing and just report completion.
        /// </summary>
        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            if (null != callback)
                callback();
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            if (null != callback)
                callback();
        }

        public void SetCar3DRootByChild(Transform childObj)
        {
            if (null == m_car3DRoot)
                return;

            // SetParent keeps the child's world position by default, so a caller positions the
            // child afterwards if it should line up with the root.
            childObj.SetParent(m_car3DRoot.transform);
        }

        public Transform Get3DCameraTrans()
        {
            if (null == m_car3DCameraObj)
                return null;

            return m_car3DCameraObj.transform;
        }

        public void Set3DCameraSize()
        {
            if (null == m_car3DCamera)
                return;

            // Both sides are cast to float so integer division does not truncate the ratio.
            float screenRate = (float)Screen.width / (float)Screen.height;
            float rateGap = screenRate / SCREEN_RATE;

            // The field of view shrinks as the screen gets wider. At 1920x1080 the ratio is about
            // 1.7778, rateGap is about 1.0 and the FOV is 65. At 2400x1080 the ratio is about
            // 2.2222, rateGap is 1.25 and the FOV is 52.
            m_car3DCamera.fieldOfView = CAMERA_SIZE / rateGap;
        }

        public void ReassignShader()
        {
            ApplyShader.ReassignShader(gameObject);
        }

        public void PlayAnimator(string animationName)
        {
            if (null == m_animatorObj)
                return;

            m_animatorObj.Play(animationName);
        }

        public Transform GetBlueTeamRoot(int idx)
        {
            if (null == m_teamBlueRoots)
                return null;

            if (idx < 0 || idx >= m_teamBlueRoots.Count)
            {
                // Logs the error and returns null, so callers check the result before parenting to
                // it.
                RiDebug.LogErrorFormat("GetBlueTeamRoot idx = {0} error", idx);
                return null;
            }

            return m_teamBlueRoots[idx];
        }

        public Transform GetRedTeamRoot(int idx)
        {
            if (null == m_teamRedRoots)
                return null;

            if (idx < 0 || idx >= m_teamRedRoots.Count)
            {
                RiDebug.LogErrorFormat("GetRedTeamRoot idx = {0} error", idx);
                return null;
            }

            return m_teamRedRoots[idx];
        }

        public Vector3 GetTeamStartPosition(ri.MainGame.TeamType teamType, int index)
        {
            // For an index out of range, or a team that is neither Blue nor Red, this logs and
            // returns Vector3.zero. A marker placed at the world origin also yields zero, so zero
            // alone does not signal failure.
            if (null == m_teamBlueStartTrans) return Vector3.zero;

            if (teamType == ri.MainGame.TeamType.Blue)
            {
                if (index < 0 || index >= m_teamBlueStartTrans.Length)
                {
                    RiDebug.LogErrorFormat("GetTeamBlueStartPosition index = {0} error", index);
                    return Vector3.zero;
                }

                return m_teamBlueStartTrans[index].position;
            }
            else if (teamType == ri.MainGame.TeamType.Red)
            {
                if (index < 0 || index >= m_teamRedStartTrans.Length)
                {
                    RiDebug.LogErrorFormat("GetTeamRedStartPosition index = {0} error", index);
                    return Vector3.zero;
                }

                return m_teamRedStartTrans[index].position;
            }

            RiDebug.LogError("There isn't none team type start position");
            return Vector3.zero;
        }

        /// <summary>
        /// Same lookup as GetTeamStartPosition, but returns the marker's world rotation and falls
        /// back to Quaternion.identity.
        /// </summary>
        public Quaternion GetTeamStartRotation(ri.MainGame.TeamType teamType, int index)
        {
            if (null == m_teamBlueStartTrans) return Quaternion.identity;

            if (teamType == ri.MainGame.TeamType.Blue)
            {
                if (index < 0 || index >= m_teamBlueStartTrans.Length)
                {
                    RiDebug.LogErrorFormat("GetTeamBlueStartRotation index = {0} error", index);
                    return Quaternion.identity;
                }

                return m_teamBlueStartTrans[index].rotation;
            }
            else if (teamType == ri.MainGame.TeamType.Red)
            {
                if (index < 0 || index >= m_teamRedStartTrans.Length)
                {
                    RiDebug.LogErrorFormat("GetTeamRedStartRotation index = {0} error", index);
                    return Quaternion.identity;
                }

                return m_teamRedStartTrans[index].rotation;
            }

            RiDebug.LogError("There isn't none team type start rotation");
            return Quaternion.identity;
        }

        /// <summary>
        /// End-marker counterpart of GetTeamStartPosition, with the same Vector3.zero fallback.
        /// </summary>
        public Vector3 GetTeamEndPosition(ri.MainGame.TeamType teamType, int index)
        {
            if (null == m_teamBlueEndTrans) return Vector3.zero;

            if (teamType == ri.MainGame.TeamType.Blue)
            {
                if (index < 0 || index >= m_teamBlueEndTrans.Length)
                {
                    RiDebug.LogErrorFormat("GetTeamBlueEndPosition index = {0} error", index);
                    return Vector3.zero;
                }

                return m_teamBlueEndTrans[index].position;
            }
            else if (teamType == ri.MainGame.TeamType.Red)
            {
                if (index < 0 || index >= m_teamRedEndTrans.Length)
                {
                    RiDebug.LogErrorFormat("GetTeamRedEndPosition index = {0} error", index);
                    return Vector3.zero;
                }

                return m_teamRedEndTrans[index].position;
            }

            RiDebug.LogError("There isn't none team type end position");
            return Vector3.zero;
        }

        public void SetDoorEffectVisible(ri.MainGame.TeamType team, int idx, bool visible)
        {
            if (null == m_redDoorEffects)
                return;

            if (idx < 0 || idx >= m_redDoorEffects.Count)
            {
                RiDebug.LogErrorFormat("idx : {0} is out of range: {1}", idx, m_redDoorEffects.Count);
                return;
            }

            // Any team other than Red, including one with no side, toggles the blue effect.
            if (team == ri.MainGame.TeamType.Red)
            {
                m_redDoorEffects[idx].gameObject.SetActive(visible);
            }
            else
            {
                m_blueDoorEffects[idx].gameObject.SetActive(visible);
            }
        }

        public void SetDoorEffectLoop(ri.MainGame.TeamType team, int idx, bool isLoop)
        {
            if (null == m_redDoorEffects)
                return;

            if (idx < 0 || idx >= m_redDoorEffects.Count)
            {
                RiDebug.LogErrorFormat("idx : {0} is out of range: {1}", idx, m_redDoorEffects.Count);
                return;
            }

            if (team == ri.MainGame.TeamType.Red)
            {
                // main returns a module struct bound to the particle system, so setting loop on
                // this local copy changes the system itself.
                var mainMoudle = m_redDoorEffects[idx].main;
                mainMoudle.loop = isLoop;
            }
            else
            {
                var mainMoudle = m_blueDoorEffects[idx].main;
                mainMoudle.loop = isLoop;
            }
        }

        public void SetDoorEffectLifeTime(ri.MainGame.TeamType team, int idx, float lifeTime)
        {
            if (null == m_redDoorEffects)
                return;

            if (idx < 0 || idx >= m_redDoorEffects.Count)
            {
                RiDebug.LogErrorFormat("idx : {0} is out of range: {1}", idx, m_redDoorEffects.Count);
                return;
            }

            if (team == ri.MainGame.TeamType.Red)
            {
                var mainMoudle = m_redDoorEffects[idx].main;
                // Uses the same bound main module as the loop setter, here writing the start
                // lifetime multiplier.
                mainMoudle.startLifetimeMultiplier = lifeTime;
            }
            else
            {
                var mainMoudle = m_blueDoorEffects[idx].main;
                mainMoudle.startLifetimeMultiplier = lifeTime;
            }
        }

        public void SetWhiteScreenAlpha(float alpha)
        {
            if (null == m_whiteScreen)
                return;

            // Color is a struct, so the copy is edited and assigned back; only alpha changes, and
            // RGB stay as they were.
            Color newColor = m_whiteScreen.color;
            newColor.a = alpha;

            m_whiteScreen.color = newColor;
        }

        public void SetBlueNumberVisible(int idx, bool visible)
        {
            if (null == m_blueNumbers)
                return;

            // Out-of-range indices are ignored silently here, whereas the team lookups log an
            // error.
            if (idx < 0 || idx >= m_blueNumbers.Count)
                return;

            m_blueNumbers[idx].SetActive(visible);
        }

        public void SetRedNumberVisible(int idx, bool visible)
        {
            if (null == m_redNumbers)
                return;

            if (idx < 0 || idx >= m_redNumbers.Count)
                return;

            m_redNumbers[idx].SetActive(visible);
        }

        public void ShowMatchInfoRoot(bool show)
        {
            if (null == m_matchInfoRoot)
                return;

            m_matchInfoRoot.SetActive(show);
        }

        public void SetMatchInfoTitle(string title)
        {
            if (null == m_matchInfoTitleTxt)
                return;

            m_matchInfoTitleTxt.text = title;
        }

        public void SetReadyText(int readyCount, int maxPlayerCount)
        {
            if (null == m_readyCountTxt)
                return;

            // Renders as ready over maximum: 3 and 6 give "3/6".
            m_readyCountTxt.text = string.Format("{0}/{1}", readyCount, maxPlayerCount);
        }

        public void SetCountdownText(int countDown)
        {
            if (null == m_countdownTxt)
                return;

            // Shown as a plain integer with no padding, so 5 reads "5".
            m_countdownTxt.text = countDown.ToString();
        }

        public void VisibleReadyRoot(bool visible)
        {
            if (null == m_readyAreaRoot)
                return;

            m_readyAreaRoot.SetActive(visible);
        }
    }
}
