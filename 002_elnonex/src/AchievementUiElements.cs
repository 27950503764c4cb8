/*
 * Holds references for an achievement panel, set in the Inspector: tab toggles and panels, an
 * achievement list with its grid, template and badge icons, a friend bonus list, and an invite
 * code input.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ELNONEX.Utils;
using TMPro;

public class AchievementUiElements : MonoBehaviour
{
	/// <summary>
	/// Toggles and Panels are two separate arrays; nothing here ties index i in one to index i in
	/// the other.
	/// </summary>
	public Toggle[] Toggles;
	public GameObject[] Panels;

	[Header ("Achievement")]
	public ScrollRect AchievementsScrollRect;
	public GameObject AchievementsListGridObject;
	public SingleAchievementElements SingleAchievementElementsTemplete;
	public Image [] BadgesIcon;

	[Header ("Friend Bonus")]
	public ScrollRect FriendBonusScrollRect;
	public GameObject riendBonusListGridObject;
	public SingleFriendBonusElements SingleFriendBonusElementsTemplete;

	[Header ("Invite Code")]
	public TMPro.TMP_InputField InputFieldCode;
};
