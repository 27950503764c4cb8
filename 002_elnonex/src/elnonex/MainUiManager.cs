// Merged: one partial class ELNONEX.MainUiManager (base ManagerComponent<MainUiManager>) in this file and ../MainUiManager.cs, which also aliases it for global-namespace callers.
using System;
using System.Collections.Generic;
using ELNONEX;
using ELNONEX.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNONEX
{
    public partial class MainUiManager
    {
        /// <summary>
        /// Callback type for PreloadUi: it receives the loaded root object and its path, or null
        /// when the path is already cached or the load fails.
        /// </summary>
        public delegate void PreloadUiCb(GameObject obj, string path);

        /// <summary>
        /// Callback type that ShowLoadingWindow invokes once the loading popup has been created.
        /// </summary>
        public delegate void LoadingWindowShown();

        #region public属性和变量

        /// <summary>
        /// Hides the base class's Instance and returns the field Awake sets, so it is null until
        /// Awake has run on this component.
        /// </summary>
        public new static MainUiManager Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Replaced by ResetUISystem with a freshly instantiated EventSystem; the activation
        /// methods always act on the current one.
        /// </summary>
        [SerializeField] EventSystem m_eventSystem;
        [SerializeField] RectTransform m_uiCanvas;
        [SerializeField] RectTransform m_uiPopupCanvas;
        [SerializeField] GameObject m_uiBackgroundCanvas;
        /// <summary>
        /// Played by PlayWipeTransition; if it is unassigned that method logs an error and the
        /// finish callback never runs.
        /// </summary>
        [SerializeField] private wipeScreen m_wipeTransitionUi;
        [SerializeField] InitLoadingScreen m_initLoadingScreen;

        public RectTransform UiCanvas
        {
            get { return m_uiCanvas; }
        }

        public RectTransform UiPopupCanvas
        {
            get { return m_uiPopupCanvas; }
        }

        public InitLoadingScreen InitLoadingScreen
        {
            get { return m_initLoadingScreen; }
        }

        public NewsCenterUI NewsCenterUI
        {
            get { return m_newsCenterUI; }
        }

        public SCDebugUI ScDebugUI
        {
            get { return m_scDebugUI; }
        }

        /// <summary>
        /// Returns the cached search UI, which stays null until ShowMatchSearchUI has fetched it.
        /// </summary>
        public MatchSearchUI MatchSeatchUI
        {
            get { return m_matchSearchUI; }
        }

        public InviteRoomPopup InviteRoomUI
        {
            get { return m_inviteRoomUI; }
        }

        public MatchMakingLoadingUI MatchMakingLoadingUI
        {
            get { return m_matchMakingLoadingUI; }
        }

        public CalendarUI CalendarUI
        {
            get { return m_calendarUI; }
        }

        public bool m_IsFirstEnter
        {
            get { return m_isFirstEnter; }
            set { m_isFirstEnter = value; }
        }

        #endregion

        #region private属性和变量

        /// <summary>
        /// Tracks whether the loading window is wanted, not whether it exists: it turns true before
        /// the async load finishes and false in HideLoadingWindow, so a hide during loading is
        /// noticed in the load callback.
        /// </summary>
        private bool m_showingLoadingWindow = false;
        /// <summary>
        /// Set only once the async load has produced the popup; cleared when HideLoadingWindow
        /// closes it.
        /// </summary>
        private GameObject m_loadingWindow = null;
        /// <summary>
        /// Singleton slot written by Awake; if several components run Awake, the last one wins.
        /// </summary>
        private static MainUiManager m_instance = null;
        /// <summary>
        /// Cache of preloaded UI roots keyed by the path given to PreloadUi; GetView and GetUi read
        /// it, and ClearPreloadUI destroys and empties it.
        /// </summary>
        private Dictionary<string, GameObject> m_preloadUiObjs = new Dictionary<string, GameObject>();

        //UI Object
        public const string NEWS_CENTER_UI_PATH = ("MainUi/NewsCenterUIRoot.prefab");
        private NewsCenterUI m_newsCenterUI;

        /// <summary>
        /// A full asset path, because CreateUi loads it through ResourceManager.Load instead of the
        /// preload cache used by the relative paths below.
        /// </summary>
        private const string m_scDebugResPath = "Assets/Bundles/UIPrefabs/MainUi/SC_DebugUI.prefab";
        private SCDebugUI m_scDebugUI;

        public const string MATCH_SEARCH_UI_PATH = "MainUi/MatchSearchUI.prefab";
        private MatchSearchUI m_matchSearchUI;

        public const string INVITE_ROOM_UI_PATH = "Popup/InviteRoomPopup.prefab";
        private InviteRoomPopup m_inviteRoomUI;

        public const string MATCH_MAKING_LOADING_UI_PATH = "Popup/MatchMakingLoadingUI.prefab";
        private MatchMakingLoadingUI m_matchMakingLoadingUI;

        /// <summary>
        /// Read from the preload cache by ShowCalendarUI, so this path must have been preloaded
        /// first.
        /// </summary>
        public const string CALENDAR_UI_PATH = "converted/Calendar.prefab";
        private CalendarUI m_calendarUI;

        private InformationWidgets m_informationWidgets;

        private bool m_isFirstEnter = true;

        /// <summary>
        /// Static root canvas set by Init from UiCanvas; CreateUiInCanvas logs and returns null
        /// while it is still null, so Init must run first.
        /// </summary>
        private static Transform m_rootCanvas;

        /// <summary>
        /// Hiding moves a UI 5000 units up and onto the "HideUI" layer instead of deactivating it,
        /// so its scripts keep running; ShowUI reverses both.
        /// </summary>
        private String m_hideUiLayer = "HideUI";
        private String m_showUiLayer = "UI";
        private Vector3 m_hideUiPosition = new Vector3(0, 5000, 0);
        private Vector3 m_showUiPosition = new Vector3(0, 0, 0);

        /// <summary>
        /// Guards Init so its setup and event subscription happen only once.
        /// </summary>
        private bool m_isInit = false;

        #endregion

        #region Unity回调

        public void Awake()
        {
            // Awake only publishes the instance; canvas setup and event listening wait for Init.
            m_instance = this;
        }

        #endregion

        #region 业务方法

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Repeated Init calls are no-ops, so OnGotProfile is subscribed once.
            if (!m_isInit)
            {
                m_isInit = true;

                m_rootCanvas = UiCanvas;

                m_listener = new Event.GameEventListener();
                // Subscribes OnGotProfile to the profile-received network event.
                m_listener.ListenForEvent(EGameEvents.Network_GotProfile, OnGotProfile);
            }
        }

        /// <summary>
        /// 预加载UI，缓存起来 预加载后立刻隐藏
        /// </summary>
        public void PreloadUi(string path, string bundleName, PreloadUiCb callback, bool hideUi = true)
        {
            //如果已经缓存过，就直接返回
            if (m_preloadUiObjs.ContainsKey(path))
            {
                // A path already cached gets null in its callback plus an exception report to
                // Countly with the current stack trace; the cached object is neither returned nor
                // replaced.
                callback(null, path);
                Countly.CountlyNative.SendException(string.Format("[PreloadUi] No this obj can load, path = {0}, bundleName:{1},\n\nStackTrace:{2}", path, bundleName, Environment.StackTrace));
                return;
            }
            //有预留一个专用的canvas，加载出来的所有界面，都是以canvas为父物体的
            Utils.Services.Get<ResourceManager>().LoadUIFromBundle<Transform>(path, Instance.UiCanvas, null, delegate (Transform result)
                {
                    // Cached before hiding and before the callback, so callback code can already
                    // fetch this path through GetUi or GetView.
                    m_preloadUiObjs[path] = result.gameObject;

                    // With the default hideUi true the new UI is parked off-screen at once;
                    // callers bring it back with ShowUI.
                    if (hideUi)
                        HideUI(result);

                    callback(result.gameObject, path);

                }, bundleName, false, () =>
                {
                    // On a failed load nothing is cached, so a later PreloadUi for the same path
                    // tries again.
                    callback(null, path);
                }); //加载用到的是assetbundle拿出来的
        }

        /// <summary>
        /// Same lookup as GetUi but restricted to MonoBehaviour; logs and returns null when the
        /// path was never preloaded, and GetComponent gives null when the component is absent.
        /// </summary>
        public T GetView<T>(string path) where T : MonoBehaviour
        {
            if (!m_preloadUiObjs.ContainsKey(path))
            {
                RiDebug.LogErrorFormat("no this obj path = {0} can get", path);
                return null;
            }

            return m_preloadUiObjs[path].GetComponent<T>();
        }

        /// <summary>
        /// Used by the Show methods below to fetch preloaded roots; accepts any Component type.
        /// </summary>
        public T GetUi<T>(string path) where T : Component
        {
            if (!m_preloadUiObjs.ContainsKey(path))
            {
                RiDebug.LogErrorFormat("no this obj path = {0} can get", path);
                return null;
            }

            return m_preloadUiObjs[path].GetComponent<T>();
        }

        /// <summary>
        /// Destroys each cached object that still exists (a destroyed Unity object compares equal
        /// to null) and then empties the cache.
        /// </summary>
        public void ClearPreloadUI()
        {
            foreach (KeyValuePair<string, GameObject> keyValue in m_preloadUiObjs)
            {
                if (keyValue.Value != null)
                {
                    Destroy(keyValue.Value);
                }
            }

            m_preloadUiObjs.Clear();
        }

        public void ShowUI(Transform trans)
        {
            // Searching with includeInactive true also re-enables masks and scroll rects on
            // inactive children, undoing everything HideUI disabled.
            var rectComponent = trans.GetComponentsInChildren<RectMask2D>(true);
            for (var i = 0; i < rectComponent.Length; i++)
            {
                rectComponent[i].enabled = true;
            }

            var scrollComponet = trans.GetComponentsInChildren<ScrollRect>(true);
            for (var i = 0; i < scrollComponet.Length; i++)
            {
                scrollComponet[i].enabled = true;
            }

            // Moves the root back to its origin and onto the "UI" layer; only the root's layer
            // changes, not its children's.
            trans.localPosition = m_showUiPosition;
            trans.gameObject.layer = LayerMask.NameToLayer(m_showUiLayer);
            // This runs after the callers' SetAsFirstSibling, so a shown object ends up as the
            // last child and draws above its siblings.
            trans.SetAsLastSibling();
        }

        public void HideUI(Transform trans)
        {
            // Disables every mask and scroll rect in the subtree, inactive ones included, before
            // moving the root off-screen.
            var rectComponent = trans.GetComponentsInChildren<RectMask2D>(true);
            for (var i = 0; i < rectComponent.Length; i++)
            {
                rectComponent[i].enabled = false;
            }

            var scrollComponet = trans.GetComponentsInChildren<ScrollRect>(true);
            for (var i = 0; i < scrollComponet.Length; i++)
            {
                scrollComponet[i].enabled = false;
            }

            trans.localPosition = m_hideUiPosition;
            // Only the root's layer changes; IsCalendarUiHided decides visibility from exactly
            // this layer.
            trans.gameObject.layer = LayerMask.NameToLayer(m_hideUiLayer);
        }

        /// <summary>
        /// 获取主UICanvas的宽高
        /// </summary>
        public Vector2 GetCanvasSize()
        {
            // Returns the main canvas's sizeDelta, or zero when no canvas is assigned.
            return m_uiCanvas != null ? m_uiCanvas.sizeDelta : Vector2.zero;
        }

        #region ScDebugUI

        /// <summary>
        /// False when the debug UI was never created; otherwise the active flag of its own object.
        /// </summary>
        public bool GetScDebugUIVisible()
        {
            if (null == m_scDebugUI)
            {
                return false;
            }
            return m_scDebugUI.gameObject.activeSelf;
        }

        public void ShowScDebugUI()
        {
            if (null == m_scDebugUI)
            {
                // Created on first show through CreateUi and parented under the popup canvas with
                // worldPositionStays false, so it keeps its local layout.
                m_scDebugUI = CreateUi<SCDebugUI>(m_scDebugResPath);
                m_scDebugUI.transform.SetParent(m_uiPopupCanvas, false);
            }
            m_scDebugUI.SetVisible(true);
        }

        public void HideScDebugUI()
        {
            if (null != m_scDebugUI)
            {
                // Only hides it; the instance is kept and reused by the next show.
                m_scDebugUI.SetVisible(false);
            }
        }
        #endregion

        public void HideLoadingWindow()
        {
            // Clears the request flag first, so if the popup is still loading, its load callback
            // sees false and closes it as soon as it arrives.
            m_showingLoadingWindow = false;
            if (m_loadingWindow != null)
            {
                PopupManager.Instance.CloseWindow(m_loadingWindow);
                m_loadingWindow = null;
            }
        }
        public void ShowLoadingWindow(LoadingWindowShown callback)
        {
            // A call made while a window is already requested or shown is ignored, and its
            // callback is never invoked.
            if (m_showingLoadingWindow)
            {
                return;
            }
            m_showingLoadingWindow = true;
            // bg image data will nuke upon load loading window as bundle ref count drop to 0
            PopupManager.Instance.LoadFromResThenShowWindowAsync<SimpleLoadingUI>("Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab",
                (SimpleLoadingUI p_popup) =>
                {
                    p_popup.SetTransparent(0.4f);
                    // Stored so that HideLoadingWindow can close this popup later.
                    m_loadingWindow = p_popup.gameObject;
                    // If HideLoadingWindow ran during the load, the popup is closed right away,
                    // yet the caller's callback still runs afterwards.
                    if (!m_showingLoadingWindow)
                    {
                        // hide immediatly
                        HideLoadingWindow();
                    }
                    if (callback != null)
                    {
                        callback();
                    }

                }, "ui_prefabs", true, true, false, false);
        }
        #region NewsCenterUI

        public void ShowNewsCenterUI()
        {
            // The preloaded root is fetched once and cached; NEWS_CENTER_UI_PATH must have been
            // preloaded.
            if (null == m_newsCenterUI)
            {
                m_newsCenterUI = GetUi<NewsCenterUI>(NEWS_CENTER_UI_PATH);
            }
            // Re-parented under the main canvas on every show.
            m_newsCenterUI.transform.SetParent(m_uiCanvas, false);
            m_newsCenterUI.transform.SetAsFirstSibling();
            ShowUI(m_newsCenterUI.transform);
        }

        public void HideNewsCenterUI()
        {
            // Needs ShowNewsCenterUI to have run at least once, because m_newsCenterUI is only set
            // there.
            HideUI(m_newsCenterUI.transform);
        }

        #endregion

        #region MatchSeatchUI

        public void ShowMatchSearchUI()
        {
            if (null == m_matchSearchUI)
            {
                m_matchSearchUI = GetUi<MatchSearchUI>(MATCH_SEARCH_UI_PATH);
            }
            m_matchSearchUI.transform.SetParent(m_uiPopupCanvas, false);
            m_matchSearchUI.transform.SetAsFirstSibling();
            // Init runs on every show, before ShowUI makes the screen visible.
            m_matchSearchUI.Init();
            ShowUI(m_matchSearchUI.transform);
            // Marks the player as queued; HideMatchSearchUI clears the flag when it hides the
            // search UI.
            Utils.Services.Get<CreateMatchService>().IsInMatchmakingQueue = true;
        }

        public void HideMatchSearchUI()
        {
            // Does nothing when the search UI was never shown, and the queue flag is then left
            // unchanged.
            if (null == m_matchSearchUI)
            {
                return;
            }
            HideUI(m_matchSearchUI.transform);
            Utils.Services.Get<CreateMatchService>().IsInMatchmakingQueue = false;
        }

        public void CancelMatchMakingQueue()
        {
            if (null == m_matchSearchUI)
            {
                return;
            }
            // Cancelling goes through the search UI's own cancel handler; this does nothing if the
            // search UI was never shown.
            m_matchSearchUI.OnClickCancel();
        }

        #endregion

        #region InviteRoomUI

        public void ShowRoomInviteUI(NetworkDataManager.MatchMakingType matchType, string matchKey, long inviterId, string inviterName, int wagerId)
        {
            if (null == m_inviteRoomUI)
            {
                m_inviteRoomUI = GetUi<InviteRoomPopup>(INVITE_ROOM_UI_PATH);
            }

            // Closes any open popups with these instance names, which carry Unity's default
            // "(Clone)" suffix, before the invite is shown.
            PopupManager.Instance.CloseWindowByName("FBInvitePopup(Clone)");
            PopupManager.Instance.CloseWindowByName("AnnouncementUI(Clone)");

            m_inviteRoomUI.transform.SetParent(m_uiPopupCanvas, false);
            m_inviteRoomUI.transform.SetAsFirstSibling();
            // The invite details are passed to Init on every show, so one cached popup serves each
            // new invite.
            m_inviteRoomUI.Init(matchType, matchKey, inviterId, inviterName, wagerId);
            ShowUI(m_inviteRoomUI.transform);
        }

        public void HideRoomInviteUI()
        {
            if (null == m_inviteRoomUI)
            {
                return;
            }
            HideUI(m_inviteRoomUI.transform);
        }

        #endregion

        #region MatchMakingLoadingUI
        public void ShowMatchMakingLoadingUI(List<MatchMakingLoadingPlayerData> players, RB.Consts.Currency type = RB.Consts.Currency.Soft, int wager = 0, int totalWager = 0, Action<MatchMakingLoadingUI> callback = null)
        {
            // Acts only when no instance exists; otherwise the call does nothing and the callback
            // is not invoked.
            if (null == m_matchMakingLoadingUI)
            {
                Utils.Services.Get<ResourceManager>().LoadUIFromBundle<MatchMakingLoadingUI>(MATCH_MAKING_LOADING_UI_PATH, UiPopupCanvas, null, (result) =>
                {
                    m_matchMakingLoadingUI = result;
                    // Loaded inactive. The wipe transition plays first, and the callback,
                    // activation and Init with the players and wager all wait for its finish
                    // callback.
                    m_matchMakingLoadingUI.gameObject.SetActive(false);
                    Instance.PlayWipeTransition(() =>
                    {
                        if (callback != null)
                        {
                            callback(result);
                        }

                        m_matchMakingLoadingUI.gameObject.SetActive(true);
                        m_matchMakingLoadingUI.Init(players, type, wager, totalWager);
                        m_matchMakingLoadingUI.transform.SetAsFirstSibling();
                    });
                },"ui_matchmaking", false);
            }
        }

        public void HideMatchMakingLoadingUI()
        {
            if (null == m_matchMakingLoadingUI)
            {
                return;
            }
            // Unlike the other screens this one is destroyed and nulled rather than hidden, so the
            // next show loads it again from the bundle.
            m_matchMakingLoadingUI.DestroyObjs();
            Destroy(m_matchMakingLoadingUI.gameObject);
            m_matchMakingLoadingUI = null;
        }

        public bool IsMatchMakingLoadingUIActive()
        {
            // True as soon as the instance exists, including while it waits inactive for the wipe
            // transition to finish.
            return m_matchMakingLoadingUI != null;
        }

        #endregion

        #region CalendarUI

        public void ShowCalendarUI()
        {
            if (null == m_calendarUI)
            {
                // Fetched from the preload cache; ShowUI makes it visible before its own Show
                // runs.
                m_calendarUI = GetUi<CalendarUI>(CALENDAR_UI_PATH);
            }
            m_calendarUI.transform.SetParent(m_uiPopupCanvas, false);
            m_calendarUI.transform.SetAsFirstSibling();
            ShowUI(m_calendarUI.transform);
            m_calendarUI.Show();
        }

        public void HideCalendarUI()
        {
            if (null == m_calendarUI)
            {
                return;
            }
            HideUI(m_calendarUI.transform);
        }

        public bool IsCalendarUiHided()
        {
            // A calendar that was never fetched counts as hidden; otherwise it is hidden only
            // while its root sits on the "HideUI" layer.
            if (null == m_calendarUI || null == m_calendarUI.transform || null == m_calendarUI.transform.gameObject)
                return true;
            return m_calendarUI.transform.gameObject.layer == LayerMask.NameToLayer(m_hideUiLayer);
        }


        #endregion


        /// <summary>
        /// Loads the asset synchronously from the named bundle, instantiates it, reassigns its
        /// shaders and returns its T component unparented. A failed load or instantiation logs an
        /// error and returns null; a missing T component also returns null but logs nothing.
        /// </summary>
        public static T CreateUi<T>(string p_path, string p_abPath = "ui_prefabs") where T : MonoBehaviour
        {
            UnityEngine.Object newObj = Utils.Services.Get<ResourceManager>().Load(p_path, p_abPath);
            if (null != newObj)
            {
                GameObject newGo = Instantiate(newObj) as GameObject;
                if (null != newGo)
                {
                    ApplyShader.ReassignShader(newGo);
                    return newGo.GetComponent<T>();
                }
            }
            RiDebug.LogError(string.Format("Unable to instantiate obj : {0}",p_path));
            return null;
        }

        /// <summary>
        /// Needs Init to have set m_rootCanvas; the result is parented under it with
        /// worldPositionStays false, and any failure logs and returns null.
        /// </summary>
        public static T CreateUiInCanvas<T>(string p_path, string p_abPath = "ui_prefabs") where T : MonoBehaviour
        {
            if (m_rootCanvas == null)
            {
                RiDebug.LogError(string.Format("[MainUi] RootCanvas==null!"));
                return null;
            }

            T result = CreateUi<T>(p_path, p_abPath);
            if (result != null)
            {
                result.transform.SetParent(m_rootCanvas, false);
                return result;
            }
            RiDebug.LogError(string.Format("[MainUi] Create Ui Failed : {0}", p_path));
            return null;
        }

        #endregion

        #region event system

        public bool IsEventSystemActive()
        {
            // Uses activeInHierarchy, so it also reports false when a parent object is inactive.
            return m_eventSystem.gameObject.activeInHierarchy;
        }

        public void ActiveEventSystem()
        {
            if (!IsEventSystemActive())
            {
                m_eventSystem.gameObject.SetActive(true);
            }
        }

        public void DeactiveEventSystem()
        {
            if (IsEventSystemActive())
            {
                m_eventSystem.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Destroys the current EventSystem object and instantiates a new one from the
        /// "Prefabs/EventSystem" resource, then applies fixed settings to the main canvas, its
        /// scaler and its raycaster. Destroy is deferred to the end of the frame, so the old and
        /// new objects exist together briefly.
        /// </summary>
        public void ResetUISystem()
        {
            GameObject oldInputModeGo = m_eventSystem.gameObject;
            GameObject.Destroy(oldInputModeGo);

            GameObject inputModeGo = Instantiate(Resources.Load("Prefabs/EventSystem")) as GameObject;
            m_eventSystem = inputModeGo.GetComponent<EventSystem>();

            // canvas
            Camera cavCamera = m_uiCanvas.gameObject.GetComponent<Canvas>().worldCamera;
            Canvas canvas = m_uiCanvas.gameObject.GetComponent<Canvas>();
            // The worldCamera read just above is written back after the switch to
            // ScreenSpaceCamera, so the canvas keeps the same camera.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.pixelPerfect = false;
            canvas.worldCamera = cavCamera;
            canvas.planeDistance = 50;
            canvas.sortingOrder = 9;
            canvas.additionalShaderChannels =
                AdditionalCanvasShaderChannels.TexCoord2 | AdditionalCanvasShaderChannels.TexCoord1 | AdditionalCanvasShaderChannels.Normal | AdditionalCanvasShaderChannels.Tangent;

            // canva scaler
            CanvasScaler cavScaler = m_uiCanvas.gameObject.GetComponent<CanvasScaler>();
            cavScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            cavScaler.referenceResolution = new Vector2(2048, 1536);
            cavScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // Scaling follows screen height only, against a 2048x1536 reference: on a
            // 1080-pixel-high screen the UI scale is 1080/1536, about 0.70.
            cavScaler.matchWidthOrHeight = 1;
            cavScaler.referencePixelsPerUnit = 100;

            // canvas raycaster
            GraphicRaycaster graphicRaycaster = m_uiCanvas.gameObject.GetComponent<GraphicRaycaster>();
            graphicRaycaster.ignoreReversedGraphics = true;
            // Back-facing graphics are ignored, and neither 2D nor 3D objects block UI raycasts.
            graphicRaycaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;
        }

        #endregion

        #region MAIN BG

        public void ShowMainBg(bool show)
        {
            // When no background canvas is assigned this is a no-op, and IsMainBGActive reports
            // false.
            if (m_uiBackgroundCanvas != null)
            {
                m_uiBackgroundCanvas.SetActive(show);
            }
        }

        public bool IsMainBGActive()
        {
            if (m_uiBackgroundCanvas != null)
            {
                return m_uiBackgroundCanvas.activeSelf;
            }
            return false;
        }

        #endregion
        
        #region transition screen

        public void PlayWipeTransition(System.Action animFinishCb = null)
        {
            if (m_wipeTransitionUi == null)
            {
                RiDebug.LogError("this wipe transition obj doesn't attach");
                return;
            }

            m_wipeTransitionUi.PlayTransition(animFinishCb);
            // After starting the transition it is moved to the last sibling so it draws over the
            // other children of its parent.
            m_wipeTransitionUi.gameObject.transform.SetAsLastSibling();
        }

        #endregion

        #region init loading screen

        public void ShowInitLoadingScreen(bool visible)
        {
            if (m_initLoadingScreen == null)
            {
                RiDebug.LogError("init loading obj doesn't attach");
                return;
            }
            // Toggles the whole loading screen object; when it is unassigned the call only logs an
            // error.
            m_initLoadingScreen.gameObject.SetActive(visible);
        }

        #endregion
    }
}
