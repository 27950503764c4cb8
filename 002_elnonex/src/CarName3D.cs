/*
 * Shows a floating player-name label with a team-coloured background. SetupCarName stores the
 * targets, text, scale and height offset and starts loading the team sprite. Every frame, Update
 * turns the label to match either the look-at target's rotation or, when there is none, the car
 * camera's working camera. It then places the label above the follow target. Awake caches the root
 * transform and must run before SetupCarName, which scales that transform.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using ri.MainGame;
using ELNONEX;

    public class CarName3D : MonoBehaviour
    {
        [SerializeField]
        private Text m_textPlayerName;
        [SerializeField]
        private Image m_imageNameBackground;


        private Transform m_lookAtTarget;

        private Transform m_followTarget;

        private Transform m_rootTrans;

        private Transform m_cameraTrans;
        /// <summary>
        /// Default height above the follow target; SetupCarName overwrites it.
        /// </summary>
        private float m_playerNameHeightOffset = 0.55f;


        private void Awake()
        {
            m_rootTrans = gameObject.transform;

            m_textPlayerName.text = string.Empty;

        }

        private void Update()
        {
            if (m_lookAtTarget != null)
            {
                // Looking at position plus the target's forward, with the target's up, copies the
                // target's orientation. The label then stays parallel to that view instead of
                // turning toward a point.
                m_rootTrans.LookAt(m_rootTrans.position + m_lookAtTarget.rotation * Vector3.forward,
                m_lookAtTarget.rotation * Vector3.up);
            }
            else if(ELNONEX.Utils.Services.Get<MainGameDataManager>().CarCamera != null)
            {
                Transform workingCameraTrans = ELNONEX.Utils.Services.Get<MainGameDataManager>().CarCamera.WorkingCameraTrans;

                m_rootTrans.LookAt(m_rootTrans.position + workingCameraTrans.rotation * Vector3.forward,
                workingCameraTrans.rotation * Vector3.up);
            }

            if(m_followTarget != null)
            {
                // Example: follow target at (2, 1, 5) with offset 0.55 puts the label at (2, 1.55,
                // 5).
                m_rootTrans.position = 
                    new Vector3(m_followTarget.position.x, m_followTarget.position.y + m_playerNameHeightOffset, m_followTarget.position.z) ;
            }
        }

        public void SetupCarName(TeamType type, string playerName, float scale, float playerNameOffset, Transform lookAtTarget = null, BulletVehicle followTarget = null)
        {
            m_lookAtTarget = lookAtTarget;

            m_followTarget = followTarget != null ? followTarget.transform : null;

            m_textPlayerName.text = playerName;
        
            m_rootTrans.localScale = Vector3.one * scale;

            m_playerNameHeightOffset = playerNameOffset;

            // A team other than Red or Blue loads no sprite, so the background keeps whatever
            // image it already had.
            switch(type)
            {
                case TeamType.Red:
                    {
                        Services.Get<ResourceManager>().LoadSprite("Car_Name_Tag_Red" , "JoyStickAtlas", m_imageNameBackground, ConstAssetBundleName.UI_JOYSTICK);
                        break;
                    }
                case TeamType.Blue:
                    {
                        Services.Get<ResourceManager>().LoadSprite("Car_Name_Tag_Blue" , "JoyStickAtlas", m_imageNameBackground, ConstAssetBundleName.UI_JOYSTICK);
                        break;  
                    }
            }
        }

        public void ShowCarName(bool show)
        {
            gameObject.SetActive(show);
        }

        /// <summary>
        /// Returns the label text, which Awake sets to empty, so it is empty until SetupCarName
        /// runs.
        /// </summary>
        public string GetPlayerName
        {
            get
            {
                return m_textPlayerName.text;
            }
        }


    }
