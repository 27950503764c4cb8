/*
 * Spawns m_flyingNumber copies of a hidden template under this object at random start points, and
 * each frame places every copy at its start point plus its own random offset scaled by two
 * progress values. Those progress fields are public and written from outside this class, so the
 * motion follows whatever drives them. StartFly builds the copies and turns on the per-frame
 * update; StopFly turns it off and destroys the copies.
 */
using UnityEngine;

/// <summary>
/// 友達ミッション画面で使用する画像の飛行演出
/// </summary>
public class FlyingCoins : MonoBehaviour
{
    [SerializeField]
    private GameObject m_coinTemplate = null;   // コインのオブジェクト

    // 表示位置の設定
    [SerializeField]
    private int m_startXRange = 0;  // 開始位置
    [SerializeField]
    private int m_startYRange = 0;
    [SerializeField]
    private int m_flyingXRange = 0; // 着地位置
    [SerializeField]
    private int m_flyingYRange = 0;
    [SerializeField]
    private float m_flyingYDiff = 0;
    [SerializeField]
    private int m_flyingNumber = 0; // 生成数

    /// <summary>
    /// Update multiplies each coin's offset by these values, so 0 leaves a coin at its start and 1
    /// places it at start plus the full offset.
    /// </summary>
    [HideInInspector]
    public float m_flyingXProgress = 0;   // 飛行X方向の進捗
    [HideInInspector]
    public float m_flyingYProgress = 0;   // 飛行Y方向の進捗

    private bool m_isAnimating = false;
    private GameObject[] m_coins = null;
    private Vector2[] m_coinStart = null;
    private Vector2[] m_coinTarget = null;

    private void Awake()
    {
        // The template stays hidden, so only the copies activated in StartFly are shown.
        m_coinTemplate.SetActive(false);

        m_flyingXProgress = 0f;
        m_flyingYProgress = 0f;
        m_isAnimating = false;
    }

    private void Update()
    {
        if (m_isAnimating)
        {
            for (int i = 0; i < m_coins.Length; i++)
            {
                // The Vector3 is built from two values, so every coin's local z is set to 0.
                m_coins[i].transform.localPosition = new Vector3(m_coinStart[i].x + m_coinTarget[i].x * m_flyingXProgress, m_coinStart[i].y + m_coinTarget[i].y * m_flyingYProgress);
            }
        }
    }

    /// <summary>
    /// インスタンスの生成と演出の開始を行う
    /// </summary>
    public void StartFly()
    {
        m_coins = new GameObject[m_flyingNumber];
        m_coinStart = new Vector2[m_flyingNumber];
        m_coinTarget = new Vector2[m_flyingNumber];

        for (int i = 0; i < m_coins.Length; i++)
        {
            m_coins[i] = GameObject.Instantiate(m_coinTemplate);
            m_coins[i].SetActive(true);
            m_coins[i].transform.SetParent(this.transform);

            // The integer Random.Range excludes its maximum, so with m_startXRange 100 the start x
            // falls between -100 and 99.
            m_coinStart[i] = new Vector2(Random.Range(0, m_startXRange * 2) - m_startXRange, Random.Range(0, m_startYRange * 2) - m_startYRange);
            // The x offset is a whole number from 0 up to m_flyingXRange - 1, with its sign
            // following the start side, so coins on the left drift left. The y offset is
            // m_flyingYRange times a factor from 1 to 1 + m_flyingYDiff; for example, 200 with a
            // diff of 0.5 gives 200 to 300.
            m_coinTarget[i] = new Vector2(Random.Range(0, m_flyingXRange) * ((m_coinStart[i].x < 0) ? -1 : 1), m_flyingYRange * Random.Range(1.0f, 1.0f + m_flyingYDiff));
            m_coins[i].transform.localPosition = new Vector2(m_coinStart[i].x, m_coinStart[i].y);
            m_coins[i].transform.localRotation = Quaternion.identity;
            m_coins[i].transform.localScale = Vector3.one;
        }

        m_isAnimating = true;
    }

    /// <summary>
    /// インスタンスの破棄と演出の停止を行う
    /// </summary>
    public void StopFly()
    {
        // StartFly must have run first, since m_coins is null until it does and the loop reads its
        // Length.
        m_isAnimating = false;
        for (int i = 0; i < m_coins.Length; i++)
        {
            Destroy(m_coins[i].gameObject);
        }
        m_coins = null;
        m_coinTarget = null;
    }
}
