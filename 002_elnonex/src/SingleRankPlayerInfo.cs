/*
 * Fills one leaderboard row from ranker data and places it horizontally. SetPalyerInfo caches the
 * RectTransform that ResetPosition later writes, so it has to be called first. A layout caller can
 * read GetNameLength to space rows by the name's preferred width.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 排行的玩家資訊
/// </summary>
public class SingleRankPlayerInfo : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _playerRank = null;
    [SerializeField] private TextMeshProUGUI _playerName = null;
    [SerializeField] private HeadIconUI       m_headIconUI       = null; //玩家頭像UI
    private                  RectTransform    _rectTransform     = null;
    
    public void SetPalyerInfo(LeaderboardSingleRankerData rankerData)
    {
        _rectTransform = gameObject.GetComponent<RectTransform>();
        // A negative rank shows N/A; otherwise the zero-based rank is made one-based and padded to
        // two digits, so rank 4 shows as 05.
        var rankNum = rankerData.rank < 0 ? " N/A  " : $" {rankerData.rank + 1:00} - ";
        _playerName.text = rankNum + rankerData.name;
        m_headIconUI.Initial(rankerData.userid);
    }

    // 設定玩家座標
    public void ResetPosition(float xPoint)
    {
        Vector2 resetPoint = new Vector2(xPoint, 5);
        _rectTransform.localPosition = resetPoint;
        _rectTransform.anchoredPosition = resetPoint;
    }

    // 玩家名稱長度
    public float GetNameLength => _playerName.preferredWidth;
}
