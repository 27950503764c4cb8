/*
 * Builds the lobby quick-play screen. At construction it loads the screen prefab, reads match
 * settings from a JSON data file, puts one card per listed match into the Grid child and sizes the
 * grid. Paid-match cards carry an offline mask that follows internet reachability; the mask is
 * rechecked when the screen becomes visible and before a paid match is entered. Each card's
 * GameObject name is its index in the settings list, which the click handler parses back to find
 * the chosen match.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using ELNONEX.Utils;
using ELNONEX.RB;
using ELNONEX.RB.Data;
using ELNONEX.UI;
using ELNONEX.Event;

namespace ELNONEX.UI
{
    public class LobbyQuickPlayUI : ScreenBase
    {
        private const string DISPLAYNAME_CUSTOMIZE = "CUSTOMIZE";
        private const string FORMAT_DESC = "<i>{0}</i>\n   <size=90><color=#8F8D8E>{1}</color></size>";

        private List<int> TeamSizeList;
        private List<int> AILevelList;
        private List<int> RoundTimeList;
        private List<string> SkyboxList;

        private LoopIndexer<int> teamSizeIndexer;
        private LoopIndexer<int> aiLevelIndexer;
        private LoopIndexer<int> roundTimeIndexer;
        private LoopIndexer<string> skyboxIndexer;

        private MatchSettings m_settings;
        private CustomMatchCtrl m_customMatchCtrl;
        private NetworkReachability reachabilty;
        private int m_clickedMatchIndex;

        public LobbyQuickPlayUI()
            : base()
        {
            // The order matters here. Root must exist before CreateMatches searches it for Grid,
            // and LoadData must fill m_settings before the cards are built.
            LoadScreen("Assets/Bundles/UIPrefabs/Lobby/LobbyQuickPlayUI.prefab", CanvasType.Normal, true, "ui_prefabs");
            // Reachability is sampled once here for the initial offline masks; CheckNetwork
            // refreshes it later.
            reachabilty = Application.internetReachability;
            LoadData();
            CreateMatches();
        }

        public override bool Visible {
            get {
                return base.Visible;
            }

            set {
                base.Visible = value;

                if(base.Visible)
                {
                	// Showing the screen updates the offline masks to the current connection
                	// state.
                	CheckNetwork();
                }
            }
        }

        private void CreateMatches()
        {
            GameObject matchPrefab		= Services.Get<ResourceManager>().Load("Assets/Bundles/UIPrefabs/Lobby/Match.prefab", "ui_prefabs") as GameObject;
            GameObject freeMatchPrefab	= Services.Get<ResourceManager>().Load("Assets/Bundles/UIPrefabs/Lobby/MatchFree.prefab", "ui_prefabs") as GameObject;
            GameObject grid 			= GameObjectUtils.FindChildByPath(Root, "Grid");

            GameObject matchGO = null;

            int createCount = 0;
            if (null != m_settings && null != m_settings.matches) {
                createCount = m_settings.matches.Count;

                
                for (int i = 0; i < createCount; ++i)
                {
                    MatchSettings.Setting setting = m_settings.matches[i];
                    if (setting == null)
                    {
                        continue;
                    }

                    // Null entries and entries named CUSTOMIZE get no card, but i still advances,
                    // so card names stay equal to list indices. For example, with the customize
                    // entry at index 2, the next card is named "3".
                    if (setting.displayName == DISPLAYNAME_CUSTOMIZE)
                    {
                        continue;
                    }

                    // A nonzero entry fee uses the paid prefab and sets its offline mask; a zero
                    // fee uses the free prefab, whose mask is not touched here.
                    if(0 != setting.entryFee)
                    {
                        matchGO = GameObject.Instantiate(matchPrefab) as GameObject;

                        if(NetworkReachability.NotReachable == reachabilty)
                        {
                        	GameObjectUtils.FindChildByPath(matchGO,"OfflineMask").SetActive(true);
                        }
                        else
                        {
                        	GameObjectUtils.FindChildByPath(matchGO,"OfflineMask").SetActive(false);
                        }
                        
                    }
                    else
                    {
                        matchGO = GameObject.Instantiate(freeMatchPrefab) as GameObject;
                    }

                    SetupMatchGameObj(matchGO, setting);
                    matchGO.name = i.ToString();

                    GameObjectUtils.AddChild(grid, matchGO);
                }
            }

            // The width comes from the settings count, not from the cards added: one less, and one
            // less again outside debug mode. With 5 settings in release mode, cellSize.x 300 and
            // spacing.x 20, the width is 3*300 + 2*20 = 940.
            createCount -= 1;
            if (!ServIns.GameSettingsService.Data.IsDebugMode)
            {
                createCount -= 1;
            }

            // Update grid rect and pivot
            GridLayoutGroup gridLayoutGroup = grid.GetComponent<GridLayoutGroup>();
            Vector2 girdSizeDelta = grid.GetComponent<RectTransform>().sizeDelta;
            girdSizeDelta.x = gridLayoutGroup.cellSize.x * createCount + gridLayoutGroup.spacing.x * (createCount - 1);
            grid.GetComponent<RectTransform>().sizeDelta = girdSizeDelta;
            
            // A grid wider than the screen is pivoted on its left edge and extends rightward from
            // its position; a narrower grid is centered.
            if(girdSizeDelta.x > Screen.width)
            {
                grid.GetComponent<RectTransform>().pivot = new Vector2(0f,0.5f);    
            }
            else
            {
                grid.GetComponent<RectTransform>().pivot = new Vector2(0.5f,0.5f);    
            }
        }

        private void SetupMatchGameObj(GameObject matchGameObj, MatchSettings.Setting setting)
        {
            if (null != matchGameObj && null != setting)
            {
                GameObject textEntryObj = GameObjectUtils.FindChildByPath(matchGameObj, "TextEntry");
                if (null != textEntryObj)
                {
                    TMPro.TextMeshProUGUI textComp = textEntryObj.GetComponent<TMPro.TextMeshProUGUI>();
                    // The label is the fee text, then sprite 0 of the TextMeshPro sprite asset,
                    // then the amount; a fee of 100 gives "entry fee<sprite=0>100".
                    textComp.text = "entry fee" + "<sprite=0>" + setting.entryFee;
                }

                // A match not marked working hides its fee label and gets no click handler, so its
                // card cannot be entered.
                if (!setting.isWorking)
                {
                    textEntryObj.gameObject.SetActive(false);
                }
                
                // A zero or negative fee hides the cost background.
                if (setting.entryFee <= 0)
                {
                    GameObjectUtils.FindChildByPath(matchGameObj, "CostImageBackground").SetActive(false);
                }

                if (setting.isWorking)
                {
                    PointerEventTrigger.Get(matchGameObj).OnClickGameObj = OnEnterClicked;
                }
            }
        }

        private void LoadData()
        {
            m_settings	= Tools.File.LoadJsonObj<MatchSettings>("Data/MatchSettings");
        }

        private void OnEnterClicked(GameObject sender)
        {
            // The card name set in CreateMatches is the index into m_settings.matches.
            m_clickedMatchIndex = int.Parse(sender.name);
            // Only paid matches need a connection; free matches skip the check. A paid click while
            // offline returns after the masks have been shown.
            if (m_settings.matches[m_clickedMatchIndex].entryFee > 0 && !CheckNetwork())
            {
                return;
            }

            EnterMatchClickedImp(m_clickedMatchIndex);
        }

        private void EnterMatchClickedImp(int p_index)
        {    
        }

        private bool CheckNetwork()
        {
            bool canEnter = false;
            reachabilty = Application.internetReachability;

            if(NetworkReachability.NotReachable == reachabilty)
            {
                canEnter = false;

            }
            else
            {
                canEnter = true;
            }

            GameObject grid = GameObjectUtils.FindChildByPath(Root, "Grid");

            // The last child of Grid is left out of the mask update, and children without an
            // OfflineMask, such as free cards, are skipped.
            int childCount = grid.transform.childCount;
            childCount -= 1;
            for (int i = 0; i < childCount; ++i)
            {
                GameObject offlineMask = GameObjectUtils.FindChildByPath(grid.transform.GetChild(i).gameObject, "OfflineMask");
                if (null != offlineMask)
                {
                    offlineMask.SetActive(!canEnter);
                }
            }

            return canEnter;
        }

        private void OnDrag()
        {
        }

        private string MakeMatchBodyText(MatchSettings.Setting setting)
        {
            string text = string.Empty;
            text += string.Format("Team Size: {0} vs {0}", setting.memberNum.ToString());
            text += "\n";
            text += string.Format("AI Level: {0}", setting.aiLevel.ToString());
            text += "\n";
            text += string.Format("Round Time: {0} mins", setting.roundTimeInMin.ToString());
            text += "\n";
            text += string.Format("Skybox: {0}", setting.skybox);

            return text;
        }
    }
}
