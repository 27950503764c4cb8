/*
 * Lays out one team's member slots in a match setup screen. Init fixes the team, clones that
 * team's member template once per slot under the matching anchor, and fills each slot as empty.
 * Callers later fill slots with SetupMember and read them back with GetMember, GetMemberUi and
 * GetNumHuman. The add-AI buttons are shown only in private matchmaking and carry the team number
 * as their event data. ChangeMemberAnchor moves a slot onto another parent for a different layout,
 * and RecoverPrivateMatchAnchor puts the slots back.
 */
using ELNONEX.CreateMatch;
using ri.MainGame;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class CreateMatchTeamUI : MonoBehaviour
    {
        [SerializeField] private GameObject m_blueMemberTemplate;
        [SerializeField] private GameObject m_redMemberTemplate;
        [SerializeField] private GameObject[] m_memberAnchors;
        [SerializeField] private Button m_buttonBlueAddAI;
        [SerializeField] private Button m_buttonRedAddAI;

        /// <summary>
        /// Number of slots Init tries to create. None are created when the team has no template.
        /// </summary>
        private const int MEMBER_MAX_NUM = 3;

        private TeamType m_team;
        /// <summary>
        /// Parallel to m_memberUis by index. Both are sized in Init, which must run before the
        /// other methods.
        /// </summary>
        private Member[] m_memberDatas;
        private List<CreateMatchMemberView> m_memberUis;
        
        private void Awake()
        {
            // The templates stay hidden, and each clone is activated in CreateMemberUi.
            m_blueMemberTemplate.SetActive(false);
            m_redMemberTemplate.SetActive(false);
        }

        public void Init(int team)
        {
            m_team = (TeamType)team;

            m_memberUis = new List<CreateMatchMemberView>();
            CreateMatchMemberView memberUi;
            for (int i = 0; i < MEMBER_MAX_NUM; i++)
            {
                // Uses the count created so far as the anchor index, so slot i goes under anchor
                // i. Past the last anchor, the clone is left unparented.
                memberUi = CreateMemberUi(GetMemberAnchor(m_memberUis.Count), GetMemberTemplate(m_team));
                // A clone without a CreateMatchMemberView yields null and is skipped, which
                // shrinks the slot count.
                if(memberUi != null)
                    m_memberUis.Add(memberUi);
            }

            m_memberDatas = new Member[m_memberUis.Count];
            // A single default Member is passed to every slot, so each one starts with that
            // object's id and ready state.
            Member member = new Member();
            for (int i = 0; i < m_memberUis.Count; i++)
            {
                SetupMember(i, member);
            }

            //紅和藍的使用者只有在Private Match才需開啟召喚AI按鈕
            if(Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.PRIVATE)
            {
                if(m_buttonBlueAddAI != null) m_buttonBlueAddAI.gameObject.SetActive(true);
                if(m_buttonRedAddAI != null) m_buttonRedAddAI.gameObject.SetActive(true);
            }
            else
            {
                if(m_buttonBlueAddAI != null) m_buttonBlueAddAI.gameObject.SetActive(false);
                if(m_buttonRedAddAI != null) m_buttonRedAddAI.gameObject.SetActive(false);
            }

            // Both buttons receive the team number, whichever one is visible.
            m_buttonBlueAddAI.GetComponent<RIButtonAction>().EventData = team;
            m_buttonRedAddAI.GetComponent<RIButtonAction>().EventData = team;
        }

        public CreateMatchMemberView CreateMemberUi(GameObject parent, GameObject memberTemplate)
        {
            if (memberTemplate != null)
            {
                GameObject memberObj = UnityEngine.Object.Instantiate(memberTemplate) as GameObject;
                memberObj.SetActive(true);
                if (parent != null)
                {
                    memberObj.transform.SetParent(parent.transform, false);
                }
                return memberObj.GetComponent<CreateMatchMemberView>();
            }

            return null;
        }

        public void SetAnchorActive(int number)
        {
            if(m_memberAnchors != null)
            {
                for(int i = 0; i < m_memberAnchors.Length; i++)
                {
                    // Activates the first number anchors. With 3 anchors, passing 2 shows anchors
                    // 0 and 1 and hides anchor 2.
                    m_memberAnchors[i].SetActive(i < number);
                }
            }
        }       

        private GameObject GetMemberAnchor(int index)
        {
            if (m_memberAnchors != null && index >= 0 && index < m_memberAnchors.Length)
            {
                return m_memberAnchors[index];
            }
            return null;
        }

        private GameObject GetMemberTemplate(TeamType type)
        {
            switch (type)
            {
                case TeamType.Blue:
                    return m_blueMemberTemplate;
                case TeamType.Red:
                    return m_redMemberTemplate;
                default:
                    return null;
            }
        }

        public void SetupMember(int index, Member member)
        {
            if (index >= 0 && index < m_memberUis.Count)
            {
                if(member != null)
                {
                    m_memberUis[index].Init(m_team, member.id, member.ready);
                }
                else
                {
                    // A null member becomes id 0 and not ready. GetNumHuman does not count slots
                    // in this state.
                    m_memberUis[index].Init(m_team, 0, false);
                }
                m_memberDatas[index] = member;
                // The remove button carries the member id, or 0 for an empty slot.
                m_memberUis[index].SetButtonRemoveEventData(((member != null) ? member.id : 0));
            }
        }

        public Member GetMember(int index)
        {
            // Out-of-range indexes return null instead of throwing.
            if (index < 0 || index >= m_memberDatas.Length) return null;
            return m_memberDatas[index];
        }

        public void ShowMember(int index, bool show)
        {
            if (index >= 0 && index < m_memberUis.Count)
            {
                m_memberUis[index].gameObject.SetActive(show);
            }
        }

        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        public void ShowButtonAddAI(bool show)
        {
            if (m_buttonBlueAddAI != null)
            {
                // Only the button for this UI's team can show; the other stays hidden even when
                // show is true.
                m_buttonBlueAddAI.gameObject.SetActive(show && m_team == TeamType.Blue);
            }

            if (m_buttonRedAddAI != null)
            {
                m_buttonRedAddAI.gameObject.SetActive(show && m_team == TeamType.Red);
            }
        }

        /// <summary>
        /// Shows the panel and every slot again without touching member data.
        /// </summary>
        public void Reset()
        {
            Show(true);

            for (int i = 0; i < m_memberUis.Count; i++)
            {
                ShowMember(i, true);
            }
        }

        public int GetNumMemberUis()
        {
            return m_memberUis.Count;
        }

        public CreateMatchMemberView GetMemberUi(int index)
        {
            if (index >= 0 && index < GetNumMemberUis()) return m_memberUis[index];
            return null;
        }

        public int GetNumHuman()
        {
            int numHuman = 0;
            for(int i = 0; i < m_memberUis.Count; ++i)
            {
                // Counts slots whose view reports a non-zero user id.
                if (m_memberUis[i].GetUserId() != 0) ++numHuman;
            }
            return numHuman;
        }

        public void ChangeMemberAnchor(int memberIdx, Transform parent, Vector2 pos)
        {
            RectTransform rtf = parent.transform as RectTransform;
            // Moves the target parent to pos before reparenting. Passing false keeps the slot's
            // local layout under its new parent.
            rtf.anchoredPosition = pos;
            m_memberUis[memberIdx].transform.SetParent(parent, false);
        }

        //歸位至人員格子位置
        public void RecoverPrivateMatchAnchor()
        {
            for(int i = 0; i < m_memberUis.Count; ++i)
            {
                // Slot i goes back under anchor i, so there must be at least as many anchors as
                // slots.
                m_memberUis[i].transform.SetParent(GetMemberAnchor(i).transform, false);
            }
        }
    }
}
