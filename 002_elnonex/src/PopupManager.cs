/*
 * Loads UI prefabs through ResourceManager, either asynchronously from an asset bundle or
 * synchronously, then instantiates them, reassigns their shaders, parents them to one of
 * MainUiManager's canvases and hands the caller the prefab's component of type T. The instances
 * are tracked in three groups: popups (m_popups and m_currentPopup), windows (m_windows, whose
 * last entry becomes m_currentWindow) and base pages (m_basePages, which are reused by name and
 * drive InGarage). The Show and Load helpers wrap these loaders with fixed prefab paths and bundle
 * names, and they configure the component inside the load callback. The Close and Destroy methods
 * unregister and destroy instances, then pick the new current one from the end of its list. Awake
 * has to have run before anything reads Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ELNONEX.HTTPRequests;
using ELNONEX.UI;
using ELNONEX.StateManagement;
using ELNONEX;
using ELNONEX.Res;
using static ELNONEX.TournamentService;

public class PopupManager : MonoBehaviour
{
    public delegate void OnBtnClickCallback();

    /// <summary>
    /// Receives the result of GetComponent&lt;T&gt; on the instantiated root, so it gets null when
    /// the prefab carries no T component.
    /// </summary>
    public delegate void LoadPopupComplete<T>(T p_popup);

    /// <summary>
    /// Popups from managed popup loads. ClosePopup removes them, and CloseCurrentPopup treats the
    /// last entry as the next current popup.
    /// </summary>
    private List<GameObject> m_popups = new List<GameObject>();
    /// <summary>
    /// Managed windows in the order they were opened. CloseWindow always makes the last remaining
    /// entry the current window, so this list acts as a stack.
    /// </summary>
    public List<GameObject> m_windows = new List<GameObject>();
    /// <summary>
    /// Base pages stay instantiated after use so that a later load with a matching name can
    /// reactivate them instead of loading them again.
    /// </summary>
    public List<GameObject> m_basePages = new List<GameObject>();
    /// <summary>
    /// Instance names such as "X(Clone)" of managed popups, enqueued in load order. The close and
    /// destroy methods here leave the queue as it is.
    /// </summary>
    public Queue m_popupsQueue = new Queue();

    /// <summary>
    /// Set by Awake and null before that. A later Awake on another PopupManager replaces it.
    /// </summary>
    private static PopupManager m_instance;

    /// <summary>
    /// Recomputed by UpdateInGarageBoolean after each change of the current base page made through
    /// this class.
    /// </summary>
    public bool InGarage = false;

    [SerializeField]
    private Camera m_canvasCam;

    [SerializeField]
    private GameObject m_garageFlashEffect;

    /// <summary>
    /// The most recent managed popup. CloseCurrentPopup moves it back to the previous entry in
    /// m_popups.
    /// </summary>
    private GameObject m_currentPopup = null;
    /// <summary>
    /// Kept in step with m_windows by CloseWindow and DestroyAllWindows. The loaders set it to each
    /// newly managed window.
    /// </summary>
    public GameObject m_currentWindow;
    public GameObject m_currentMatchConfirmUi;
    private GameObject _currentBasePage = null;

    public bool OnLobby = false;

    /// <summary>
    /// Static, so the flag survives a new PopupManager replacing the old one. It starts as true.
    /// </summary>
    static bool m_ShowAnnouncementUIWhenEnterGame = true;

    public GameObject m_loadingScreen = null;

    /// <summary>
    /// Returns whichever PopupManager ran Awake last.
    /// </summary>
    public static PopupManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Each Awake overwrites the shared instance without touching the previous one.
    /// </summary>
    public void Awake()
    {
        m_instance = this;
    }

    public static bool ShowAnnouncementUIWhenEnterGame
    {
        get { return PopupManager.m_ShowAnnouncementUIWhenEnterGame; }
        set { PopupManager.m_ShowAnnouncementUIWhenEnterGame = value; }
    }

    public Camera CanvasCamera
    {
        get
        {
            return m_canvasCam;
        }
    }

    public GameObject CurrentPopup
    {
        get
        {
            return m_currentPopup;
        }
    }

    /// <summary>
    /// ShowAnnouncement decides whether to open the window from this stored value, not from its
    /// argument.
    /// </summary>
    ELNONEX.HTTPRequests.AnnouncementRequest.AnnouncementData m_announcementData = null;
    public ELNONEX.HTTPRequests.AnnouncementRequest.AnnouncementData AnnouncementData
    {
        get
        {
            return m_announcementData;
        }
        set
        {
            m_announcementData = value;
        }
    }

    /// <summary>
    /// Assigning this logs the new name and nothing else. Callers that change it also call
    /// UpdateInGarageBoolean so that InGarage follows.
    /// </summary>
    public GameObject m_currentBasePage
    {
        get { return _currentBasePage; }
        set
        {
            _currentBasePage = value;
            RiDebug.Log("@@@@@@ currentBasePage Changed! name=" + (_currentBasePage != null ? _currentBasePage.name : string.Empty));
        }
    }
    public float LastAutoCheckAnnouncementTime = 0.0f;

    /// <summary>
    /// Set inside ShowStatusMessagePopup's load callback, so it stays at the previous value until
    /// the new message's prefab has loaded.
    /// </summary>
    public GameObject CurrentStatusMessagePopup { get; private set; }

    /// <summary>
    /// Deactivating and then reactivating the effect restarts it even when it is still active. With
    /// no effect assigned, nothing happens.
    /// </summary>
    public void ShowScreenFlash()
    {
        if (m_garageFlashEffect != null)
        {
            m_garageFlashEffect.SetActive(false);
            m_garageFlashEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Both paths end in OnPopupGoLoaded. A bundle load runs when ResourceManager completes it,
    /// while a built-in load is done at once via Load with no bundle name and is wrapped in an
    /// AssetbundleAssets. By default the popup is managed and goes on the main UI canvas.
    /// </summary>
    public void LoadFromResThenShowPopupAsync<T>(string name, LoadPopupComplete<T> cb, string assetBundleName = "ui_prefabs", bool isManaged = true, bool isFore = false, bool showFx = false, bool isBuiltIn = false)
    {
        if (isBuiltIn == false)
        {
            // The lambda captures cb and the flags, so they reach OnPopupGoLoaded whenever the
            // bundle load finishes.
            ELNONEX.Utils.Services.Get<ResourceManager>().LoadBundleAssetAsync(name, assetBundleName, delegate(AssetbundleAssets res, string assetName, object userData) {
                OnPopupGoLoaded(res, assetName, cb, isManaged, isFore, showFx);
            });
        }
        else
        {
            AssetbundleAssets ab = new AssetbundleAssets();
            ab.asset = ELNONEX.Utils.Services.Get<ResourceManager>().Load(name, null);
            OnPopupGoLoaded(ab, name, cb, isManaged, isFore, showFx);
        }
    }

    /// <summary>
    /// On a null resource or a non-GameObject asset this only logs, and cb is never invoked, so a
    /// caller waiting on the callback gets no signal of the failure.
    /// </summary>
    private void OnPopupGoLoaded<T>(AssetbundleAssets res, string assetName, LoadPopupComplete<T> cb,  bool isManaged, bool isFore, bool showFx)
    {
        if (res == null)
        {
            RiDebug.LogError(string.Format("Unable to load {0}", assetName));
            return;
        }

        // The "as" cast yields null rather than throwing when the loaded asset is not a
        // GameObject, which sends control to the else branch.
        GameObject prefab = Instantiate(res.asset) as GameObject;
        if (null != prefab)
        {
            // Runs before parenting, so the popup already has its shaders reassigned when it first
            // appears on a canvas.
            ApplyShader.ReassignShader(prefab);

            // Unmanaged popups go into no list, so ClosePopup returns false for them and the
            // caller has to destroy them.
            if (isManaged)
            {
                m_popups.Add(prefab);
                m_currentPopup = prefab;
                m_popupsQueue.Enqueue(prefab.name);
            }

            // worldPositionStays false keeps the prefab's local layout values instead of
            // converting them to the canvas's space. The fore canvas is UiPopupCanvas.
            prefab.transform.SetParent(
                isFore ? MainUiManager.Instance.UiPopupCanvas : MainUiManager.Instance.UiCanvas,
                false
            );
            // As the last sibling the popup draws above everything already on that canvas.
            prefab.transform.SetAsLastSibling();

            if (cb != null)
            {
                cb.Invoke(prefab.GetComponent<T>());
            }
        }
        else
        {
            RiDebug.LogError(string.Format("Unable to instantiate object : {0}", assetName));
        }
    }

    /// <summary>
    /// Closes whatever window is on top before loading the chest result window onto the fore
    /// canvas. When no window is open, CloseWindow(null) returns false and the load still happens.
    /// </summary>
    public void ShowChestOpenResultUI(LoadPopupComplete<ChestResultView> callback)
    {
        MainUiManager.Instance.ActiveEventSystem();
        CloseWindow(m_currentWindow);
        LoadFromResThenShowWindowAsync<ChestResultView>(
            "Assets/Bundles/UIPrefabs/Popup/ChestResultUI.prefab",
            callback,
            "ui_chestanimation");
    }

    /// <summary>
    /// The synchronous popup load: always managed, always on UiCanvas, and the instance is returned
    /// after the callback has run. It returns null, with an error logged, when either the load or
    /// the instantiation fails.
    /// </summary>
    public GameObject LoadFromResThenShowPopup<T>(string p_name, LoadPopupComplete<T> p_cb, string p_assetBundleName = "ui_prefabs", bool p_showFx = false)
    {
        UnityEngine.Object unityObject = ELNONEX.Utils.Services.Get<ResourceManager>().Load(p_name, p_assetBundleName);

        if (null != unityObject)
        {
            GameObject prefab = Instantiate(unityObject) as GameObject;
            if (null != prefab)
            {
                ApplyShader.ReassignShader(prefab);

                m_popups.Add(prefab);
                m_popupsQueue.Enqueue(prefab.name);

                // Set popup to HUD canvas and force 2D
                prefab.transform.SetParent(MainUiManager.Instance.UiCanvas, false);
                prefab.transform.SetAsLastSibling();
                // Unlike the async path, the current popup is assigned after parenting, but still
                // before the callback runs.
                m_currentPopup = prefab;

                if (p_cb != null)
                {
                    p_cb(prefab.GetComponent<T>());
                }

                return prefab;
            }
            else
            {
                RiDebug.LogError(string.Format("Unable to instantiate object : {0}", p_name));
            }
        }
        else
        {
            RiDebug.LogError(string.Format("Unable to load {0}", p_name));
        }
        return null;
    }

    /// <summary>
    /// A substring test on the current page name. For example, "GaragePage(Clone)" gives true,
    /// while no current page gives an empty name and so false.
    /// </summary>
    void UpdateInGarageBoolean()
    {
        InGarage = GetCurrentBasePageName().Contains("Garage");
    }

    /// <summary>
    /// When a DialoguePopup is the top window and forceOverride is false, the request is dropped
    /// without calling the callback if that dialogue's title equals one of five localized titles.
    /// Otherwise the old dialogue is closed and replaced. A top window that is not a dialogue stays
    /// open beneath the new one.
    /// </summary>
    public void LoadDialoguePopup(LoadPopupComplete<DialoguePopup> callback, bool forceOverride = false)
    {
        MainUiManager.Instance.ActiveEventSystem();
        if (null != m_currentWindow && null != m_currentWindow.GetComponent<DialoguePopup>())
        {
            if (forceOverride)
            {
                CloseWindow(m_currentWindow);
            }
            else
            {
                string curTitleText = m_currentWindow.GetComponent<DialoguePopup>().GetTitleText();
                // The comparison uses the current localized strings, so it only matches dialogues
                // titled in the same language.
                if ( curTitleText == ELNONEX.LocalizationManager.Localize((int)TextID.Error) ||
                    curTitleText == ELNONEX.LocalizationManager.Localize((int)TextID.Warning) ||
                    curTitleText == ELNONEX.LocalizationManager.Localize((int)TextID.NotificationText) ||
                    curTitleText == ELNONEX.LocalizationManager.Localize((int)TextID.WindowGoogleLogin_Title) ||
                    curTitleText == ELNONEX.LocalizationManager.Localize((int)TextID.FriendInvitation))
                {
                    return;
                }
                else
                {
                    CloseWindow(m_currentWindow);
                }
            }
        }
        // Loaded as a managed window on the fore canvas from the dialogue bundle.
        LoadFromResThenShowWindowAsync<DialoguePopup>(
            "Assets/Bundles/UIPrefabs/Popup/DialoguePopup.prefab",
            callback,
            "ui_dialogue",
            true,
            true);
    }
    
    /// <summary>
    /// Returns true and queues a dialogue when the local player's balance is below costAmount.
    /// Anything other than the three known currency strings leaves the balance at 0 and the text id
    /// at 0, so any positive cost shows a dialogue, while a cost of 0 or less returns false.
    /// </summary>
    public bool NeedToShowNotEnoughCurrencyDialog(int costAmount, string currencyType)
    {
        int curCurrencyAmount = 0;
        int currencyTextId = 0;
        bool isHardCurrency = false;
        bool isPartsCurrency = false;

        switch (currencyType)
        {
            case "hard_currency":
                curCurrencyAmount = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().Gold;
                currencyTextId = (int)(TextID.Amount_HardCurrency);
                isHardCurrency = true;
                break;

            case "soft_currency":
                curCurrencyAmount = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().Coin;
                currencyTextId = (int)(TextID.Amount_SoftCurrency);
                break;
            case "parts_currency":
                curCurrencyAmount = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().Part;
                currencyTextId = (int)(TextID.Amount_PartsCurrency);
                isPartsCurrency = true;
                break;
        }

        bool needToShow = false;

        // Strictly less than, so holding exactly the cost counts as enough.
        if (curCurrencyAmount < costAmount)
        {
            needToShow = true;

            LoadDialoguePopup(delegate(DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(string.Format(LocalizationManager.Localize((int)TextID.Window_notenoughCurrency_title), string.Format(LocalizationManager.Localize(currencyTextId))));
                    // The shortfall is formatted with N0, so a cost of 1500 against a balance of
                    // 320 shows "1,180" under an en-US culture.
                    p_popup.SetBodyText(string.Format(LocalizationManager.Localize((int)TextID.Window_notenoughCurrency_body), LocalizationManager.Localize(currencyTextId), (costAmount - curCurrencyAmount).ToString("N0")));

                    // The parts currency gets only a cancel button and no route to a shop.
                    p_popup.SetButtonCount(isPartsCurrency ? 1 : 2);
                    if (isPartsCurrency)
                    {
                        p_popup.SetRightButtonText(LocalizationManager.Localize((int)TextID.BtnCancel));
                    }
                    else
                    {
                        p_popup.SetLeftButtonText(LocalizationManager.Localize((int)TextID.BtnCancel));
                        // Soft currency labels the right button with the auction text, yet the
                        // callback below still sends SHOW_SHOP_SOFT_CURRENCY.
                        p_popup.SetRightButtonText(isHardCurrency ? LocalizationManager.Localize((int)TextID.BtnBuy) : LocalizationManager.Localize((int)TextID.BtnAuction));
                        p_popup.SetRightButtonCallback(delegate()
                            {
                                // Offline, an error dialogue opens instead of the shop. The
                                // not-enough-currency title is not among LoadDialoguePopup's
                                // protected titles, so that dialogue is closed and replaced by the
                                // error.
                                if (Tools.Network.CheckNetwork())
                                {
                                    if (isHardCurrency)
                                    {
                                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.SHOW_SHOP_HARD_CURRENCY, null);
                                    }
                                    else
                                    {
                                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.SHOW_SHOP_SOFT_CURRENCY, null);
                                    }
                                }
                                else
                                {
                                    LoadDialoguePopup(delegate(DialoguePopup p_popupNetwork)
                                    {
                                        p_popupNetwork.transform.SetAsLastSibling();
                                        p_popupNetwork.SetTitleText(LocalizationManager.Localize((int)TextID.Error));
                                        p_popupNetwork.SetBodyText(LocalizationManager.Localize((int)TextID.InternetNotConnected));
                                        p_popupNetwork.SetRightButtonText(LocalizationManager.Localize((int)TextID.App_OK));
                                    });
                                }
                            });
                    }
                });
        }
        return needToShow;
    }

    /// <summary>
    /// Clears only the reference, which leaves the page in m_basePages with its active state
    /// unchanged and sets InGarage to false.
    /// </summary>
    public void CleanCurBasePage()
    {
        m_currentBasePage = null;
        UpdateInGarageBoolean();
    }

    /// <summary>
    /// Reuse compares the last '/' segment of p_name as a substring of each loaded page's name, and
    /// the first match wins. For example, "Pages/GaragePage" matches "GaragePage(Clone)". A reused
    /// page is shown and its callback runs before this returns, and p_defaultActive is ignored in
    /// that case. Otherwise path, not p_name, is loaded asynchronously from "ui_prefabs".
    /// </summary>
    public void LoadFromResThenShowBasePageAsync<T>(string path, string p_name, LoadPopupComplete<T> p_cb, bool p_defaultEnable = true, bool p_defaultActive = false)
    {
        for (int i = 0; i < m_basePages.Count; ++i)
        {
            string[] nameSplit = p_name.Split('/');
            if (m_basePages[i].name.Contains(nameSplit[nameSplit.Length - 1]))
            {
                m_currentBasePage = m_basePages[i];
                UpdateInGarageBoolean();

                if (p_defaultEnable == true)
                {
                    m_currentBasePage.SetActive(true);
                }
                else
                {
                    m_currentBasePage.SetActive(false);
                }

                // Brings the reused page to the front of its canvas, as a fresh load would.
                m_currentBasePage.transform.SetAsLastSibling();

                if (p_cb != null)
                {
                    p_cb(m_currentBasePage.GetComponent<T>());
                }

                return;
            }
        }

        // The flags and callback travel to onAsyncResourceLoaded through the loader's userData
        // argument.
        LoadPopupData data = new LoadPopupData();
        data.defaultActive = p_defaultActive;
        data.defaultEnable = p_defaultEnable;
        // Converts the GameObject into T and passes default(T) on failure, so this caller's
        // callback runs even when the load fails.
        data.callback = (go) =>
        {
            if (p_cb != null)
            {
                if (go != null)
                {
                    T obj = go.GetComponent<T>();
                    p_cb(obj);
                }
                else
                {
                    p_cb(default(T));
                }
            }
        };

        ELNONEX.Utils.Services.Get<ResourceManager>().LoadBundleAssetAsync(path, "ui_prefabs", onAsyncResourceLoaded,data);
    }

    /// <summary>
    /// Carries the per-request state that onAsyncResourceLoaded needs between the load request and
    /// its completion.
    /// </summary>
    public class LoadPopupData
    {
        /// <summary>
        /// Applied to the loaded asset itself before instantiation, so the instance starts in this
        /// state, and later instances of the same asset inherit it as well.
        /// </summary>
        public bool defaultActive;
        /// <summary>
        /// Applied to the instance only after it has been registered, parented and made current.
        /// </summary>
        public bool defaultEnable;
        public Callback callback;

        public delegate void Callback(GameObject go);
    }

    /// <summary>
    /// Shared by the async base-page load and its synchronous variant. On a null resource the
    /// callback gets null before the error is logged.
    /// </summary>
    void onAsyncResourceLoaded(AssetbundleAssets resource, string assetName, object userData)
    {
        var data = (LoadPopupData)userData;

        if (resource == null)
        {
            data.callback(null);
            RiDebug.LogError(string.Format("Unable to load {0}", assetName));
            return;
        }

        // A direct cast, so an asset that is not a GameObject throws InvalidCastException here
        // instead of reaching the null check.
        GameObject preGo = (GameObject)resource.asset;

        preGo.SetActive(data.defaultActive);
        GameObject prefab = (GameObject)Instantiate(preGo);
        if (null != prefab)
        {
            ApplyShader.ReassignShader(prefab);

            // Every page loaded here is registered as a base page, and no isManaged option exists.
            m_basePages.Add(prefab);
            // Set popup to HUD canvas and force 2D
            prefab.transform.SetParent(MainUiManager.Instance.UiCanvas, false);
            prefab.transform.SetAsLastSibling();
            m_currentBasePage = prefab;
            UpdateInGarageBoolean();
            // With defaultActive false and defaultEnable true, the page's enable callbacks first
            // run here, after parenting, so they see their final place in the hierarchy.
            prefab.SetActive(data.defaultEnable);
            data.callback(m_currentBasePage);
        }
        else
        {
            data.callback(null);
            RiDebug.LogError(string.Format("Unable to instantiate object : {0}", assetName));
        }
    }

    /// <summary>
    /// Mirrors OnPopupGoLoaded but registers managed instances in m_windows and makes them current.
    /// On a null resource cb is likewise never called.
    /// </summary>
    private void OnWinGoLoaded<T>(AssetbundleAssets res, string assetName, LoadPopupComplete<T> cb, bool isManaged, bool isFore, bool showFx)
    {
        if (res == null)
        {
            RiDebug.LogError(string.Format("Unable to load {0}", assetName));
            return;
        }
                
        GameObject prefab = Instantiate(res.asset) as GameObject;
        if (null != prefab)
        {
            ApplyShader.ReassignShader(prefab);

            if (isManaged)
            {
                // Unmanaged windows are untracked, so CloseWindow returns false for them and
                // IsShowing does not count them.
                m_windows.Add(prefab);
                m_currentWindow = prefab;
            }
            prefab.transform.SetParent(
                isFore ? MainUiManager.Instance.UiPopupCanvas : MainUiManager.Instance.UiCanvas,
                false
                );
            prefab.transform.SetAsLastSibling();
            if (cb != null)
            {
                cb.Invoke(prefab.GetComponent<T>());
            }
        }
        else
        {
            RiDebug.LogError(string.Format("Unable to instantiate object : {0}", assetName));
        }
    }

    /// <summary>
    /// Unlike the popup loader, this defaults to the fore canvas. A built-in load uses
    /// ResourceManager.Load with no bundle name.
    /// </summary>
    public void LoadFromResThenShowWindowAsync<T>(string name, LoadPopupComplete<T> cb, string assetBundleName = "ui_prefabs", bool isManaged = true, bool isFore = true, bool showFx = false, bool isBuiltIn = false)
    {
        if (isBuiltIn == false)
        {
            ELNONEX.Utils.Services.Get<ResourceManager>().LoadBundleAssetAsync(name, assetBundleName, delegate(AssetbundleAssets res, string assetName, object userData) {
                OnWinGoLoaded(res, assetName, cb, isManaged, isFore, showFx);
            });
        }
        else
        {
            AssetbundleAssets ab = new AssetbundleAssets();
            ab.asset = ELNONEX.Utils.Services.Get<ResourceManager>().Load(name, null);
            OnWinGoLoaded(ab, name, cb, isManaged, isFore, showFx);
        }
    }
    
    /// <summary>
    /// Writes to the shared Instance rather than to this object. Any state other than LobbyState
    /// clears the flag.
    /// </summary>
    public void checkCurrentState(GameState state)
    {
        if (state is LobbyState)
        {
            Instance.OnLobby = true;
        }
        else
        {
            Instance.OnLobby = false;
        }
    }

    /// <summary>
    /// Only logs a warning when the canvas camera has no MotionBlur component.
    /// </summary>
    public void EnableMotionBlur(bool p_enable)
    {
        var mb = m_canvasCam.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>();
        if (null != mb)
        {
            mb.enabled = p_enable;
        }
        else
        {
            RiDebug.LogWarning("No motion blur supportted");
        }
    }

    /// <summary>
    /// Loads a new profile window on every call, with no check for one already open.
    /// </summary>
    public void ShowPlayerProfile(GetProfile.ProfileDataRoot profileData, System.Action onBackButtonCallback = null)
    {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<ProfileUI>(
            "Assets/Bundles/UIPrefabs/converted/ProfileUI.prefab",
            p_popup =>
            {
                p_popup.Init(profileData, onBackButtonCallback);
            }, "ui_profile");
    }

    /// <summary>
    /// Nothing opens when the stored data is null or empty, even if a non-empty argument is passed.
    /// The window's Init still receives the argument, not the stored data.
    /// </summary>
    public void ShowAnnouncement(ELNONEX.HTTPRequests.AnnouncementRequest.AnnouncementData announcementData, System.Action onBackButtonCallback = null)
    {
        if (m_announcementData == null || m_announcementData.IsEmptyAnnouncementData())
        {
            return;
        }

        // Instantiate appends "(Clone)", and only the top window is checked, so a second
        // announcement can open when another window sits above the first.
        if (GetCurrentWindowName().Contains("AnnouncementUI(Clone)"))
        {
            return;
        }

        PopupManager.Instance.LoadFromResThenShowWindowAsync<AnnouncementUi>(
            "Assets/Bundles/UIPrefabs/converted/AnnouncementUI.prefab",
            p_popup =>
            {
                p_popup.Init(announcementData, onBackButtonCallback); 

            }, "ui_announcement");
    }

    public void ShowAnnouncement(System.Action onBackButtonCallback = null)
    {
        ShowAnnouncement(m_announcementData, onBackButtonCallback);
    }

    /// <summary>
    /// Same duplicate guard as ShowAnnouncement: skipped only while the invite window is the top
    /// window.
    /// </summary>
    public void ShowJoinFBGroupPopup(System.Action onBackButtonCallback = null)
    {
        if (GetCurrentWindowName().Contains("FBInvitePopup(Clone)"))
        {
            return;
        }

        PopupManager.Instance.LoadFromResThenShowWindowAsync<InviteFBUI>(
            "Assets/Bundles/UIPrefabs/converted/FBInvitePopup.prefab",
            p_popup =>
            {
                p_popup.Init(onBackButtonCallback);

            }, "ui_invitefb");
    }

    /// <summary>
    /// Queues each item with SetReward and then calls ShowNextReward once. An empty list still
    /// calls ShowNextReward. On close, the caller's callback sees the window before CloseWindow
    /// destroys it.
    /// </summary>
    public void ShowRewardUI(List<GameInventoryServices.InventoryDataRoot> inventoryDatas, System.Action<GameObject> onCloseCallback = null, bool isFore = true)
    {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<RewardUI>(
            "Assets/Bundles/UIPrefabs/converted/RewardUI.prefab",
            popup =>
            {
                for (int i = 0; i < inventoryDatas.Count; ++i)
                {
                    popup.SetReward(inventoryDatas[i]);
                }
                popup.ShowNextReward();
                popup.SetCloseCallBack(
                    () =>
                    {
                        if (onCloseCallback != null)
                        {
                            onCloseCallback(popup.gameObject);
                        }
                        CloseWindow(popup.gameObject);
                    }
                );
            }, "ui_prefabs", true, isFore);
    }

    /// <summary>
    /// Shows one hard-currency reward of billAmount in the RewardUI; the RewardUI has no icon,
    /// medal, title or body fields, so those are not shown. onCloseCallback gets the window as it
    /// closes.
    /// </summary>
    public void ShowRewardUI(string iconName, AchievementListRequest.TrainingMedal medal, int billAmount, bool showMedal, string title, string body, System.Action<GameObject> onCloseCallback)
    {
        // Only billAmount reaches the reward, as a single hard_currency item shown on the fore
        // canvas by default.
        GameInventoryServices.InventoryDataRoot data = new GameInventoryServices.InventoryDataRoot();
        data.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
        data.CurrencyData = new GameInventoryServices.CurrencyData();
        data.CurrencyData.CurrencyType = "hard_currency";
        data.CurrencyData.Amount = billAmount;
        ShowRewardUI(new List<GameInventoryServices.InventoryDataRoot>() { data }, onCloseCallback);
    }

    /// <summary>
    /// Returns after logging when the sku has no car data. Once the window loads, the car is looked
    /// up again, and its car_id selects the CarResSettings entry whose id is sent with the unlock
    /// event.
    /// </summary>
    public void ShowTournemanetCarReward(string carSkuName)
    {
        GarageService gs = ELNONEX.Utils.Services.Get<GarageService>();
        SingleCarDataRoot carDataRoot = gs.GetCarInfoBySku(carSkuName);
        
        if (carDataRoot == null)
        {
            RiDebug.LogErrorFormat("can get the car data, sku name = {0}", carSkuName);
            return;
        }

        PopupManager.Instance.LoadFromResThenShowWindowAsync<RewardUI>(
            "Assets/Bundles/UIPrefabs/converted/RewardUI.prefab",
            popup =>
            {
                var carResSettings = ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CarResSettings>();
                carDataRoot = gs.GetCarInfoBySku(carSkuName);
                var carSetting = carResSettings.GetSetting(carDataRoot.data.car_id);

                GameInventoryServices.InventoryDataRoot data = new GameInventoryServices.InventoryDataRoot();
                data.InventoryType = GameInventoryServices.InventoryTypeEnum.SKIN;
                data.Sku = carSkuName;

                popup.SetReward(data);
                popup.ShowNextReward();
                popup.SetCloseCallBack(
                    () =>
                    {
                        CloseWindow(popup.gameObject);
                        // The event follows CloseWindow, so its handlers run once the reward
                        // window has been taken off m_windows.
                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.TOURNEMANT_UP_RANK_UNLOCK_NEW_CAR, carSetting.id);
                    }
                );

            }, "ui_prefabs");
    }

    /// <summary>
    /// Same flow as the list form of ShowRewardUI, with one item and a callback that takes no
    /// arguments.
    /// </summary>
    public void ShowRewardUIWithType(GameInventoryServices.InventoryDataRoot inventoryData, System.Action onCloseCallback = null)
    {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<RewardUI>(
            "Assets/Bundles/UIPrefabs/converted/RewardUI.prefab",
            popup =>
            {
                popup.SetReward(inventoryData);
                popup.ShowNextReward();
                popup.SetCloseCallBack(
                    () =>
                    {
                        if (onCloseCallback != null)
                        {
                            onCloseCallback();
                        }
                        CloseWindow(popup.gameObject);
                    }
                );
            }, "ui_prefabs");
    }

    /// <summary>
    /// The callback and the close run at once, and the completion event is scheduled for
    /// afterwards.
    /// </summary>
    public void ShowAchievementRewardUI(GameInventoryServices.InventoryDataRoot inventoryData, System.Action<GameObject> onCloseCallback = null)
    {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<RewardUI>(
            "Assets/Bundles/UIPrefabs/converted/RewardUI.prefab",
            popup =>
            {
                popup.SetReward(inventoryData);
                popup.ShowNextReward();
                popup.SetCloseCallBack(
                    () =>
                    {
                        if (onCloseCallback != null)
                        {
                            onCloseCallback(popup.gameObject);
                        }
                        CloseWindow(popup.gameObject);
                        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(0.2f, (a) =>
                        {
                            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.CLAIM_FAME_REWARD_COMPLETE);
                        });//延迟发送event,需要让前面的玩家经验先更新后之后，才能发的event
                    }
                );
            }, "ui_prefabs");
    }

    /// <summary>
    /// Shows the parts-currency amount tied to the event's gift id. On close the events timer is
    /// set active, then 0.2 seconds later set inactive again and the first car reward opened.
    /// </summary>
    public void ShowEventsFinishRewardUI(EventFinishPlayerReward eventEndReward)
    {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<RewardUI>(
            "Assets/Bundles/UIPrefabs/converted/RewardUI.prefab",
            popup =>
            {
                GameInventoryServices.InventoryDataRoot partsData = new GameInventoryServices.InventoryDataRoot();
                partsData.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
                partsData.CurrencyData = new GameInventoryServices.CurrencyData();
                partsData.CurrencyData.CurrencyType = "parts_currency"; 
                partsData.CurrencyData.Amount = eventEndReward.rewardData.PartsRewardNum;

                popup.SetReward(partsData);
                popup.SetGiftId(eventEndReward.giftId);
                popup.ShowNextReward();

                popup.SetCloseCallBack(
                    () =>
                    {
                        CloseWindow(popup.gameObject);
                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.SET_EVENTS_TIMER_ACT, true);
                        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(0.2f, (a) =>
                        {
                            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.SET_EVENTS_TIMER_ACT, false);

                            // Needs at least one car reward, since an empty CarRewards throws an
                            // out-of-range exception inside this timer callback.
                            ShowTournemanetCarReward(eventEndReward.rewardData.CarRewards[0].SkuName);
                        });
                    }
                );
            }, "ui_prefabs");
    }

    /// <summary>
    /// The empty callback leaves the debug window as it loaded, from the "debug" bundle.
    /// </summary>
    public void ShowPvpDebugUI()
    {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<PvpDebugUI>(
            "Assets/Bundles/UIPrefabs/Popup/Pvp_DebugUI.prefab",
            p_popup =>
            {
            }, "debug");
    }

    /// <summary>
    /// The tiers and cb go straight to RankedTierUpAnim.StartPlay once the prefab has loaded.
    /// </summary>
    public void ShowRankedTierUpAnim(int oriTer, int targetTier ,Action cb = null)
    {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<RankedTierUpAnim>(
            "Assets/Bundles/UIPrefabs/converted/Rank_Results_UI.prefab",
            p_popup =>
            {
                p_popup.StartPlay(oriTer, targetTier, cb);
            },"ui_tournamenttierup");
    }

    /// <summary>
    /// This and ShowRankedPlayRulesInfoPopup use the same RankedInfoPopup component on two
    /// different prefabs.
    /// </summary>
    public void ShowRankedInfoPopup()
    {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<RankedInfoPopup>(
            "Assets/Bundles/UIPrefabs/Popup/RankInfoPopup.prefab",
            p_popup =>
            {
            },"ui_tournament");
    }

    public void ShowRankedPlayRulesInfoPopup()
    {
        PopupManager.Instance.LoadFromResThenShowWindowAsync<RankedInfoPopup>(
            "Assets/Bundles/UIPrefabs/Popup/RankedPlayRulesInfoPopup.prefab",
            p_popup =>
            {
            }, "ui_tournament");
    }

    /// <summary>
    /// The previous message is destroyed directly rather than via CloseWindow, so its m_windows
    /// entry remains and compares equal to null after destruction. CloseWindowByName's backward
    /// scan removes such entries.
    /// </summary>
    public void ShowStatusMessagePopup(string message)
    {
        if(CurrentStatusMessagePopup != null)
        {
            Destroy(CurrentStatusMessagePopup);
        }

        PopupManager.Instance.LoadFromResThenShowWindowAsync<StatusNotifMessage>(
            "Assets/Bundles/UIPrefabs/Popup/StatusNotifMessage.prefab",
            p_popup =>
            {
                CurrentStatusMessagePopup = p_popup.gameObject;
                p_popup.SetData(message);
            }, "ui_statusnotifmessage");
    }

    /// <summary>
    /// Under Unity's null comparison a destroyed page counts as null, so this returns null rather
    /// than the dead reference.
    /// </summary>
    public GameObject GetCurrentBasePage()
    {
        if (null != m_currentBasePage)
        {
            return m_currentBasePage;
        }
        return null;
    }

    public string GetCurrentBasePageName()
    {
        if (null != m_currentBasePage)
        {
            return m_currentBasePage.name;
        }
        return string.Empty;
    }
    /// <summary>
    /// Requires an exact name such as "GaragePage(Clone)", unlike the substring match used by the
    /// base-page loaders.
    /// </summary>
    public GameObject GetPageByName(string pageName)
    {
        for (int i = 0; i < m_basePages.Count; ++i)
        {
            if (m_basePages[i].name == pageName)
            {
                return m_basePages[i];
            }
        }
        return null;
    }
    public void DisableCurrentBasePage()
    {
        if (null != m_currentBasePage)
        {
            m_currentBasePage.SetActive(false);
        }
    }
    /// <summary>
    /// Hides every base page but keeps them loaded and leaves the current page reference unchanged.
    /// </summary>
    public void DisableAllPage()
    {
        for (int i = 0; i < m_basePages.Count; ++i)
        {
            m_basePages[i].SetActive(false);
        }
    }

    public void EnableCurrentBasePage()
    {
        if (null != m_currentBasePage)
        {
            m_currentBasePage.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys every base page and empties the list. The current page is destroyed as well in case
    /// it was never registered, and InGarage becomes false. GC.Collect then forces a managed
    /// collection.
    /// </summary>
    public void DestroyAllBasePage()
    {
        for (int i = 0; i < m_basePages.Count; ++i)
        {
            if (null != m_basePages[i])
            {
                Destroy(m_basePages[i]);
                m_basePages[i] = null;
            }
        }
        m_basePages.Clear();

        if (null != m_currentBasePage)
        {
            Destroy(m_currentBasePage);
            m_currentBasePage = null;
            UpdateInGarageBoolean();
        }

        System.GC.Collect();
    }

    /// <summary>
    /// Any existing loading window is closed by exact name before the new one loads, which keeps at
    /// most one of the loading windows opened here.
    /// </summary>
    public void ShowLogoLoadingUI(LoadPopupComplete<LogoLoadingUi> callback)
    {
        CloseLoadingUI();
        LoadFromResThenShowWindowAsync<LogoLoadingUi>(
            "Assets/Bundles/UIPrefabs/Popup/LogoLoadingUi.prefab",
            callback,
            "ui_logoloading");
    }

    public void CloseLoadingUI()
    {
        CloseWindowByName("LogoLoadingUi(Clone)");
    }

    public bool IsCurrentWindowLoadingUI()
    {
        // A substring test, so it also matches when the loading window is not managed under the
        // exact clone name.
        return GetCurrentWindowName().Contains("LogoLoadingUi");
    }

    public GameObject GetCurrentPopup()
    {
        if (null != m_currentPopup)
        {
            return m_currentPopup;
        }
        return null;
    }

    public string GetCurrentPopupName()
    {
        if (null != m_currentPopup)
        {
            return m_currentPopup.name;
        }
        return string.Empty;
    }
    /// <summary>
    /// Exact name match that skips null or destroyed entries.
    /// </summary>
    public GameObject GetPopupGoByName(string p_name)
    {
        for (int i = 0; i < m_popups.Count; ++i)
        {
            if (null != m_popups[i] && m_popups[i].name == p_name)
            {
                return m_popups[i];
            }
        }
        return null;
    }
    public void DisableAllPopup()
    {
        for (int i = 0; i < m_popups.Count; ++i)
        {
            m_popups[i].SetActive(false);
        }
    }
    /// <summary>
    /// Disables every popup whose name contains the text, not just the first one.
    /// </summary>
    public void DisablePopupByName(string name)
    {
        for (int i = 0; i < m_popups.Count; ++i)
        {
            if (m_popups[i].name.Contains(name))
            {
                m_popups[i].SetActive(false);
            }
        }
    }

    public void EnablePopupByName(string name, bool p_showFx = false)
    {
        for (int i = 0; i < m_popups.Count; ++i)
        {
            if (m_popups[i].name.Contains(name))
            {
                m_popups[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Only managed popups are destroyed. m_currentPopup is left as it was, so a caller closing the
    /// current popup directly keeps a reference to a destroyed object. CloseCurrentPopup avoids
    /// this.
    /// </summary>
    public bool ClosePopup(GameObject p_popupGo)
    {
        if (m_popups.Contains(p_popupGo) == true)
        {
            m_popups.Remove(p_popupGo);
            Destroy(p_popupGo);
            System.GC.Collect();
            return true;
        }

        return false;
    }

    /// <summary>
    /// A managed window takes precedence over popups. After a popup closes, the current popup
    /// becomes the most recently added popup still tracked in m_popups, or null if none remain.
    /// </summary>
    public void CloseCurrentPopup()
    {
        if (null != m_currentWindow)
        {
            CloseWindow(m_currentWindow);
        }
        else if (null != m_currentPopup)
        {
            ClosePopup(m_currentPopup);
            m_currentPopup = m_popups.Count > 0 ? m_popups[m_popups.Count - 1] : null;
        }
    }
    /// <summary>
    /// Closes only the first exact match, and m_currentPopup is not updated when that match was
    /// current.
    /// </summary>
    public void ClosePopupByName(string p_name)
    {
        GameObject targetPopup = null;
        for (int i = 0; i < m_popups.Count; ++i)
        {
            if (m_popups[i] != null && m_popups[i].name == p_name)
            {
                targetPopup = m_popups[i];
                break;
            }
        }

        if (null != targetPopup)
        {
            ClosePopup(targetPopup);
        }
    }

    /// <summary>
    /// Destroys each tracked popup and then the current one, in case it was never tracked, and then
    /// forces a managed collection.
    /// </summary>
    public void DestroyAllPopups()
    {
        for (int i = 0; i < m_popups.Count; ++i)
        {
            if (null != m_popups[i])
            {
                Destroy(m_popups[i]);
                m_popups[i] = null;
            }
        }
        m_popups.Clear();

        if (null != m_currentPopup)
        {
            Destroy(m_currentPopup);
            m_currentPopup = null;
        }

        System.GC.Collect();
    }

    public string GetCurrentWindowName()
    {
        if (null != m_currentWindow)
        {
            return m_currentWindow.name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Counts only managed windows, since unmanaged ones never set m_currentWindow.
    /// </summary>
    public bool IsShowing()
    {
        return m_currentWindow != null;
    }

    public bool HasWindow(string p_name)
    {
        for (int i = 0; i < m_windows.Count; ++i)
        {
            if (null != m_windows[i] && p_name == m_windows[i].name)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Any managed window can be closed, not just the top one, and the current window always
    /// becomes the last remaining entry. For example, closing B from [A,B,C] leaves C current, and
    /// closing C next leaves A current. Null or untracked windows return false.
    /// </summary>
    public bool CloseWindow(GameObject p_windowGo)
    {
        if (null == p_windowGo)
        {
            return false;
        }

        if (m_windows.Contains(p_windowGo) == true)
        {
            m_windows.Remove(p_windowGo);
            // Logs the text of a dialogue as it closes.
            if (p_windowGo.GetComponent<DialoguePopup>())
            {
                RiDebug.LogWarning("Close Dialogue title = " + p_windowGo.GetComponent<DialoguePopup>().GetTitleText());
                RiDebug.LogWarning("Close Dialogue description = " + p_windowGo.GetComponent<DialoguePopup>().GetBodyText());
            }
            Destroy(p_windowGo);
            if (m_windows.Count > 0)
            {
                m_currentWindow = m_windows[m_windows.Count - 1];
            }
            else
            {
                m_currentWindow = null;
            }
            System.GC.Collect();
            return true;
        }

        return false;
    }
    /// <summary>
    /// Scans from the top of the stack down, removes null or destroyed entries passed on the way,
    /// and closes only the topmost window with that exact name. Any exception is logged by its
    /// message only.
    /// </summary>
    public void CloseWindowByName(string p_name)
    {
        try
        {
            GameObject goCloseWindow = null;
            for (int i = m_windows.Count - 1; i >= 0; i--)
            {
                goCloseWindow = m_windows[i];
                if (goCloseWindow == null)
                {
                    m_windows.RemoveAt(i);
                }
                else if (goCloseWindow.name == p_name)
                {
                    CloseWindow(goCloseWindow);

                    return;
                }
            }
        }
        catch (System.Exception error)
        {
            RiDebug.LogError(error.Message);
        }
    }
    /// <summary>
    /// Empties the window stack, destroys the current window in case it was not in the list, and
    /// leaves no window current.
    /// </summary>
    public void DestroyAllWindows()
    {
        for (int i = 0; i < m_windows.Count; ++i)
        {
            if (null != m_windows[i])
            {
                Destroy(m_windows[i]);
                m_windows[i] = null;
            }
        }
        m_windows.Clear();
        if (null != m_currentWindow)
        {
            Destroy(m_currentWindow);
            m_currentWindow = null;
        }

        System.GC.Collect();
    }
    public GameObject GetWindow(string p_name)
    {
        for (int i = 0; i < m_windows.Count; ++i)
        {
            if (null != m_windows[i] && p_name == m_windows[i].name)
            {
                return m_windows[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The synchronous variant of LoadFromResThenShowWindowAsync: the window is managed, on the fore
    /// canvas, and returned (or null after logging) once the callback has run. The load does not
    /// wait, so the spinner, show-now and full-screen flags change nothing here.
    /// </summary>
    public GameObject LoadFromResThenShowWindow<T>(string p_name, LoadPopupComplete<T> p_cb = null, bool p_showFx = false, string p_assetBundleName = "ui_prefabs", bool IsShowSpinner = true, bool showWindowNow = true, bool IsFullScreenWindow = false)
    {
        // A synchronous load from the named bundle, so the window exists and the callback has run
        // before this returns.
        UnityEngine.Object unityObject = ELNONEX.Utils.Services.Get<ResourceManager>().Load(p_name, p_assetBundleName);

        if (null != unityObject)
        {
            GameObject prefab = Instantiate(unityObject) as GameObject;
            if (null != prefab)
            {
                ApplyShader.ReassignShader(prefab);

                m_windows.Add(prefab);
                m_currentWindow = prefab;

                // Always the fore canvas, whatever the caller asks for.
                prefab.transform.SetParent(MainUiManager.Instance.UiPopupCanvas, false);
                prefab.transform.SetAsLastSibling();

                if (p_cb != null)
                {
                    p_cb(prefab.GetComponent<T>());
                }

                return prefab;
            }
            else
            {
                RiDebug.LogError(string.Format("Unable to instantiate object : {0}", p_name));
            }
        }
        else
        {
            RiDebug.LogError(string.Format("Unable to load {0}", p_name));
        }
        return null;
    }

    /// <summary>
    /// The synchronous variant of LoadFromResThenShowBasePageAsync, reusing a loaded page the same
    /// way. Returns the page, or null when it could not be loaded.
    /// </summary>
    public GameObject LoadFromResThenShowBasePage<T>(string path, string p_name, LoadPopupComplete<T> p_cb = null, bool p_defaultEnable = true, bool p_defaultActive = false)
    {
        string[] nameSplit = p_name.Split('/');
        for (int i = 0; i < m_basePages.Count; ++i)
        {
            if (m_basePages[i].name.Contains(nameSplit[nameSplit.Length - 1]))
            {
                // A loaded page is reused at once, before this returns.
                LoadFromResThenShowBasePageAsync<T>(path, p_name, p_cb, p_defaultEnable, p_defaultActive);
                return m_currentBasePage;
            }
        }

        // The callback sets page, and because onAsyncResourceLoaded is called directly below, page
        // is already set when it is returned.
        GameObject page = null;
        LoadPopupData data = new LoadPopupData();
        data.defaultActive = p_defaultActive;
        data.defaultEnable = p_defaultEnable;
        data.callback = (go) =>
        {
            page = go;
            if (p_cb != null)
            {
                p_cb(go != null ? go.GetComponent<T>() : default(T));
            }
        };

        AssetbundleAssets ab = new AssetbundleAssets();
        ab.asset = ELNONEX.Utils.Services.Get<ResourceManager>().Load(path, "ui_prefabs");
        // A failed load is passed as null so that onAsyncResourceLoaded takes its failure branch
        // and the callback receives default(T).
        onAsyncResourceLoaded(ab.asset != null ? ab : null, path, data);
        return page;
    }

    /// <summary>
    /// A dialogue box of the same prefab already on top is kept and a request that is not forced is
    /// dropped (null is returned); otherwise the box opens as a window over it.
    /// </summary>
    public GameObject LoadDialogBox(LoadPopupComplete<DialogueBoxUI> p_cb, bool forceToLoad = false)
    {
        return LoadDialogWindow("Assets/Bundles/UIPrefabs/Popup/DialogueBoxUI.prefab", p_cb, forceToLoad);
    }

    public GameObject LoadDialogTwoButtonBox(LoadPopupComplete<TwoBtnDialoguePopup> p_cb, bool forceToLoad = false)
    {
        return LoadDialogWindow("Assets/Bundles/UIPrefabs/Popup/TwoBtnDialoguePopup.prefab", p_cb, forceToLoad);
    }

    /// <summary>
    /// For example, "…/DialogueBoxUI.prefab" reduces to "DialogueBoxUI", which is a substring of
    /// the top window's "DialogueBoxUI(Clone)". In that case the callback is not called. Loaded
    /// windows come from the default "ui_prefabs" bundle.
    /// </summary>
    GameObject LoadDialogWindow<T>(string p_name, LoadPopupComplete<T> p_cb, bool forceToLoad)
    {
        MainUiManager.Instance.ActiveEventSystem();
        if (!forceToLoad && GetCurrentWindowName().Contains(System.IO.Path.GetFileNameWithoutExtension(p_name)))
        {
            return null;
        }
        return LoadFromResThenShowWindow<T>(p_name, p_cb);
    }

    /// <summary>
    /// Forced, so the warning opens even when the same warning is already the top window.
    /// </summary>
    public void LoadNoEmptyGarageSlotWarnUi(LoadPopupComplete<TwoBtnDialoguePopup> p_cb)
    {
        LoadDialogWindow("Assets/Bundles/UIPrefabs/Popup/NoEmptyGarageSlotWarnUi.prefab", p_cb, true);
    }

    /// <summary>
    /// Returns false when the local player holds at least p_cost bills. Otherwise onShow runs, a
    /// two-button dialogue tells the shortfall (its buy button opens the hard-currency shop),
    /// onClose runs when either button closes it, and true is returned.
    /// </summary>
    public bool ShowNotEnoughBillsDialogBox(int p_cost, System.Action onShow = null, System.Action<GameObject> onClose = null)
    {
        // The balance is read once, and the shortfall uses that value. For example, a cost of 100
        // against 40 bills shows "60".
        int curBills = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().Bill;
        if (curBills >= p_cost)
        {
            return false;
        }

        if (onShow != null)
        {
            onShow();
        }

        // Forced, so an existing two-button dialogue on top does not suppress this one. The
        // synchronous load runs the callback before true is returned.
        LoadDialogTwoButtonBox(delegate(TwoBtnDialoguePopup p_popup)
            {
                string currencyText = LocalizationManager.Localize((int)TextID.Amount_HardCurrency);
                p_popup.SetTitleText(string.Format(LocalizationManager.Localize((int)TextID.Window_notenoughCurrency_title), currencyText));
                p_popup.SetBodyText(string.Format(LocalizationManager.Localize((int)TextID.Window_notenoughCurrency_body), currencyText, (p_cost - curBills).ToString("N0")));
                p_popup.SetLeftBtnText(LocalizationManager.Localize((int)TextID.BtnCancel));
                p_popup.SetRightBtnText(LocalizationManager.Localize((int)TextID.BtnBuy));
                // Neither button callback calls CloseWindow itself, and both run onClose with the
                // dialogue's GameObject.
                p_popup.SetLeftBtnCb(delegate()
                    {
                        if (onClose != null)
                        {
                            onClose(p_popup.gameObject);
                        }
                    });
                p_popup.SetRightBtnCb(delegate()
                    {
                        if (onClose != null)
                        {
                            onClose(p_popup.gameObject);
                        }
                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.SHOW_SHOP_HARD_CURRENCY, null);
                    });
            }, true);
        return true;
    }

    /// <summary>
    /// The canvas camera's motion blur runs while a dialogue's showing effect plays, p_duration
    /// seconds.
    /// </summary>
    public void EnableShowingEffect(float p_duration)
    {
        EnableMotionBlur(true);
        // Each call schedules its own switch-off, so overlapping calls end early. A 1-second call
        // followed half a second later by another turns blur off at 1.0 s and again at 1.5 s.
        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(p_duration, (a) =>
        {
            EnableMotionBlur(false);
        });
    }

    /// <summary>
    /// A car won from the gacha flashes the garage screen.
    /// </summary>
    public void ShowGachaEffect()
    {
        ShowScreenFlash();
    }
}
