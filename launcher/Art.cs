// Unity's part that the art holds and no file of the tree does, played by the host: the prefabs hold their entries (the
// wager screen's three matches, the settings screen's pages and control choices, the lobby's chest slots, the chest
// opening's chests, the create-match screen's anchors, a room's player slots, the car body's wheel mounts), and the
// clips call their events: the wipe's "WipeIn" on the wipe (the screen covered half-way, the wipe hidden at its end),
// the tutorial opening's three shots' events, the match loading screen's open and close ends, the lobby podium's turn,
// rise and car-ready ends, the chest opening's open and chest-open clips, the level-up and reward screens' open and
// close ends. The load-test panel holds its fields and buttons.
// The MainGame scene carries this object.
using System;
using System.Linq;
using System.Reflection;
using ELNONEX.UI.Views;
using UnityEngine;

namespace Launcher
{
    public class Art : MonoBehaviour
    {
        // The WipeIn clip's events: (seconds into the clip, the function called on the wipe).
        static readonly (float time, string function)[] s_WipeInEvents = { (0.5f, "OnPlayWipeInTransition"), (1f, "OnPlayWipeInFinish") };
        // The tutorial opening's clip, played when its controller's "Play" trigger is set: its three shots' events on the
        // OpeningIntroAnimationEvents beside its Animator (the clip's length is the art's: its shots a second apart here).
        static readonly (float time, string function)[] s_OpeningEvents = { (1f, "OnSecondAnimationPlay"), (2f, "OnThirdAnimationPlay"), (3f, "OnAnimationFinish") };

        // The match loading screen's open and close clips, each ending in its event.
        static readonly (float time, string function)[] s_MatchMakingOpenEvents = { (1f, "OnOpenFinished") };
        static readonly (float time, string function)[] s_MatchMakingCloseEvents = { (1f, "OnCloseFinished") };
        // The level-up screen's open clip and the reward screen's clips of a currency, a skill card and a car end in the
        // RIUIOpenEndAction's event, the level-up screen's closing clip in the RIUICloseEndAction's (the clips' lengths are
        // the art's: a second here).
        static readonly string[] s_OpenEndClips = { "LevelUpUI", "ReceieveRewardUI_Currency", "ReceieveRewardUI_Skill", "ReceieveRewardUI_Skin" };
        static readonly (float time, string function)[] s_OpenEndEvents = { (1f, "OnOpenEndEvent") };
        static readonly (float time, string function)[] s_CloseEndEvents = { (1f, "OnCloseEndEvent") };

        // The podium's clips, each ending in its event on the OnEndEvent beside its Animator: its turn to the chest, the
        // car's rise and the car standing ready (the clips' lengths are the art's: a second each here).
        static readonly (float time, string function)[] s_PodiumRotateEvents = { (1f, "AnimationEvent_PodiumRotateEnd") };
        static readonly (float time, string function)[] s_PodiumRisingEvents = { (1f, "OnPodiumRisingEnd") };
        static readonly (float time, string function)[] s_PodiumEndEvents = { (1f, "OnPodiumCarReady") };
        // The chest opening's legacy Animation: its opening clip, which ends by playing the chest-open clip, whose middle
        // starts the chests' Animators and whose end hands over to the cards (a second each here).
        static readonly (float time, string function)[] s_ChestOpeningEvents = { (1f, "AnimationEvent_OpeningFinish") };
        static readonly (float time, string function)[] s_ChestOpenEvents = { (0.5f, "AnimationEvent_ChestOpen"), (1f, "AnimationEvent_ChestOpenFinish") };

