using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;

/// <summary>
/// The overlay shown while a goal replay plays (ReplayScreen prefab): the name tag of the player
/// the replay follows and, once the match's recording has started, the touch button that ends
/// the replay.
/// </summary>
public class ReplayScreen : ScreenBase, IDestroyable
{
	private GameObject m_touchBtn;
	private TextMeshProUGUI m_nameTag;

	public ReplayScreen()
	{
		LoadScreen("Assets/Bundles/UIPrefabs/ReplayScreen.prefab", CanvasType.Normal, true, "ui_prefabs");
		m_touchBtn = Root.FindChild("TouchBtn");
		m_nameTag = Root.GetChildComponent<TextMeshProUGUI>("NameTag");
		SetTouchBtnVisible(false);
	}

	public void SetTouchBtnVisible(bool visible)
	{
		if (m_touchBtn != null)
		{
			m_touchBtn.SetActive(visible);
		}
	}

	public void SetPlayerNameTag(object eventData)
	{
		if (m_nameTag != null)
		{
			m_nameTag.text = eventData != null ? eventData.ToString() : string.Empty;
		}
	}
}
