/*
 * Friend invite toggle whose checked state is the active flag of the checkmark object. A click
 * flips it and IsCheckedInterface reads it. On each enable, it shows how many friends are online.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using ri.UI;

public class GameInviteWithFriendUI : MonoBehaviour, IsCheckedInterface
{
    [SerializeField]
    private TextMeshProUGUI m_textAvailable;
    [SerializeField]
    private GameObject m_imageChecked;

    public bool IsChecked()
    {
        return m_imageChecked.activeSelf;
    }

    public void OnButtonCheckClicked()
    {
        if (null == m_imageChecked)
        {
            return;
        }
        
        m_imageChecked.SetActive(!m_imageChecked.activeSelf);
    }

    void UpdateAvailableText()
    {
        int availableCount = 0;
        List<ELNONEX.HTTPRequests.GetFriends.FriendListData> friends = ELNONEX.Utils.Services.Get<FriendsService>().GetFriendsList();
        ELNONEX.Service.OnlineStatusChecker onlineChecker = ELNONEX.Utils.Services.Get<ELNONEX.Service.OnlineStatusChecker>();

        // Only friends whose status is Online are counted; any other status is left out of the
        // number.
        for (int i = 0; i < friends.Count; i++)
        {
            if (onlineChecker.GetUserStatus(friends[i].user.userId) == ELNONEX.Service.OnlineStatusChecker.UserStatus.Online)
                availableCount++;
        }

        m_textAvailable.text = string.Format(ELNONEX.LocalizationManager.Localize(424), availableCount);
    }

    void OnEnable()
    {
        UpdateAvailableText();
    }

}
