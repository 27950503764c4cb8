using System.Collections.Generic;
using ri.MainGame;
using ELNONEX.CreateMatch;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// The create-match room screen over the prefab's CreateMatchUIElements: the red and blue team
	/// panels with their member slots, the option dropdowns (each tagged so its change event says
	/// which option it is), the room code, the owner and member buttons, the share-room countdown,
	/// the microphone buttons and the room chat with its input, emoji box and slide in and out.
	/// </summary>
	public class CreateMatchView : IView
	{
		public const string UI_PREFAB_PATH = "converted/CreateMatchUI.prefab";

		private const string OPTION_ARROW_NAME = "Arrow";
		private const string LOADING_UI_PATH = "Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab";
		private const float CHAT_SLIDE_DURATION = 0.3f;
		private const float CHAT_SLIDE_STEP = 0.03f;
		private const float VSFX_FADE_DURATION = 0.5f;

		private CreateMatchUIElements m_uiElements = null;
		private Dictionary<int, CreateMatchTeamUI> m_teamUis = new Dictionary<int, CreateMatchTeamUI>();
		private Dictionary<int, Dropdown> m_options = new Dictionary<int, Dropdown>();
		private Dictionary<int, List<int>> m_notInteractableItems = new Dictionary<int, List<int>>();
		private Dictionary<int, int> m_lastOptionValues = new Dictionary<int, int>();
		private SimpleLoadingUI m_loadingUi = null;
		private Vector2 m_chatShownPosition;

		public bool isChatHide = false;
		public bool isSliding = false;

		#region IView implementation
		/// <summary>
		/// Takes the preloaded room screen and hides its templates; the chat's shown position is
		/// kept for the slides.
		/// </summary>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			m_uiElements = MainUiManager.Instance.GetUi<CreateMatchUIElements>(UI_PREFAB_PATH);
			m_uiElements.TeamTemplate.SetActive(false);
			m_uiElements.OptionTemplate.SetActive(false);
			m_chatShownPosition = m_uiElements.ChatRectTransform.anchoredPosition;

			if (callback != null)
			{
				callback();
			}
		}

		public void Close()
		{
			m_uiElements.gameObject.SetActive(false);
		}

		public void Destroy()
		{
			if (null != m_uiElements)
			{
				GameObject.Destroy(m_uiElements.gameObject);
			}
		}

		public void TransitionIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(m_uiElements.transform);

			if (callback != null)
			{
				callback();
			}
		}

		public void TransitionOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(m_uiElements.transform);

			if (callback != null)
			{
				callback();
			}
		}

		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			TransitionIn(callback);
		}

		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			TransitionOut(callback);
		}
		#endregion

		#region Teams
		/// <summary>
		/// Builds a team panel from the team template under the team's anchor.
		/// </summary>
		public void CreateTeamUi(int team)
		{
			GameObject anchor;
			switch ((TeamType)team)
			{
				case TeamType.Red:
					anchor = m_uiElements.AnchorRed;
					break;
				case TeamType.Blue:
					anchor = m_uiElements.AnchorBlue;
					break;
				default:
					anchor = m_uiElements.AnchorNoTeam;
					break;
			}

			GameObject teamObj = GameObject.Instantiate(m_uiElements.TeamTemplate);
			teamObj.transform.SetParent(anchor.transform, false);
			teamObj.SetActive(true);

			CreateMatchTeamUI teamUi = teamObj.GetComponent<CreateMatchTeamUI>();
			teamUi.Init(team);
			m_teamUis[team] = teamUi;
		}

		public void SetupTeamNumber(int team, int teamSize)
		{
			m_teamUis[team].SetAnchorActive(teamSize);
		}

		/// <summary>
		/// The screen resets every team value it knows; only those with a panel have one to reset.
		/// </summary>
		public void ResetTeam(int team)
		{
			CreateMatchTeamUI teamUi;
			if (m_teamUis.TryGetValue(team, out teamUi))
			{
				teamUi.Reset();
			}
		}

		public int GetNumMemberUisPerTeam()
		{
			foreach (CreateMatchTeamUI teamUi in m_teamUis.Values)
			{
				return teamUi.GetNumMemberUis();
			}
			return 0;
		}

		public int GetNumHumanAllTeam()
		{
			int numHuman = 0;
			foreach (CreateMatchTeamUI teamUi in m_teamUis.Values)
			{
				numHuman += teamUi.GetNumHuman();
			}
			return numHuman;
		}

		public Member GetTeamMemberData(int team, int index)
		{
			return m_teamUis[team].GetMember(index);
		}

		/// <summary>
		/// An AI member cannot change team, so its change-team button stays hidden.
		/// </summary>
		public void SetupTeamMemberUi(int team, int index, Member member, bool isAI = false)
		{
			m_teamUis[team].SetupMember(index, member);
			if (isAI)
			{
				ShowTeamMemberButtonChangeTeam(team, index, false);
			}
		}

		public void ShowTeamMember(int team, int index, bool show)
		{
			m_teamUis[team].ShowMember(index, show);
		}

		public void ShowTeamMemberButtonRemove(int team, int index, bool show)
		{
			CreateMatchMemberView memberUi = m_teamUis[team].GetMemberUi(index);
			if (memberUi != null)
			{
				memberUi.ShowButtonRemove(show);
			}
		}

		public void ShowTeamMemberButtonChangeTeam(int team, int index, bool show)
		{
			CreateMatchMemberView memberUi = m_teamUis[team].GetMemberUi(index);
			if (memberUi != null)
			{
				memberUi.ShowButtonChangeTeam(show);
			}
		}

		public void SetTeamMemberButtonChangeTeamInteractable(int team, int index, bool interactable)
		{
			CreateMatchMemberView memberUi = m_teamUis[team].GetMemberUi(index);
			if (memberUi != null)
			{
				memberUi.SetButtonChangeTeamInteractable(interactable);
			}
		}

		public void SetTeamMemberNameColor(int team, int index, Color color)
		{
			CreateMatchMemberView memberUi = m_teamUis[team].GetMemberUi(index);
			if (memberUi != null)
			{
				memberUi.SetTextPlayerNameColor(color);
			}
		}

		public void ShowTeamButtonAddAI(int team, bool show)
		{
			m_teamUis[team].ShowButtonAddAI(show);
		}
		#endregion

		#region Options
		/// <summary>
		/// Builds an option dropdown from the option template with the given items and chosen
		/// index; its action carries the tag. A change to an item made not interactable is put back
		/// to the last allowed item.
		/// </summary>
		public void CreateOption(int tag, List<string> items, int defaultIndex)
		{
			GameObject optionObj = GameObject.Instantiate(m_uiElements.OptionTemplate);
			optionObj.transform.SetParent(m_uiElements.OptionTemplate.transform.parent, false);
			optionObj.SetActive(true);

			RIDropdownAction action = optionObj.GetComponentInChildren<RIDropdownAction>(true);
			if (action != null)
			{
				action.EventData = tag;
			}

			Dropdown dropdown = optionObj.GetComponentInChildren<Dropdown>(true);
			dropdown.ClearOptions();
			dropdown.AddOptions(items);
			dropdown.value = defaultIndex;
			m_lastOptionValues[tag] = dropdown.value;
			dropdown.onValueChanged.AddListener((int value) =>
			{
				if (m_notInteractableItems.ContainsKey(tag) && m_notInteractableItems[tag].Contains(value))
				{
					dropdown.value = m_lastOptionValues[tag];
					return;
				}
				m_lastOptionValues[tag] = value;
			});

			m_options[tag] = dropdown;
		}

		public int GetOptionValue(int tag)
		{
			return m_options[tag].value;
		}

		public void SetOptionValue(int tag, int value)
		{
			m_options[tag].value = value;
		}

		public void SetOptionInteractable(int tag, bool interactable)
		{
			m_options[tag].interactable = interactable;
		}

		public void SetOptionItemNotInteractable(int tag, List<int> items)
		{
			m_notInteractableItems[tag] = new List<int>(items);
		}

		public void ShowOptionDropdownArrow(int tag, bool show)
		{
			Transform arrow = m_options[tag].transform.Find(OPTION_ARROW_NAME);
			if (arrow != null)
			{
				arrow.gameObject.SetActive(show);
			}
		}
		#endregion

		#region Buttons
		public void SetTextRoomCode(string roomCode)
		{
			m_uiElements.TextRoomCode.text = roomCode;
		}

		public void ShowButtonQuit(bool show)
		{
			m_uiElements.ButtonQuit.SetActive(show);
		}

		public void ShowButtonStart(bool show)
		{
			m_uiElements.ButtonStart.gameObject.SetActive(show);
		}

		public void SetButtonStartInteractable(bool interactable)
		{
			m_uiElements.ButtonStart.interactable = interactable;
		}

		public void ShowButtonReady(bool show)
		{
			m_uiElements.ButtonReady.gameObject.SetActive(show);
		}

		public void ShowButtonNotReady(bool show)
		{
			m_uiElements.ButtonNotReady.gameObject.SetActive(show);
		}

		public void ShowButtonInviteFriends(bool show)
		{
			m_uiElements.ButtonInviteFriends.SetActive(show);
		}

		public void ShowButtonShareRoom(bool show)
		{
			m_uiElements.ButtonShareRoom.SetActive(show);
		}

		/// <summary>
		/// Draws the share-room button at the given sorting order, above an open popup list.
		/// </summary>
		public void SetShareBtnOrderLayer(int order)
		{
			Canvas canvas = m_uiElements.ButtonShareRoom.GetComponent<Canvas>();
			if (canvas == null)
			{
				canvas = m_uiElements.ButtonShareRoom.AddComponent<Canvas>();
			}
			canvas.overrideSorting = true;
			canvas.sortingOrder = order;
		}

		public void ShowShareRoomText(bool show)
		{
			m_uiElements.ShareRoomText.SetActive(show);
		}

		public void ShowShareRoomCountdown(bool show)
		{
			m_uiElements.ShareRoomCountdown.SetActive(show);
		}

		public void SetShareRoomCountdownText(string text)
		{
			m_uiElements.ShareRoomCountdownText.text = text;
		}

		public void VisibleMicOn(bool visible)
		{
			m_uiElements.MicOnButton.SetActive(visible);
		}

		public void VisibleMicOff(bool visible)
		{
			m_uiElements.MicOffButton.SetActive(visible);
		}

		/// <summary>
		/// Fades the versus effect in.
		/// </summary>
		public void InitVSFX()
		{
			Image vsfx = m_uiElements.VSFX;
			vsfx.gameObject.SetActive(true);
			new RiLinearTweener(0f, 1f, VSFX_FADE_DURATION, 0f, (float alpha) =>
			{
				vsfx.color = new Color(vsfx.color.r, vsfx.color.g, vsfx.color.b, alpha);
			}, CHAT_SLIDE_STEP);
		}
		#endregion

		#region Chat
		public GameObject GetAnchorChatMessageAreaUI()
		{
			return m_uiElements.AnchorChatMessageAreaUI;
		}

		/// <summary>
		/// Puts a hidden loading indicator over the chat, shown while the chat is blocked.
		/// </summary>
		public void CreateChatLoadingUI()
		{
			m_loadingUi = MainUiManager.CreateUi<SimpleLoadingUI>(LOADING_UI_PATH);
			if (m_loadingUi != null)
			{
				m_loadingUi.transform.SetParent(m_uiElements.AnchorLoadingUI.transform, false);
				m_loadingUi.gameObject.SetActive(false);
			}
		}

		public void ShowLoadingUI(bool show)
		{
			if (m_loadingUi != null)
			{
				m_loadingUi.gameObject.SetActive(show);
			}
		}

		/// <summary>
		/// The chat starts shown at its place, with an empty input and the emoji box closed.
		/// </summary>
		public void SetChatStatus()
		{
			isChatHide = false;
			isSliding = false;
			m_uiElements.ChatRectTransform.anchoredPosition = m_chatShownPosition;
			ClearInputTxt();
			VisibleEmojiBox(false, true);
		}

		public string GetInputTxt()
		{
			return m_uiElements.ChatInput.text;
		}

		public void SetChatInputTxt(string text)
		{
			m_uiElements.ChatInput.text = text;
		}

		public void ClearInputTxt()
		{
			m_uiElements.ChatInput.text = string.Empty;
			m_uiElements.ChatMsgTxt.text = string.Empty;
		}

		public string GetChatMsgTxt()
		{
			return m_uiElements.ChatMsgTxt.text;
		}

		public void SetChatMsgTxt(string text)
		{
			m_uiElements.ChatMsgTxt.text = text;
		}

		/// <summary>
		/// A picked emoji's caption is added to the input.
		/// </summary>
		public void SetEmojiTxt(string emojiCaption)
		{
			m_uiElements.ChatInput.text += emojiCaption;
		}

		public void CreateEmoji()
		{
			m_uiElements.EmojiList.CreateEmoji();
		}

		public bool GetEmojiBoxVisible()
		{
			return m_uiElements.EmojiBox.IsShow;
		}

		public void VisibleEmojiBox(bool visible, bool isGroupChannel)
		{
			if (visible)
			{
				m_uiElements.EmojiBox.Show(isGroupChannel);
			}
			else
			{
				m_uiElements.EmojiBox.Hide(isGroupChannel);
			}
		}

		/// <summary>
		/// Slides the chat back to its place.
		/// </summary>
		public void SlideInChat()
		{
			SlideChat(m_chatShownPosition.x - m_uiElements.ChatRectTransform.sizeDelta.x, m_chatShownPosition.x, false);
		}

		/// <summary>
		/// Slides the chat out by its own width.
		/// </summary>
		public void SlideOutChat()
		{
			SlideChat(m_chatShownPosition.x, m_chatShownPosition.x - m_uiElements.ChatRectTransform.sizeDelta.x, true);
		}

		private void SlideChat(float fromX, float toX, bool hide)
		{
			RectTransform chat = m_uiElements.ChatRectTransform;
			isSliding = true;
			new RiLinearTweener(fromX, toX, CHAT_SLIDE_DURATION, 0f, (float x) =>
			{
				chat.anchoredPosition = new Vector2(x, chat.anchoredPosition.y);
			}, CHAT_SLIDE_STEP, () =>
			{
				isSliding = false;
				isChatHide = hide;
			});
		}
		#endregion
	}
}
