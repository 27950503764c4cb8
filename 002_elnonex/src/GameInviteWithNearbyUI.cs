/*
 * Nearby invite toggle whose checked state is the checkmark object's active flag: a click flips it
 * and IsChecked reads it.
 */
using UnityEngine;
using ri.UI;

public class GameInviteWithNearbyUI : MonoBehaviour, IsCheckedInterface
{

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
}