        public static void RegisterPrefabs()
        {
            Host.PrefabContent[typeof(WagerMatchSelectView)] = wager => Entries(wager, "WagerMatchInfo", "WagerMatchInfo1", "WagerMatchInfo2", "WagerMatchInfo3");
            // The settings screen: its six pages, and the seven control choices (the toggles are told apart by name).
            Host.PrefabContent[typeof(SettingScreenView)] = settings =>
            {
                Entries(settings, "m_togglePages", "Settings", "Controls", "Server", "About", "Help", "Credits");
                Entries(settings, "m_controlToggles", s_Controls.Select(control => "Toggle_" + control).ToArray());
                Entries(settings, "m_controlTabBars", s_Controls.Select(control => "TabBar_" + control).ToArray());
                Entries(settings, "m_controlToggleDevices", s_Controls.Select(control => "Device_" + control).ToArray());
            };
            // The match loading screen's Animator carries the receiver of its clips' events.
            Host.PrefabContent[typeof(MatchMakingLoadingUI)] = loading =>
            {
                var animator = (Animator)typeof(MatchMakingLoadingUI).GetField("m_animatorObj", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loading);
                animator.gameObject.AddComponent<MatchMakingAnimationEvents>();
            };
            // The level-up screen's Animator carries the receivers of its open and closing clips' ends, each reward
            // Animator of the reward screen the receiver of its open clip's end.
            Host.PrefabContent[typeof(LevelUpUIView)] = levelUp =>
            {
                GameObject animator = ((Animator)typeof(LevelUpUIView).GetField("m_animator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(levelUp)).gameObject;
                animator.AddComponent<RIUIOpenEndAction>().OpenEvent.EventName = "UI_LevelUpReward_OnOpenEnd";
                animator.AddComponent<RIUICloseEndAction>().CloseEvent.EventName = "UI_LevelUpReward_OnCloseEnd";
            };
            Host.PrefabContent[typeof(global::RewardUI)] = reward =>
            {
                foreach (string field in new[] { "m_reward_Currency_Animator", "m_reward_Skill_Animator", "m_reward_Skin_Animator" })
                {
                    var animator = (Animator)typeof(global::RewardUI).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(reward);
                    animator.gameObject.AddComponent<RIUIOpenEndAction>().OpenEvent.EventName = "UI_LevelUpReward_OnOpenEnd";
                }
            };
            // The create-match screen holds the anchors its invite-friends and share-room popups are placed under.
            Host.PrefabContent[typeof(ELNONEX.UI.CreateMatchUIElements)] = room =>
            {
                new GameObject("AnchorInviteFriends").transform.SetParent(room.transform, false);
                new GameObject("AnchorShareRoom").transform.SetParent(room.transform, false);
            };
            // A room of the room browser holds three player slots a team.
            Host.PrefabContent[typeof(JoinMatchItemView)] = item =>
            {
                Entries(item, "m_playersBlueTeam", "Blue1", "Blue2", "Blue3");
                Entries(item, "m_playersRedTeam", "Red1", "Red2", "Red3");
            };
            // The friends screen holds its three tab buttons and their pages (friend list, requests received, blocked players),
            // the friend list shown first and the others hidden until their tab is chosen, and its invite page (the search by
            // name), hidden until its button opens it.
            Host.PrefabContent[typeof(FriendsUIView)] = friends =>
            {
                foreach (UnityEngine.UI.Button tab in Entries(friends, "m_tabs", "TabFriends", "TabRequests", "TabBlocked"))
                {
                    tab.gameObject.AddComponent<RIButtonAction>().UIEvent.EventName = "UI_Friend_OnTabsClicked";
                }
                Entries(friends, "m_toggleOffs", "OffFriends", "OffRequests", "OffBlocked");
                Entries(friends, "m_texts", "TextFriends", "TextRequests", "TextBlocked");
                var pages = (GameObject[])Entries(friends, "m_pages", "FriendList", "Requests", "Blocked");
                Type[] pageTypes = { typeof(ELNONEX.UI.FriendsUiListPage), typeof(ELNONEX.UI.FriendRequest), typeof(ELNONEX.UI.FriendsUIBlockedPage) };
                for (int i = 0; i < pages.Length; ++i)
                {
                    pages[i].SetActive(i == ELNONEX.UI.Tasks.FriendsUITask.FRIEND_LIST_INDEX);
                    pages[i].AddComponent(pageTypes[i]);
                }
                var invitePage = (GameObject)typeof(FriendsUIView).GetField("m_invitePage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(friends);
                invitePage.AddComponent<ELNONEX.UI.FriendsUiInvitePage>();
                invitePage.SetActive(false);
            };
            // The main-menu debug panel holds its test components, each on an object of its name; the in-match panel's (those
            // that close Pvp_DebugUI) are not among them.
            Host.PrefabContent[typeof(ELNONEX.SCDebugUI)] = panel =>
            {
                foreach (Type test in typeof(ELNONEX.SCDebugUI).Assembly.GetTypes().Where(t => t.Name.StartsWith("UnitTest_") && t.IsSubclassOf(typeof(SimpleUnitTesting.BaseUnitTesting))
                    && t != typeof(UnitTest_PvpWin) && t != typeof(UnitTest_CarCrash)).OrderBy(t => t.Name))
                {
                    new GameObject(test.Name).AddComponent(test).transform.SetParent(panel.transform, false);
                }
            };
            // The lobby chest panel holds its four slots and its unlock dialogue; the chest opening its four chests of the
            // tiers, hidden until the one opened is shown.
            Host.PrefabContent[typeof(LobbyChestView)] = chests =>
            {
                Entries(chests, "m_chestSlotViews", "Slot0", "Slot1", "Slot2", "Slot3");
                Entries(chests, "m_unlockChestView", "UnlockChest");
            };
            Host.PrefabContent[typeof(OpenChestAnimationView)] = opening =>
            {
                foreach (GameObject chest in Entries(opening, "m_countdownChests", "Chest0", "Chest1", "Chest2", "Chest3"))
                {
                    chest.SetActive(false);
                }
                // Its Animation's default clip, the opening, plays as it shows.
                var animation = (Animation)typeof(OpenChestAnimationView).GetField("m_animation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(opening);
                animation.clip = new AnimationClip { name = "OpenChestAnimation_Opening" };
                animation.Play();
            };
            // The lobby podium's Animator carries the receiver of its clips' events.
            Host.PrefabContent[typeof(LobbyPodium)] = podium => ((LobbyPodium)podium).PlatformAnim.gameObject.AddComponent<OnEndEvent>();
            // A tab screen holds its tabs: the rankings screen's three (rank, silver, wins), the social screen's four
            // (chat, friends, match, system).
            Host.PrefabContent[typeof(TabScreen)] = tabs =>
            {
                int count = tabs.GetComponentInParent<RankingsView>() != null ? 3 : 4;
                for (int i = 0; i < count; ++i)
                {
                    new GameObject("Tab" + i).AddComponent<BaseTab>().transform.SetParent(tabs.transform, false);
                }
            };
            // The tournament screen's rank-up panel, hidden until a rank-up plays, holds its five diamonds (each a fill and an
            // animator) and its tier sprites.
            Host.PrefabContent[typeof(TournamentView)] = tournament =>
            {
                ((GameObject)typeof(TournamentView).GetField("m_rankUpUIGamObject", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tournament)).SetActive(false);
                Entries(tournament, "m_diamondGameObject", Enumerable.Range(0, 5).Select(i => "Diamond" + i).ToArray());
                Entries(tournament, "m_diamondFillGameObject", Enumerable.Range(0, 5).Select(i => "DiamondFill" + i).ToArray());
                Entries(tournament, "m_diamondAnimators", Enumerable.Range(0, 5).Select(i => "DiamondAnim" + i).ToArray());
                Entries(tournament, "m_rankUpSpritesImage", "RankUpSprite0", "RankUpSprite1");
            };
            // The HUD holds its two mini chat lines (the older one first), each sized by its rect.
            Host.PrefabContent[typeof(MainHudView)] = hud =>
            {
                foreach (Component line in Entries(hud, "m_miniChatMessageViews", "MiniChatMessage0", "MiniChatMessage1"))
                {
                    line.gameObject.AddComponent<RectTransform>();
                }
            };
            // The lobby's rank strip holds its ten portrait slots.
            Host.PrefabContent[typeof(MainRankView)] = strip => Entries(strip, "m_profileImageViews", Enumerable.Range(0, 10).Select(i => "Profile" + i).ToArray());
            // The garage side bar's pages keep their item template hidden.
            foreach ((Type page, string template) in new[] { (typeof(ELNONEX.UI.GarageTrailsPage), "m_trailsItemTemplate"), (typeof(ELNONEX.UI.GarageWheelsPage), "m_wheelsItemTemplate"), (typeof(ELNONEX.UI.GarageToppersPage), "m_toppersItemTemplate"), (typeof(ELNONEX.UI.GarageExplosionsPage), "m_explosionsItemTemplate") })
            {
                Host.PrefabContent[page] = owner => ((Component)page.GetField(template, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).gameObject.SetActive(false);
            }
            // The highlights screen holds a goal card and a save card, the templates its further cards are cloned from.
            Host.PrefabContent[typeof(RecordHighlightUiView)] = highlights =>
            {
                Entries(highlights, "m_goalPreviews", "GoalPreview");
                Entries(highlights, "m_savePreviews", "SavePreview");
            };
            // The load-test panel: the robot count's field, the log, the two server toggles, the start and dump buttons.
            Host.PrefabContent[typeof(RobotClientControlPanelUI)] = panel =>
            {
                foreach ((string path, Type component) in s_RobotPanel)
                {
                    Transform parent = panel.transform;
                    foreach (string name in path.Split('/'))
                    {
                        Transform child = parent.Find(name);
                        if (child == null)
                        {
                            child = new GameObject(name).transform;
                            child.SetParent(parent, false);
                        }
                        parent = child;
                    }
                    parent.gameObject.AddComponent(component);
                }
            };
            // The tutorial's opening prefab carries the receiver of its clip's events.
            Host.NamedPrefabContent["OpeningIntroController"] = opening => opening.AddComponent<OpeningIntroAnimationEvents>();
            // The car body: four wheel mounts under its wheel root, on each of which the factory puts a wheel (added to
            // what the match's art gives the car body).
            Host.PrefabContent.TryGetValue(typeof(BulletVehicle), out Action<Component> carBody);
            Host.PrefabContent[typeof(BulletVehicle)] = carBody - WheelMounts + WheelMounts;
        }

        static void WheelMounts(Component carBody)
        {
            Transform wheelRoot = carBody.transform.Find(CarStructureName.WHEEL_ROOT);
            for (int i = wheelRoot.childCount; i < 4; ++i)
            {
                new GameObject("Wheel" + (i + 1)).transform.SetParent(wheelRoot, false);
            }
        }

        static readonly (string path, Type component)[] s_RobotPanel = { ("TextNumClients/InputField", typeof(UnityEngine.UI.InputField)), ("Logs/Mask/Text", typeof(TMPro.TextMeshProUGUI)), ("Logs/Mask/Text", typeof(ChatViewSizeHelper)),
            ("Servers/Toggles/NA", typeof(UnityEngine.UI.Toggle)), ("Servers/Toggles/KR", typeof(UnityEngine.UI.Toggle)), ("ButtonStart", typeof(UnityEngine.UI.Button)), ("ButtonDump", typeof(UnityEngine.UI.Button)) };

        static readonly string[] s_Controls = { "Dpad", "Dpad2", "Joystick", "DpadMoba", "Dpad2Moba", "JoystickMoba", "JoystickEasy" };

        // The prefab's field holds child objects of these names, each the field's type (an array's or a list's element type).
        static Array Entries(Component owner, string field, params string[] names)
        {
            FieldInfo array = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Type type = array.FieldType.IsArray ? array.FieldType.GetElementType() : array.FieldType.IsGenericType ? array.FieldType.GetGenericArguments()[0] : array.FieldType;
            Array entries = Array.CreateInstance(type, names.Length);
            for (int i = 0; i < names.Length; ++i)
            {
                var entry = new GameObject(names[i]);
                entry.transform.SetParent(owner.transform, false);
                entries.SetValue(type == typeof(GameObject) ? entry : entry.AddComponent(type), i);
            }
            array.SetValue(owner, array.FieldType.IsArray ? entries : array.FieldType.IsGenericType ? Activator.CreateInstance(array.FieldType, new object[] { entries }) : entries.GetValue(0));
            return entries;
        }

        void LateUpdate()
        {
            foreach (wipeScreen wipe in FindObjectsOfType<wipeScreen>())
            {
                PlayClipEvents(wipe, wipe.GetComponent<Animator>(), "WipeIn", s_WipeInEvents);
            }
            foreach (OpeningIntroAnimationEvents opening in FindObjectsOfType<OpeningIntroAnimationEvents>())
            {
                Animator animator = opening.GetComponent<Animator>();
                if (animator.GetBool("Play"))
                {
                    animator.ResetTrigger("Play");
                    animator.Play("Opening");
                }
                PlayClipEvents(opening, animator, "Opening", s_OpeningEvents);
            }
            foreach (MatchMakingAnimationEvents loading in FindObjectsOfType<MatchMakingAnimationEvents>())
            {
                Animator animator = loading.GetComponent<Animator>();
                // The open clip is the Animator's first state: it plays as the screen shows.
                if (animator.GetCurrentAnimatorStateInfo(0).IsName(null))
                {
                    animator.Play("MatchMakingOpen");
                }
                PlayClipEvents(loading, animator, "MatchMakingOpen", s_MatchMakingOpenEvents);
                PlayClipEvents(loading, animator, "MatchMakingClose", s_MatchMakingCloseEvents);
            }
            foreach (OnEndEvent podium in FindObjectsOfType<OnEndEvent>())
            {
                Animator animator = podium.GetComponent<Animator>();
                PlayClipEvents(podium, animator, "Podium_Rotate", s_PodiumRotateEvents);
                PlayClipEvents(podium, animator, "Podium_Rising", s_PodiumRisingEvents);
                PlayClipEvents(podium, animator, "Podium_End", s_PodiumEndEvents);
            }
            foreach (OpenChestAnimationView opening in FindObjectsOfType<OpenChestAnimationView>())
            {
                var animation = (Animation)typeof(OpenChestAnimationView).GetField("m_animation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(opening);
                PlayClipEvents(opening, animation, "OpenChestAnimation_Opening", s_ChestOpeningEvents);
                PlayClipEvents(opening, animation, "OpenChestAnimation_ChestOpen", s_ChestOpenEvents);
            }
            foreach (RIUIOpenEndAction open in FindObjectsOfType<RIUIOpenEndAction>())
            {
                foreach (string clip in s_OpenEndClips)
                {
                    PlayClipEvents(open, open.GetComponent<Animator>(), clip, s_OpenEndEvents);
                }
            }
            foreach (RIUICloseEndAction close in FindObjectsOfType<RIUICloseEndAction>())
            {
                PlayClipEvents(close, close.GetComponent<Animator>(), "BackWard", s_CloseEndEvents);
            }
        }

        // The time each receiver's clip had at the last frame (the frames' float clock makes "now less this frame's time"
        // miss an event that falls on a frame's end).
        static readonly System.Collections.Generic.Dictionary<(Component, string), float> s_ClipTimes = new System.Collections.Generic.Dictionary<(Component, string), float>();

        // Calls each event of the clip whose time the state passed in this frame, on the receiver beside its Animator.
        static void PlayClipEvents(Component receiver, Animator animator, string clip, (float time, string function)[] clipEvents)
        {
            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
            PlayClipEvents(receiver, clip, state.IsName(clip), state.normalizedTime, clipEvents);
        }

        // The same for a legacy Animation's clip, which plays from its Play until another clip is played.
        static void PlayClipEvents(Component receiver, Animation animation, string clip, (float time, string function)[] clipEvents)
        {
            AnimationState state = animation[clip];
            PlayClipEvents(receiver, clip, state.enabled, state.time, clipEvents);
        }

        static void PlayClipEvents(Component receiver, string clip, bool playing, float now, (float time, string function)[] clipEvents)
        {
            if (!playing)
            {
                s_ClipTimes.Remove((receiver, clip));
                return;
            }
            float last;
            // A clip seen first, or played again from its start, counts from this frame's start.
            if (!s_ClipTimes.TryGetValue((receiver, clip), out last) || last > now)
            {
                last = now - Time.deltaTime;
            }
            s_ClipTimes[(receiver, clip)] = now;
            foreach ((float time, string function) clipEvent in clipEvents)
            {
                if (now >= clipEvent.time && last < clipEvent.time)
                {
                    receiver.SendMessage(clipEvent.function);
                }
            }
        }
    }
}
