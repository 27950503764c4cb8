/*
 * Holds references for a career mode view, set in the Inspector: a title, a left view with cup
 * titles and node images, and a right view with location, match details, a coin display and a GO
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using TMPro;

public class CareerModeElements: MonoBehaviour
{
	[Header ("Title")]
	public TextMeshProUGUI m_title;

	[Header ("Left View")]
	public TextMeshProUGUI m_cupTitle;
	public TextMeshProUGUI m_subTitle;
	/// <summary>
	/// m_Nodes and m_NodesTrans are filled separately in the Inspector, and no code here keeps
	/// their lengths equal.
	/// </summary>
	public Image[] m_Nodes;
	public RectTransform[] m_NodesTrans;

	[Header ("Right View")]
	public TextMeshProUGUI m_countryTitle;
	public TextMeshProUGUI m_cityTitle;
	public GameObject m_GOButton;
	public Image m_flag;
	public Image m_map;
	public TextMeshProUGUI m_MatchTitle;
	public TextMeshProUGUI m_MatchTime;
	public TextMeshProUGUI m_MatchType;
	public Image m_CoinIcon;
	public TextMeshProUGUI m_CoinText;
}
