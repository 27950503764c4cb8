using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Both setters do nothing when no RawImage is assigned.
/// </summary>
public class ProfileImageView : MonoBehaviour
{
    [SerializeField]
    private RawImage m_profileImage;

    public void SetProfileImage(Texture texture)
    {
        if (null != m_profileImage)
        {
            m_profileImage.texture = texture;
        }
    }

    public void SetProfileImageActive(bool active)
    {
        if (null != m_profileImage)
        {
            m_profileImage.gameObject.SetActive(active);
        }
    }
}
