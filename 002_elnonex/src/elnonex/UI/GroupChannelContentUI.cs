/*
 * Runs the group chat channel panel, switching one set of buttons and labels among the create,
 * message detail, edit and invite layouts that Setup selects. Each button handler plays a sound,
 * registers a callback on its ScBtnEffect and starts the effect. The callback sends a game event
 * or opens a popup. No handler that checks IsAnyBtnEffectShowing acts while an effect is showing.
 * Two subscribed events keep the create button label and the confirm button's enablement in step
 * with player selection counts. AddHeadIcon lays member icons out in a row, and clicking an icon
 * shows a name box and highlight that Update realigns every frame.
 */
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;
using SendBird;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
	public class GroupChannelContentUI : MonoBehaviour
	{
		/// <summary>
		/// Selects which layout OnTypeChanged shows; None has no case there, so the buttons stay
		/// hidden by that method's initial reset.
		/// </summary>
		public enum Type
		{
			None	= 0,
			Create	= 1,
			Messages = 2,
			Edit = 3,
			Invite = 4,
		}

		[SerializeField] private Text				m_textTitle			= null;
		[SerializeField] private Text				m_textMembers		= null;
		[SerializeField] private Button				m_buttonLeave		= null;
		[SerializeField] private Button				m_buttonEdit		= null;
		[SerializeField] private Button				m_buttonDelete		= null;
		[SerializeField] private Button				m_buttonCreateGroup = null;
		[SerializeField] private TextMeshProUGUI	m_textCreateGroup	= null;			// for dynamic number of members
		[SerializeField] private Button				m_buttonConfirmInvite = null;
		[SerializeField] private Button				m_buttonCreateGroupMatch = null;
		[SerializeField] private Button				m_buttonRename		= null;
		[SerializeField] private Button				m_buttonInvite		= null;
		[SerializeField] private Button				m_buttonBack		= null;
		[SerializeField] private Button				m_buttonCopyUrl		= null;
		[SerializeField] private Text				m_textCenter		= null;

		[SerializeField] private Text				m_membersNumber 	= null;			// body number
		[SerializeField] private GameObject			HeadIconSample 		= null;
		[SerializeField] private RectTransform		HeadIconAnchorRoot	= null;
		[SerializeField] private Transform			HeadIconAnchor 		= null;

		[SerializeField] private GameObject			frontPageRoot		= null;			// frontPage

		// Group list
		[SerializeField] private Transform			m_nameBoxMask	        = null;
		[SerializeField] private GameObject			m_nameBox	        	= null;
		[SerializeField] private TextMeshProUGUI	m_textPlayerNickname	= null;
		[SerializeField] private RectTransform      m_highlightMask			= null;
		[SerializeField] private RectTransform		m_imageHighlight		= null;
		[SerializeField] private ScBtnEffect		m_createGroupBtnEffect			= null;
		[SerializeField] private ScBtnEffect		m_confirmInviteBtnEffect		= null;
		[SerializeField] private ScBtnEffect		m_leaveBtnEffect				= null;
		[SerializeField] private ScBtnEffect		m_renameBtnEffect				= null;
		[SerializeField] private ScBtnEffect		m_copyUrlBtnEffect				= null;
		[SerializeField] private ScBtnEffect		m_groupBtnEffect				= null;
		[SerializeField] private ScBtnEffect		m_backBtnEffect					= null;
		[SerializeField] private ScBtnEffect		m_createGroupMatchBtnEffect		= null;
		[SerializeField] private ScBtnEffect		m_inviteBtnEffect				= null;
		[SerializeField] private ScBtnEffect		m_editBtnEffect					= null;
		[SerializeField] private ScBtnEffect		m_deleteBtnEffect				= null;

		/// <summary>
		/// Parallel lists: index i in both belongs to the same member, because AddHeadIcon appends
		/// to both and ClearHeadIcons clears both.
		/// </summary>
		private List<GameObject>	m_headIcons = new List<GameObject>();
		private List<string>		m_nicknames = new List<string>();
		/// <summary>
		/// Index of the icon whose name box is showing; -1 means none, and UpdateHighlightPosition
		/// ignores any value outside m_headIcons.
		/// </summary>
		private int 				m_preProfile = -1;

		/// <summary>
		/// X offset for the next head icon; it grows by 105 per icon and ClearHeadIcons resets it
		/// to 0.
		/// </summary>
		private float currentWidth;

		private Type				m_curType			= Type.Create;

		private GameEventListener	m_eventListener		= null;

		/// <summary>
		/// Anchored positions of four buttons, captured in Awake and indexed by the BTN_ constants
		/// below.
		/// </summary>
		private Vector2[]			m_buttonPositions	= null;
		/// <summary>
		/// m_numPlayers is the member count from SetNumPlayers; m_numTickedPlayers moves by one per
		/// toggle event and drives confirm enablement and the popup counts.
		/// </summary>
		private int					m_numPlayers			;
		private int					m_numTickedPlayers		;
		private const int			BTN_DELETE				= 0;
		private const int			BTN_INVITE				= 1;
		private const int			BTN_RENAME				= 2;
		private const int			BTN_CREATE_MATCH		= 3;
		private const int			NUM_BTN_POSITIONS		= 4;			// this is not actual button number

		private void Awake()
		{
			// Positions are read before any layout change, so they hold the values the buttons
			// have when the component wakes.
			m_buttonPositions = new Vector2[NUM_BTN_POSITIONS];
			m_buttonPositions[BTN_DELETE]			= m_buttonDelete		.GetComponent<RectTransform>().anchoredPosition;
			m_buttonPositions[BTN_INVITE]			= m_buttonInvite		.GetComponent<RectTransform>().anchoredPosition;
			m_buttonPositions[BTN_RENAME]			= m_buttonRename		.GetComponent<RectTransform>().anchoredPosition;
			m_buttonPositions[BTN_CREATE_MATCH]		= m_buttonCreateGroupMatch			.GetComponent<RectTransform>().anchoredPosition;

			// Handlers are assigned with =, so each button has exactly the delegate set here.
			UIEventListener.Get(m_buttonLeave		.gameObject).onClick = OnLeaveClicked;
			UIEventListener.Get(m_buttonEdit		.gameObject).onClick = OnEditClicked;
			UIEventListener.Get(m_buttonDelete		.gameObject).onClick = OnDeleteClicked;
			UIEventListener.Get(m_buttonCreateGroup	.gameObject).onClick = OnCreateGroupClicked;
			UIEventListener.Get(m_buttonConfirmInvite.gameObject).onClick = OnConfirmInviteClicked;
			UIEventListener.Get(m_buttonRename		.gameObject).onClick = OnRenameClicked;
			UIEventListener.Get(m_buttonCreateGroupMatch.gameObject).onClick = CreateGroupMatchBtnClick;

			// Invite and back use inline lambdas but keep the same guard, sound, register
			// callback, show effect order as the named handlers.
			UIEventListener.Get(m_buttonInvite      .gameObject).onClick = () =>
			{
				if(IsAnyBtnEffectShowing())
				{
					return;
				}

				ManagerComponent<SoundManager>.Instance.PlaySfx(46);
				// The event goes through the effect's callback rather than being sent directly, so
				// ScBtnEffect decides when it fires.
				m_inviteBtnEffect.RegisterCb(() =>
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_OpenInviteUI);
				});
				m_inviteBtnEffect.ShowEffect();
			};

			UIEventListener.Get(m_buttonBack		.gameObject).onClick = () =>
			{
				if(IsAnyBtnEffectShowing())
				{
					return;
				}

				ManagerComponent<SoundManager>.Instance.PlaySfx(46);
				m_backBtnEffect.RegisterCb(() =>
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_Back);
				});
				m_backBtnEffect.ShowEffect();
			};

			m_eventListener = new GameEventListener();

			// Both handlers cast their event data, so the senders must supply an int and a
			// PlayerListItemToggleValueChanged respectively.
			m_eventListener.ListenForEvent(EGameEvents.ChatChannel_NumSelectedPlayerItemChanged,	HandleNumSelectedPlayerItemChanged);
			m_eventListener.ListenForEvent(EGameEvents.ChatChannel_PlayerListItemValueChanged,		HandlePlayerListItemValueChanged);

			// The sample is only an Instantiate template for AddHeadIcon, so it stays hidden.
			HeadIconSample.SetActive(false);
		}


		/// <summary>
		/// Destroying the listener stops the two handlers from being called on a destroyed
		/// component, and clearing the field makes the null check skip a repeat.
		/// </summary>
		void OnDestroy()
		{
			if(m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}
		}

		void Update() 
		{
			// if the mouse not click on light bule icon, and the nameBox appears, then disapear it
			if(UnityEngine.Input.GetMouseButtonDown(0))
			{
				// Only the left press itself is checked, not where it lands, and both objects must
				// be active for them to be hidden.
				if(m_nameBox.activeInHierarchy && m_imageHighlight.gameObject.activeInHierarchy)
				{
					m_nameBox.SetActive(false);
					m_imageHighlight.gameObject.SetActive(false);
				}
			}

			// Realigning every frame keeps the name box and highlight on their icon if that icon
			// moves.
			UpdateHighlightPosition();
		} 

		private void CopyUrlClicked()
		{
			
			if(IsAnyBtnEffectShowing())
			{
				return;
			}

			ManagerComponent<SoundManager>.Instance.PlaySfx(46);
			m_copyUrlBtnEffect.RegisterCb(() =>
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_CopyInviteURL);
			});
			m_copyUrlBtnEffect.ShowEffect();
		}

		private void OnLeaveClicked()
		{
			if(IsAnyBtnEffectShowing())
			{
				return;
			}
			ManagerComponent<SoundManager>.Instance.PlaySfx(46);
			m_leaveBtnEffect.RegisterCb(() =>
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_CheckLeave);
			});
			
			m_leaveBtnEffect.ShowEffect();
		}

		private void OnEditClicked()
		{
			if(IsAnyBtnEffectShowing())
			{
				return;
			}

			ManagerComponent<SoundManager>.Instance.PlaySfx(46);
			m_editBtnEffect.RegisterCb(() =>
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_OpenEditUI);
			});
			m_editBtnEffect.ShowEffect();
		}

		private void OnDeleteClicked()
		{
			if(IsAnyBtnEffectShowing())
			{
				return;
			}

			ManagerComponent<SoundManager>.Instance.PlaySfx(46);
			m_deleteBtnEffect.RegisterCb(() =>
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_CheckDelete);
			});
			m_deleteBtnEffect.ShowEffect();
		}

		private void OnCreateGroupClicked()
		{
			// The handler checks interactable itself; HandleNumSelectedPlayerItemChanged sets it
			// true only when at least one player is selected.
			if(!m_buttonCreateGroup.interactable || IsAnyBtnEffectShowing())
			{
				return;
			}

			ManagerComponent<SoundManager>.Instance.PlaySfx(46);
			m_createGroupBtnEffect.RegisterCb(() =>
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_CheckCreate);
			});
			m_createGroupBtnEffect.ShowEffect();
		}

		private void OnConfirmInviteClicked()
		{
			if(!m_buttonConfirmInvite.interactable || IsAnyBtnEffectShowing())
			{
				return;
			}

			ManagerComponent<SoundManager>.Instance.PlaySfx(46);
			m_confirmInviteBtnEffect.RegisterCb(() =>
			{
				// Edit and Invite each open a two-button popup, and the confirm event is sent only
				// from the right button's callback, so cancelling sends nothing. Other types do
				// nothing when the effect's callback runs.
				switch (m_curType)
				{
					case Type.Edit:
						ManagerComponent<PopupManager>.Instance.LoadDialogTwoButtonBox(delegate (TwoBtnDialoguePopup p_popup) 
						{
							p_popup.SetTitleText(LocalizationManager.Localize(StringIndexRef.Dialogue_Title_Default));
							// The number shown is members minus ticked players, e.g. 5 members
							// with 3 ticked formats 2 into the kick message.
							p_popup.SetBodyText(string.Format(LocalizationManager.Localize(StringIndexRef.Dialogue_Msg_GroupChannelKick), m_numPlayers - m_numTickedPlayers));
							p_popup.SetLeftBtnText(LocalizationManager.Localize(StringIndexRef.Btn_CANCEL));
							p_popup.SetRightBtnText(LocalizationManager.Localize(StringIndexRef.Btn_OK));
							p_popup.SetRightBtnCb(delegate ()
							{
								Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_ConfirmEditGroupChanel);
							});
						}, false);
						break;

					case Type.Invite :
						ManagerComponent<PopupManager>.Instance.LoadDialogTwoButtonBox(delegate (TwoBtnDialoguePopup p_popup) 
						{
							p_popup.SetTitleText(LocalizationManager.Localize(StringIndexRef.Dialogue_Title_Default));
							// Invite formats the ticked count directly, e.g. 2 ticked shows 2.
							p_popup.SetBodyText(string.Format(LocalizationManager.Localize(StringIndexRef.Dialogue_Msg_GroupChannelInvite), m_numTickedPlayers));
							p_popup.SetLeftBtnText(LocalizationManager.Localize(StringIndexRef.Btn_CANCEL));
							p_popup.SetRightBtnText(LocalizationManager.Localize(StringIndexRef.Btn_OK));
							p_popup.SetRightBtnCb(delegate ()
							{
								Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_ConfirmInvite);
							});
						}, false);
						break;
				}
			});
			m_confirmInviteBtnEffect.ShowEffect();
		}

		private void OnRenameClicked()
		{
			if(IsAnyBtnEffectShowing())
			{
				return;
			}

			ManagerComponent<SoundManager>.Instance.PlaySfx(46);
			m_renameBtnEffect.RegisterCb(() =>
			{
				// The current channel's Url is read when the callback runs, not at click time.
				Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_OpenRenameUI, SendbirdChat.GetCurChannel().Url);
			});
			m_renameBtnEffect.ShowEffect();
		}

		private void CreateGroupMatchBtnClick()
		{
			if(IsAnyBtnEffectShowing())
			{
				return;
			}

			ManagerComponent<SoundManager>.Instance.PlaySfx(46);
			m_createGroupMatchBtnEffect.RegisterCb(() =>
			{
				// Switches the main UI to the group match screen, marks it as a quick friends
				// match named by the current channel's Url, and passes that Url with true to the
				// invite UI's team check.
				ManagerComponent<PopupManager>.Instance.DisableCurrentBasePage();
				ManagerComponent<MainUiManager>.Instance.ShowBottomBar();
				ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowCoinBtn(true);
				ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBillBtn(true);
				ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);
				ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowMiniChat(false);
				ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);
				ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowBackButton(true);
				ManagerComponent<MainUiManager>.Instance.OpenGroupMatchUI();
				ManagerComponent<MainUiManager>.Instance.GroupMatchUI.QuickFriendsMatch = true;
				ManagerComponent<MainUiManager>.Instance.GroupMatchUI.QuickFriendsMatchChannelName = SendbirdChat.GetCurChannel().Url;
				ManagerComponent<MainUiManager>.Instance.GroupMatchUI.m_GameInviteUI.SetInviteWithTeamUIChecked(SendbirdChat.GetCurChannel().Url, true);
			});
			
			m_createGroupMatchBtnEffect.ShowEffect();
		}

		private EventResult HandleNumSelectedPlayerItemChanged(object eventData)
		{
			// The event data must be a boxed int or the cast throws.
			var numPlayers = (int)eventData;
			m_textCreateGroup.text = string.Format(LocalizationManager.Localize(StringIndexRef.GroupChannel_CreateButton), numPlayers);
			// The button is enabled and its label turned white only above zero, e.g. 0 leaves a
			// gray, disabled button and 1 an enabled, white one.
			var b = numPlayers > 0;
			m_buttonCreateGroup.interactable = b;
			SetTextCreateGroupColor(b);
			return null;
		}

		private EventResult HandlePlayerListItemValueChanged(object eventData)
		{
			// The count is not clamped and starts from whatever Setup or SetNumPlayers last set.
			var data = (GameEventTypes.PlayerListItemToggleValueChanged)eventData;
			if(data.ticked)
			{
				m_numTickedPlayers++;
			}
			else
			{
				m_numTickedPlayers--;
			}
			switch (m_curType)
			{
				case Type.Edit:
					// Edit stays confirmable while at least one member is unticked, e.g. 4 ticked
					// of 5 enables it and 5 of 5 disables it.
					m_buttonConfirmInvite.interactable = m_numTickedPlayers < m_numPlayers;
					break;
				
				case Type.Invite:
					// Invite needs at least one ticked player.
					m_buttonConfirmInvite.interactable = m_numTickedPlayers > 0;
					break;
			}
			return null;
		}

		// Outer call: type Create, Message, Edit, Invite
		public void Setup(Type type)
		{
			// Counters are zeroed before the layout changes, so ticks from the previous type do
			// not carry over.
			m_curType = type;
			m_numPlayers = 0;
			m_numTickedPlayers = 0;
			OnTypeChanged();
		}

		private void OnTypeChanged()
		{
			// Set the kinds of buttons in different type
			m_textTitle.gameObject.SetActive(false);
			m_buttonEdit.gameObject.SetActive(false);
			m_buttonLeave.gameObject.SetActive(false);
			m_buttonDelete.gameObject.SetActive(false);
			m_buttonRename.gameObject.SetActive(false);
			m_buttonCreateGroup.gameObject.SetActive(false);
			m_buttonConfirmInvite.gameObject.SetActive(false);
			(m_buttonConfirmInvite.transform.parent).gameObject.SetActive(false);
			m_buttonInvite.gameObject.SetActive(false);
			m_buttonBack.gameObject.SetActive(false);
			m_textCenter.gameObject.SetActive(false);
			m_buttonCreateGroupMatch.gameObject.SetActive(false);

			m_buttonCreateGroup.interactable = false;
			m_textCreateGroup.color = Color.gray;
			switch (m_curType)
			{
				case Type.Create:			// --- --- --- --- --- "Create Group Channel UI" --- --- --- --- ---
					frontPageRoot.SetActive(false);
					m_buttonCreateGroup.gameObject.SetActive(true);
					m_buttonCreateGroup.transform.parent.gameObject.SetActive(true);
					ShowMemberNames(false);
					m_textTitle.gameObject.SetActive(true);
					m_textTitle.text = LocalizationManager.Localize(StringIndexRef.GroupLabel_Create).ToUpper();
					break;

				case Type.Messages:			// --- --- --- --- --- "Group Channel Detail UI" --- --- --- --- ---
					frontPageRoot.SetActive(true);
					Vector2 HeadIconAnchorRootPos = HeadIconAnchorRoot.anchoredPosition;
					ShowMemberNames(true);
					// The owner gets invite, edit and delete with one fixed icon row size and x
					// position; others get leave with a different fixed size and position. The y
					// position is kept in both.
					if(IsOwner())
					{
						m_buttonInvite.gameObject.SetActive(true);
						HeadIconAnchorRoot.sizeDelta = new Vector2(-1343.5f, 100);
						HeadIconAnchorRoot.anchoredPosition = new Vector2(443.5f, HeadIconAnchorRoot.anchoredPosition.y);
						m_buttonEdit.gameObject.SetActive(true);
						m_buttonDelete.gameObject.SetActive(true);
					}
					else 
					{
						HeadIconAnchorRoot.sizeDelta = new Vector2(-1183.5f, 100);
						HeadIconAnchorRoot.anchoredPosition = new Vector2(280, HeadIconAnchorRoot.anchoredPosition.y);
						m_buttonLeave.gameObject.SetActive(true);
					}

					// The highlight mask is 40 wider and 10 taller than the icon row at the same
					// position, e.g. owner width -1343.5 gives -1303.5 and height 110.
					m_highlightMask.sizeDelta = HeadIconAnchorRoot.sizeDelta + new Vector2(40, 10);
					m_highlightMask.anchoredPosition = HeadIconAnchorRoot.anchoredPosition;

					m_buttonCreateGroupMatch.gameObject.SetActive(true);
					break;

				case Type.Edit:				// --- --- --- --- --- "Edit Group Channel UI" --- --- --- --- ---
					ShowMemberNames(false);
					frontPageRoot.SetActive(false);
					m_buttonBack.gameObject.SetActive(true);
					m_buttonRename.gameObject.SetActive(true);
					m_textTitle.gameObject.SetActive(true);
					m_textTitle.text = LocalizationManager.Localize(StringIndexRef.GroupLabel_Edit).ToUpper();

					m_buttonConfirmInvite.gameObject.SetActive(true);
					// Confirm starts disabled until HandlePlayerListItemValueChanged re-evaluates
					// it on a tick change.
					m_buttonConfirmInvite.interactable = false;
					m_buttonConfirmInvite.transform.parent.gameObject.SetActive(true);
					break;

				case Type.Invite:			// --- --- --- --- --- "Invite Group Channel UI" --- --- --- --- ---
					ShowMemberNames(false);
					frontPageRoot.SetActive(false);
					m_buttonBack.gameObject.SetActive(true);
					m_textTitle.gameObject.SetActive(true);
					m_textTitle.text = LocalizationManager.Localize(StringIndexRef.GroupLabel_Invite).ToUpper();

					m_buttonConfirmInvite.gameObject.SetActive(true);
					m_buttonConfirmInvite.interactable = false;
					m_buttonConfirmInvite.transform.parent.gameObject.SetActive(true);
					break;
			}
		}

		private void ShowMemberNames(bool show)
		{
			if(m_textMembers != null)
			{
				m_textMembers.gameObject.SetActive(show);
				if(show)
				{
					// Nicknames are joined with ", " in member order, e.g. three members give "A,
					// B, C". Nothing is written if there is no current channel or it is not a
					// group channel.
					var curChannel = SendbirdChat.GetCurChannel();
					if(curChannel != null && curChannel.IsGroupChannel())
					{
						var str = string.Empty;
						var gChannel = (GroupChannel)curChannel;
						for(int i = 0; i < gChannel.Members.Count; i++)
						{
							if(i > 0)
							{
								str += ", ";
							}
							str += gChannel.Members[i].Nickname;
						}
						m_textMembers.text = string.Format("Members: {0}", str);
					}
				}

				m_textMembers.gameObject.SetActive(false);
			}
		}

		public void ShowTextCenter(bool show, string text)
		{
			if(m_textCenter != null)
			{
				m_textCenter.gameObject.SetActive(show);
				if(show)
				{
					m_textCenter.text = text;
				}
			}
		}

		public void SetTextCreateGroupColor(bool enable)
		{
			m_textCreateGroup.color = enable ? Color.white : Color.gray;
		}

		public void SetNumPlayers(int numPlayers, int numTickedPlayers)
		{
			// Sets the baseline that the toggle handler counts from, shows the member count, and
			// closes any open name box and highlight.
			m_numPlayers = numPlayers;
			m_membersNumber.text = m_numPlayers.ToString();

			m_numTickedPlayers = numTickedPlayers;

			m_nameBox.SetActive(false);
			m_imageHighlight.gameObject.SetActive(false);
		}

		private bool IsOwner()
		{
			// If no channel is cached, the user counts as not the owner, which picks the leave
			// layout in Messages.
			var ch = SendbirdChat.GetCurCachedChannel();
			if (ch != null)
				return SendbirdChat.IsGroupChannelOwner(ch.channel.Url);
			
			return false;
		}

		public void OnProfileIconClicked(Transform icon)
		{
			// Sibling index minus one gives the data index, so one other child is expected before
			// the icons under the same parent, e.g. sibling index 3 reads m_nicknames[2]. An index
			// outside the list throws at the lookup.
			var dataIndex = icon.GetSiblingIndex() - 1;

			m_nameBox.SetActive(true);
			m_imageHighlight.gameObject.SetActive(true);

			m_preProfile = dataIndex;
			m_textPlayerNickname.text = m_nicknames[m_preProfile];
			// ForceMeshUpdate makes GetRenderedValues reflect the new text now, so the box is the
			// text's rendered width plus 40 wide and 79 tall.
			m_textPlayerNickname.ForceMeshUpdate();
			m_nameBox.GetComponent<RectTransform> ().sizeDelta = new Vector2(m_textPlayerNickname.GetRenderedValues().x + 40, 79);

			UpdateHighlightPosition();
		}

		// move the icon behind the group list to show the highlight
		private void UpdateHighlightPosition()
		{
			if (m_preProfile < 0 || m_preProfile >= m_headIcons.Count)
			{
				return;
			}

			if(!m_nameBox.activeInHierarchy && !m_imageHighlight.gameObject.activeInHierarchy)
			{
				return;
			}


			// SetParent keeps world position by default, so placing the box relative to the icon
			// and then reparenting to the mask leaves it under the icon while rendered inside the
			// mask.
			m_nameBox.transform.SetParent(m_headIcons[m_preProfile].transform);
			m_nameBox.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0.0f, -90.0f);
			m_nameBox.transform.SetParent(m_nameBoxMask);

			m_imageHighlight.transform.SetParent(m_headIcons[m_preProfile].transform);
			m_imageHighlight.anchoredPosition = Vector2.zero;
			m_imageHighlight.transform.SetParent(m_highlightMask);
			// After the move, the highlight is shifted left by half its own width.
			m_imageHighlight.anchoredPosition -= new Vector2(m_imageHighlight.sizeDelta.x/2, 0);
		}

		// Add each player's icon and move player's icon positions
		public void AddHeadIcon(string nickName, long userId)
		{
			// Each icon goes at the current width, then the width grows by 105 and the anchor is
			// resized to fit, e.g. three icons sit at x 0, 105 and 210 and the anchor ends 315
			// wide.
			GameObject newObj = Instantiate(HeadIconSample);
			newObj.SetActive(true);
			newObj.transform.SetParent(HeadIconAnchor);
			newObj.transform.localScale = Vector3.one;
			newObj.transform.localRotation = Quaternion.identity;

			var headIcon = newObj.GetComponent<HeadIconUI>();
			headIcon.Initial(userId);

			(newObj.transform as RectTransform).anchoredPosition = new Vector2(currentWidth, 0);
			currentWidth += 105;
			(HeadIconAnchor as RectTransform).sizeDelta = new Vector2(currentWidth, 100);

			m_headIcons.Add(newObj);
			m_nicknames.Add(nickName);
		}

		public void ClearHeadIcons()
		{
			// m_preProfile is left as is, but UpdateHighlightPosition ignores it once m_headIcons
			// is empty.
			currentWidth = 0;
			var count = m_headIcons.Count;
			for(var i = 0; i < count; i++)
			{
				Destroy(m_headIcons[i]);
			}
			m_headIcons.Clear();
			m_nicknames.Clear();
		}

		private bool IsAnyBtnEffectShowing()
		{
			// Checks all eleven effects, so a showing effect on any one of them blocks every
			// handler that calls this.
			return m_createGroupBtnEffect.m_IsShowing || m_confirmInviteBtnEffect.m_IsShowing || m_leaveBtnEffect.m_IsShowing || m_renameBtnEffect.m_IsShowing
				|| m_copyUrlBtnEffect.m_IsShowing || m_groupBtnEffect.m_IsShowing || m_backBtnEffect.m_IsShowing 
				|| m_createGroupMatchBtnEffect.m_IsShowing || m_inviteBtnEffect.m_IsShowing || m_editBtnEffect.m_IsShowing || m_deleteBtnEffect.m_IsShowing;
		}
	}
}
