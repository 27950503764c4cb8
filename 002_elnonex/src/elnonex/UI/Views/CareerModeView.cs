/*
 * Drives the career-mode screen: a list of country nodes on one side, and on the other the titles,
 * match details, flag and map for the selected node. Preload fetches the UI elements and hides
 * them, and every later call works through those elements, so Preload must run first. SetRightView
 * fills the text and starts a pulsing scale on the chosen node. SetFlagSprite and SetMapSprite
 * load their images asynchronously. Once both images have arrived, OnSpriteLoaded sends two events
 * through EventManager.
 */
namespace ELNONEX.UI.Views
{
    using System.Collections;
    using ELNONEX.Event;
    using ELNONEX.RB.Data;
    using ELNONEX.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    public class CareerModeView : IView
    {
        public const string UI_PREFAB_PATH = "converted/CareerModeUI.prefab";
        /// <summary>
        /// Set by Preload and null before it; the transitions check it, but most other methods
        /// dereference it directly.
        /// </summary>
        private CareerModeElements m_careerEles = null;
        /// <summary>
        /// The node currently pulsing from SetRightView, kept so its tween can be stopped when
        /// another node is selected.
        /// </summary>
        private GameObject m_hightNode = null;
        

        /// <summary>
        /// TransitionOut is called with no callback so the screen starts hidden until TransitionIn
        /// shows it; the caller's callback runs after that.
        /// </summary>
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            m_careerEles = MainUiManager.Instance.GetUi<CareerModeElements>(UI_PREFAB_PATH);
            TransitionOut(null);
            

            if(callback != null)
            {
                callback.Invoke();
            }
        }
        
        public void Close()
        {
            m_careerEles.gameObject.SetActive(false);
        }

        public void Destroy()
        {
            if (null != m_careerEles)
            {
                GameObject.Destroy(m_careerEles.gameObject);
            }
        }

        /// <summary>
        /// Like the other three transition methods, this returns without invoking the callback when
        /// Preload has not run, so a caller waiting on the callback gets nothing.
        /// </summary>
        public void TransitionIn(IViewDelegates.TransitionDone callback)
        {
            if (null == m_careerEles)
            {
                return;
            }
            
			MainUiManager.Instance.ShowUI(m_careerEles.transform);
			if (callback != null)
			{
				callback.Invoke();
			}
        }
        
