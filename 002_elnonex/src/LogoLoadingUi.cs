/*
 * Loading overlay for the logo loading step. Start announces Loading_LogoUiEnabled and locks
 * button actions through EventManager, and OnDestroy unlocks them, so input stays gated while this
 * object exists. Update and LateUpdate both move it to last sibling every frame, keeping it drawn
 * above siblings added later.
 */
using UnityEngine;
using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine.UI;

public class LogoLoadingUi : MonoBehaviour
{
	[SerializeField]
	private Text m_hintText;

	private void Awake()
	{
	}

	private void Start()
	{
		Services.Get<EventManager>().SendEvent((int)EGameEvents.Loading_LogoUiEnabled, null);
		Services.Get<EventManager>().LockGateForButtonAction();
	}

	private void OnDestroy()
	{
		Services.Get<EventManager>().UnlockGateForButtonAction();
	}

	private void Update()
	{
		this.transform.SetAsLastSibling();
	}

	private void LateUpdate()
	{
		this.transform.SetAsLastSibling();
	}

	public void SetHintText(string text)
	{
		if (m_hintText != null)
			m_hintText.text = text;
	}

	/// <summary>
	/// Shows or hides the hint text.
	/// </summary>
	public bool m_showTeamHint
	{
		// Write-only; it does nothing when no hint text is assigned.
		set
		{
			if (m_hintText != null)
				m_hintText.gameObject.SetActive(value);
		}
	}
}
