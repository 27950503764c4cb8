/*
 * Keeps a ranking view's scroll rect, its grid layout transform and an array of profile picture
 * holders.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainRankUIElements : MonoBehaviour
{
    public ScrollRect m_scrollRect;
    public ProfileImageElements[] RankProfileImages;
    public RectTransform m_gridLayoutTransform;
}