        public void TransitionOut(IViewDelegates.TransitionDone callback)
        {
            if (null == m_careerEles)
            {
                return;
            }
            MainUiManager.Instance.HideUI(m_careerEles.transform);
            
			if (callback != null)
			{
				callback.Invoke();
			}
        }
        
        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            if (null == m_careerEles)
            {
                return;
            }
			MainUiManager.Instance.ShowUI(m_careerEles.transform);
			if (callback != null)
			{
				callback.Invoke();
			}
        }
        
        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            if (null == m_careerEles)
            {
                return;
            }
			MainUiManager.Instance.HideUI(m_careerEles.transform);
			if (callback != null)
			{
				callback.Invoke();
			}
        }
        private string[] mapSpriteNames = { "Map1", "Map2", "Map3", "Map4", "Map5", "Map6", "Map7", "Map8", "Map9", "Map10" };
        private string[] flagSpriteNames = { "Flag1", "Flag2", "Flag3", "Flag4", "Flag5", "Flag6", "Flag7", "Flag8", "Flag9", "Flag10" };

        private delegate void OnCountryNodeClick(GameObject go);
        
        public void Show(bool show)
        {
            m_careerEles.gameObject.SetActive(show);
		}

        /// <summary>
        /// Stores each node's array position in its RIButtonAction.EventData, so node 0 carries 0,
        /// node 1 carries 1, and so on.
        /// </summary>
        public void SetCountryBtnIndex()
        {
            
            for (int i = 0; i < m_careerEles.m_Nodes.Length; i++)
            {
                m_careerEles.m_Nodes[i].GetComponent<RIButtonAction>().EventData = i;
            }
        }
        public int GetCountiesNumber()
        {
            return m_careerEles.m_Nodes.Length;
        }
        /// <summary>
        /// serverID indexes CareerModeService's data list directly and must be within its range;
        /// only the cup title and subtitle are set here.
        /// </summary>
        public void SetLeftViews(int serverID, int currentCountry)
        {
            m_careerEles.m_cupTitle.text = LocalizationManager.Localize(ELNONEX.Utils.Services.Get<CareerModeService>().GetDatas().datas[serverID].titleID);
            m_careerEles.m_subTitle.text = LocalizationManager.Localize(ELNONEX.Utils.Services.Get<CareerModeService>().GetDatas().datas[serverID].subTitleID);
        }

        /// <summary>
        /// Returns the index of the node whose GameObject matches; if none matches, the loop runs
        /// out and the result equals m_Nodes.Length, one past the last valid index.
        /// </summary>
        public int GetCountryNodeIndex(GameObject button)
        {
			int index = 0;
			for (; index < m_careerEles.m_Nodes.Length; index++)
			{
				if (m_careerEles.m_Nodes[index].gameObject == button)
				{
					break;
				}
			}

            return index;
        }
        public void SetGoButton(bool active)
        {
            m_careerEles.m_GOButton.SetActive(active);
        }
        /// <summary>
        /// Sets every node back to unit scale, which clears whatever scale a stopped pulse tween
        /// left behind.
        /// </summary>
        public void ResetAllNodesScale()
        {
            for (int i = 0; i < m_careerEles.m_NodesTrans.Length; i++)
            {
                m_careerEles.m_NodesTrans[i].localScale = Vector3.one;
            }
        }
        /// <summary>
        /// index selects both the entry in careerData's countries, cities and matchInfo arrays and
        /// the node to highlight, so all of them must have at least index + 1 entries.
        /// </summary>
        public void SetRightView(CareerModeService.CareerData careerData, int index)
        {
            m_careerEles.m_MatchTitle.text = string.Format(LocalizationManager.Localize(432), (index + 1).ToString());
            m_careerEles.m_countryTitle.text = LocalizationManager.Localize(careerData.countries[index]);
            m_careerEles.m_cityTitle.text = LocalizationManager.Localize(careerData.cities[index]);

            // Splits the round length into whole minutes and leftover seconds, e.g. 150 seconds
            // gives 2 and 30.
            int RoundTime = careerData.matchInfo[index].roundtimeinsecs / 60;
            int RoundTimes = careerData.matchInfo[index].roundtimeinsecs % 60;
            m_careerEles.m_MatchTime.text = string.Format(LocalizationManager.Localize(177), RoundTime, RoundTimes);

            m_careerEles.m_MatchType.text = string.Format(LocalizationManager.Localize(567), 2, 2);
            m_careerEles.m_CoinText.text = careerData.matchInfo[index].win_amount_coins.ToString("N0");

            m_careerEles.m_flag.SetNativeSize();
            m_careerEles.m_map.SetNativeSize();

            // Stopping the previous node's tween leaves it at whatever scale it had reached;
            // nothing here resets it.
            if (m_hightNode != null)
            {
                iTween.Stop(m_hightNode);
            }
            m_hightNode = m_careerEles.m_Nodes[index].gameObject;
            // Scales the selected node to 1.2 over 0.4 seconds in local space and ping-pongs back
            // and forth until it is stopped.
            Hashtable hash = new Hashtable();
            hash.Add("scale", new Vector3(1.2f, 1.2f, 1.2f));
            hash.Add("islocal", true);
            hash.Add("time", 0.4f);
            hash.Add("looptype", iTween.LoopType.pingPong);
            iTween.ScaleTo(m_hightNode, hash);
        }
        /// <summary>
        /// Once the sprite has loaded, it is applied at its native size, the tint is set to white,
        /// and slot 0 of the loaded flags is marked.
        /// </summary>
        public void SetFlagSprite(string spriteName, string atlasName, string bundle)
        {
            ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite(spriteName, atlasName, (y) =>
            {
                m_careerEles.m_flag.sprite = y;
                m_careerEles.m_flag.SetNativeSize();
                m_careerEles.m_flag.color = Color.white;
                OnSpriteLoaded(0);
            }, bundle);
        }
        /// <summary>
        /// After loading, the map is resized so its longer side is 300 while keeping its aspect
        /// ratio, then slot 1 of the loaded flags is marked.
        /// </summary>
        public void SetMapSprite(string spriteName, string atlasName, string bundle)
        {
            ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite(spriteName, atlasName, (y) =>
            {
                m_careerEles.m_map.sprite = y;
                m_careerEles.m_map.SetNativeSize();
                var rect = m_careerEles.m_map.rectTransform;
                var size = rect.sizeDelta;
                var newSize = size;
                // For a native 600 by 400 image the width becomes 300 and the height 400 / 600 *
                // 300 = 200; a square image falls to the else branch and becomes 300 by 300.
                if (size.x > size.y)
                {
                    newSize.x = 300;
                    newSize.y = size.y / size.x * 300;
                }
                else
                {
                    newSize.y = 300;
                    newSize.x = size.x / size.y * 300;
                }
                rect.sizeDelta = newSize;
                m_careerEles.m_map.color = Color.white;
                OnSpriteLoaded(1);
            }, bundle);
        }
        /// <summary>
        /// Slot 0 tracks the flag and slot 1 the map; nothing here clears them.
        /// </summary>
        bool[] spriteLoaded = new bool[2];
        /// <summary>
        /// The events are sent only when both slots are true, so the first load alone does nothing;
        /// because the flags stay set, every load after that sends the events again.
        /// </summary>
        private void OnSpriteLoaded(int index)
        {
            spriteLoaded[index] = true;
            foreach (var item in spriteLoaded)
            {
                if(item == false)
                {
                    return;
                }
            }
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(563, false);
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(1003, null);
        }

        /// <summary>
        /// Adds posY to the current Y of eight text elements, so the shift is relative and builds
        /// up: two calls with 10 move them 20 in total.
        /// </summary>
        public void SetTitleTextPosY(float posY)
        {
            m_careerEles.m_title.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_careerEles.m_title.GetComponent<RectTransform>().anchoredPosition.x, m_careerEles.m_title.GetComponent<RectTransform>().anchoredPosition.y + posY);
            m_careerEles.m_cupTitle.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_careerEles.m_cupTitle.GetComponent<RectTransform>().anchoredPosition.x, m_careerEles.m_cupTitle.GetComponent<RectTransform>().anchoredPosition.y + posY);
            m_careerEles.m_subTitle.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_careerEles.m_subTitle.GetComponent<RectTransform>().anchoredPosition.x, m_careerEles.m_subTitle.GetComponent<RectTransform>().anchoredPosition.y + posY);
            m_careerEles.m_MatchTitle.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_careerEles.m_MatchTitle.GetComponent<RectTransform>().anchoredPosition.x, m_careerEles.m_MatchTitle.GetComponent<RectTransform>().anchoredPosition.y + posY);
            m_careerEles.m_countryTitle.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_careerEles.m_countryTitle.GetComponent<RectTransform>().anchoredPosition.x, m_careerEles.m_countryTitle.GetComponent<RectTransform>().anchoredPosition.y + posY);
            m_careerEles.m_cityTitle.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_careerEles.m_cityTitle.GetComponent<RectTransform>().anchoredPosition.x, m_careerEles.m_cityTitle.GetComponent<RectTransform>().anchoredPosition.y + posY);
            m_careerEles.m_MatchTime.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_careerEles.m_MatchTime.GetComponent<RectTransform>().anchoredPosition.x, m_careerEles.m_MatchTime.GetComponent<RectTransform>().anchoredPosition.y + posY);
            m_careerEles.m_MatchType.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_careerEles.m_MatchType.GetComponent<RectTransform>().anchoredPosition.x, m_careerEles.m_MatchType.GetComponent<RectTransform>().anchoredPosition.y + posY);
        }

        /// <summary>
        /// Reads node 0, so m_NodesTrans must hold at least one element.
        /// </summary>
        public Vector3 GetFirstNodePosition()
        {
            return m_careerEles.m_NodesTrans[0].position;
        }

        public Vector2 GetFirstNodeSizeDelta()
        {
            return m_careerEles.m_NodesTrans[0].sizeDelta;
        }

        public Vector3 GetPlayButtonPosition()
        {
            return m_careerEles.m_GOButton.transform.position;
        }
        
        public Vector2 GetPlayButtonSizeDelta()
        {
            return m_careerEles.m_GOButton.GetComponent<RectTransform>().sizeDelta;
        }
        
    }
}
