using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Both setters do nothing when no RawImage is assigned.
/// </summary>
public class ProfileImageView : MonoBehaviour
{
    [SerializeField]
    private RawImage m_profileImage;

    public ProfileImageView()
    {
    }

    /// <summary>
    /// A view over the picture of a ProfileImageElements holder, for rows that carry no view of
    /// their own.
    /// </summary>
    public ProfileImageView(ProfileImageElements elements)
    {
        m_profileImage = elements.ProfileImage;
    }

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
