using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using elnonex.assets;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the bundle catalogue and keeps one bundle download running at a time; the last Awake sets
/// the static instance.
/// </summary>
public class BuildScenes : MonoBehaviour
{
    /// <summary>
    /// One catalogue entry, filled by OnS3Response from four lines: name, crc, md5 and hash.
    /// </summary>
    [Serializable]
    public class AssetBundleData
    {
        public string bundleName;
        public uint crc;
        public string md5;
        /// <summary>
        /// The scene list is never filled from the catalogue, so level lookups only find scenes
        /// added elsewhere.
        /// </summary>
        public List<String> scenes = new List<string>();
        public Hash128 hash = new Hash128();
    }

    // these scenes are built in and don't need to be loaded by asset bundles
    public string[] scenes;

    static BuildScenes m_instance = null;

    public static BuildScenes Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Static flags outlive scene reloads; Awake and OnRestart clear HasLoadedCatalog so a new
    /// instance can download again.
    /// </summary>
    public static bool HasLoadedCatalog = false;
    public static bool HasLoadedBundles = false;

    public delegate void OnAssetsBundleFinish();
    public OnAssetsBundleFinish OnAssetsBundleFinishCb;

    public static List<AssetBundleData> allAssetBundles = new List<AssetBundleData>();
    public static int individuallyBundleCount = 0;

    bool m_isDownloading = false;
    Coroutine coroutine2;
    Coroutine coroutine3;

    List<AssetBundleRequest> m_requests = new List<AssetBundleRequest>();
    Dictionary<string, AssetBundleRequest> m_loadingRequests = new Dictionary<string, AssetBundleRequest>();

    void CatalogReceived()
    {
        // Unity's overloaded equality is true after the object is destroyed, so a late callback
        // exits here instead of touching a dead component.
        if (this == null)
        {
            return;
        }

        // Unsubscribes first so a second catalogue delivery does not queue every bundle twice.
        OnCatalogReceived -= CatalogReceived;
        // Set before SetupBundle so CheckProcessingBundles can report completion once the queue
        // drains.
        HasLoadedBundles = true;
        SetupBundle();
        StartLoadBundle();
    }

    void CheckProcessingBundles()
    {
        // Fires only when the queue is empty after loading starts, so an empty catalogue never
        // raises the callback from here.
        if (m_requests.Count == 0 && HasLoadedBundles)
        {
            if (OnAssetsBundleFinishCb != null)
                OnAssetsBundleFinishCb();
        }
    }

    private void SafeWriteFile(string path, string contents)
    {
        try
        {
            File.WriteAllText(path, contents);
        }
        catch
        {
            RiDebug.LogError("could not save censor file at " + path);
        }
    }

    private string SafeReadFileText(string path)
    {
        try
        {
            return File.ReadAllText(path);
        }
        catch
        {
            RiDebug.LogError("could not read censor file at " + path);
        }

        return null;
    }

    public int GetRequestCount()
    {
        return m_requests.Count;
    }

    /// <summary>
    /// Bundles named "debug" or matching the individual patterns are skipped;
    /// individuallyBundleCount only rises and is reset only when a catalogue is parsed.
    /// </summary>
    public void SetupBundle()
    {
        // iterate through all the asset bundles that we have and queue them for loading
        for ( int i = 0; i < allAssetBundles.Count; ++i)
        {
            // skip the debug bundle because it's local
            if ( allAssetBundles[i].bundleName == "debug" )
            {
                continue;
            }
            
            // keep track of the individually loaded bundles
            if (allAssetBundles[i].bundleName.Contains("assets") || 
                allAssetBundles[i].bundleName.Contains("boost_trail") || 
                allAssetBundles[i].bundleName.Contains("arena2") || 
                allAssetBundles[i].bundleName.Contains("topper_"))
            {
                individuallyBundleCount++;
                continue;
            }

            // only build http bundle datas
            AssetBundleRequest bundleToLoad = new AssetBundleRequest();
            bundleToLoad.Initialize(allAssetBundles[i].bundleName);
            bundleToLoad.OnLoaded += BundleLoaded;
            m_requests.Add(bundleToLoad);
        }
    }

    /// <summary>
    /// Deduplicates concurrent loads by name: a second caller for the same bundle only adds its
    /// callback to the pending request.
    /// </summary>
    public void LoadBundle(string bundleName, AssetBundleRequest.BundleDelegate callback)
    {
        AssetBundleRequest loadRequest = null;
        if (m_loadingRequests.TryGetValue(bundleName, out loadRequest))
        {
            //Already loading
            loadRequest.OnLoaded += callback;
        }
        else
        {
            loadRequest = new AssetBundleRequest();
            loadRequest.Initialize(bundleName);
            loadRequest.LoadBundleAsync();
            // Subscribed before the caller's callback so the dictionary entry is gone by the time
            // the caller runs and can load the name again.
            loadRequest.OnLoaded += RemoveLoadingBundle;
            loadRequest.OnLoaded += callback;

            m_loadingRequests.Add(bundleName, loadRequest);
        }
    }

    void RemoveLoadingBundle(AssetBundleRequest bundle)
    {
        if (m_loadingRequests.ContainsKey(bundle.BundleName))
        {
            m_loadingRequests.Remove(bundle.BundleName);
        }
    }

    /// <summary>
    /// Only the head of the queue is started; BundleLoaded removes index 0 and starts the next, so
    /// the queue order is the load order.
    /// </summary>
    public void StartLoadBundle()
    {
        // Load local streaming asset bundles first
        m_requests.Sort((bundleA, bundleB) =>
        {
            // Compares B against A to sort descending, putting locally loading requests first;
            // List.Sort is not stable, so order among equals can change.
            return (bundleB.isLoadingLocally ? 1 : 0).CompareTo((bundleA.isLoadingLocally ? 1 : 0));
        });

        // The m_isDownloading check makes this loop start at most one request however many are
        // queued.
        for (int i = 0; i < m_requests.Count; ++i)
        {
            if (!m_isDownloading && m_requests.Count > 0)
            {
                m_isDownloading = true;
                AssetBundleRequest asset = m_requests[0];
                asset.LoadBundleAsync();
            }
        }
    }

    private void BundleLoaded(AssetBundleRequest request)
    {
        if (this == null)
        {
            return;
        }
        request.OnLoaded -= BundleLoaded;
        request.Destroy();

        // Assumes the finished request is the head of the queue; a request finishing out of order
        // would remove the wrong entry.
        m_requests.RemoveAt(0);
        m_isDownloading = false;

        if (m_requests.Count > 0)
        {
            m_isDownloading = true;
            // Load next asset bundle
            AssetBundleRequest asset = m_requests[0];
            // A head that is already loaded is finished at once by recursion, so a long run of
            // loaded bundles adds one stack frame each.
            if (asset.IsLoaded())
            {
                //Bundle loaded already
                BundleLoaded(asset);
                return;
            }
            else
            {
                asset.LoadBundleAsync();
            }
        }

        CheckProcessingBundles();
    }

    void OnDestroy()
    {
        if (coroutine2 != null)
        {
            StopCoroutine(coroutine2);
            coroutine2 = null;
        }

        if (coroutine3 != null)
        {
            StopCoroutine(coroutine3);
            coroutine3 = null;
        }

        // Only the current instance unsubscribes, so destroying an older duplicate leaves the live
        // handler attached.
        if (Instance == this)
            OnCatalogReceived -= CatalogReceived;
    }

    void Awake()
    {
        m_instance = this;

        HasLoadedCatalog = false;

        OnCatalogReceived += CatalogReceived;
    }

    public string GetSceneNameByID(int id)
    {
        if (scenes == null)
        {
            return String.Empty;
        }

        // No bounds check: an id outside the scenes array throws.
        return scenes[id];
    }

    public bool IsAssetBundleLevel(string name)
    {
        if (allAssetBundles == null)
        {
            return false;
        }

        foreach (AssetBundleData d in allAssetBundles)
        {
            foreach (string s in d.scenes)
            {
                // Substring match, so "level1" also matches "level10"; the first bundle in
                // catalogue order wins.
                if (s.Contains(name))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public string GetAssetBundleForLevel(string name)
    {
        if (allAssetBundles == null)
        {
            return String.Empty;
        }

        foreach (AssetBundleData d in allAssetBundles)
        {
            foreach (string s in d.scenes)
            {
                if (s.Contains(name))
                {
                    return d.bundleName;
                }
            }
        }
        return String.Empty;
    }

    /// <summary>
    /// Maps "&lt;prefix&gt;_..._scenes" to "&lt;prefix&gt;_shared" using the text before the first
    /// underscore, e.g. "city_night_scenes" gives "city_shared".
    /// </summary>
    public string GetSharedAssetBundleForLevel(string name)
    {
        string bundlename = GetAssetBundleForLevel(name);
        if (bundlename == String.Empty || !bundlename.Contains("_scenes"))
        {
            return String.Empty;
        }

        int index = bundlename.IndexOf('_');
        if (index < 0)
        {
            return String.Empty;
        }

        bundlename = bundlename.Substring(0, index) + "_shared";
        return bundlename;
    }

    AssetBundleData GetAssetBundleSceneData(string bundleName)
    {
        for (int i = 0; i < allAssetBundles.Count; i++)
        {
            if (allAssetBundles[i].bundleName == bundleName)
            {
                return allAssetBundles[i];
            }
        }
        return null;
    }

    public Hash128 GetBundleHash(string bundleName)
    {
        AssetBundleData data = GetAssetBundleSceneData(bundleName);

        if (data != null)
        {
            return data.hash;
        }

        // An unknown bundle gets a default all-zero hash, with no error logged unlike CRC and MD5.
        return new Hash128();
    }

    public uint GetBundleCRC(string bundleName)
    {
        AssetBundleData data = GetAssetBundleSceneData(bundleName);
        if (data != null)
        {
            return data.crc;
        }

        RiDebug.LogError("Assetbundle data for " + bundleName + " not found!");
        return 0;
    }

    public string GetBundleMD5(string bundleName)
    {
        AssetBundleData data = GetAssetBundleSceneData(bundleName);
        if (data != null)
        {
            return data.md5;
        }

        RiDebug.LogError("Assetbundle data for " + bundleName + " not found!");
        return null;
    }

    public int GetIndexOfLevel(string name)
    {
        if (scenes == null)
        {
            return -1;
        }

        for (int i = 0; i < scenes.Length; i++)
        {
            if (scenes[i] == name)
            {
                return i;
            }
        }
        return -1;
    }

    public void DownloadCatalog()
    {
        if (!HasLoadedCatalog)
        {
            coroutine2 = StartCoroutine(DownloadCatalogRoutine());
        }
    }

    public void OnRestart()
    {
        AssetBundleRequest.CancelAll();
        HasLoadedCatalog = false;
    }

    IEnumerator<float> DownloadCatalogRoutine()
    {
        Debug.Log("Start loading bundle catalog");

        string url = BundlesCommon.GetCatalogLocationForAssetBundles();

        RiDebug.LogFormat("grabbing catalog from url = '{0}'", url);

        WWW www = null;
        // Each attempt gets a longer stall timeout, capped at 60 seconds: attempt n waits
        // REQUEST_TIMEOUT_GET * n.
        for (int count = 1; count <= Services.Get<HttpRequestManager>().MAX_RETRY_COUNT; ++count)
        {
            www = new WWW(url);

            float timeout = Mathf.Min(60f, HttpRequestManager.REQUEST_TIMEOUT_GET * count);

            float timeLastProgressed = Time.realtimeSinceStartup;
            float uploadProgress = 0f;
            float downloadProgress = 0f;

            while (www != null && !www.isDone)
            {
                // The timer restarts on any change of upload or download progress, so a slow but
                // moving transfer never times out.
                if (uploadProgress != www.uploadProgress || downloadProgress != www.progress)
                {
                    timeLastProgressed = Time.realtimeSinceStartup;
                    downloadProgress = www.progress;
                    uploadProgress = www.uploadProgress;
                }

                if (Time.realtimeSinceStartup - timeLastProgressed > timeout)
                {
                    Debug.LogError("Catalog timed out (" + count + ")");
                    www.Dispose();
                    www = null;
                }
                // Yields once per frame; the value is a frame wait, not a delay.
                yield return 0f;
            }

            if (www == null)
            {
                // A timed out request retries at once with no backoff.
                continue;
            }

            if (www.error != null && www.error != "")
            {
                bool retryImmediately = false;
                // attempt to refire if we have error that can be recovered in case of one of the device having DNS cache or NAT problem, this error might be given by either iOS or Android
                if (www.error.Contains("Couldn't resolve host") ||
                    www.error.Contains("403") ||  // This is more than likely an NAT issue, let retry right away instead of waiting for another 5 seconds
                    www.error.Contains("404"))  // Not likely to recover but just in case this was a CDN issue
                {
                    retryImmediately = true;
                }

                RiDebug.LogError("Catalog returned error: " + www.error + " url'" + url + "'");
                Services.Get<EventManager>().SendEvent(EGameEvents.Catalog, "Catalog" , false);
                ELNONEX.Countly.CountlyNative.SendException(string.Format("[DownloadCatalogRoutine] Catalog Returned Error, \nUrl:{0}, \nError:{1}, \n\nStackTrace:{2}", url, www.error, Environment.StackTrace));

                www.Dispose();
                www = null;

                // DNS, 403 and 404 errors go straight on to the next attempt.
                if (retryImmediately)
                {
                    // Retry right away
                    continue;
                }
            }
            else if ( www.isDone )
            {
                // all done we can pass this now
                break;
            }
        }

        // Logged on every exit, including when every attempt failed and www is null.
        RiDebug.Log("Bundle catalog loaded");

        if (www != null)
        {
            // OnS3Response sets HasLoadedCatalog and raises OnCatalogReceived itself, so the check
            // right after is already false.
            OnS3Response(www.text);
            if (!HasLoadedCatalog)
            {
                HasLoadedCatalog = true;

                // there are currently two things that catalog received onCatalogReceived() is doing
                // 1. prepping the game to load asset bundles
                // 2. queueing the menu tree to be loaded
                // so if we didn't receive another catalog (perhaps it was full of bs data), then we want to deal with the situation in a more graceful way 
                // instead of crashing the app by having an empty feather collection
                if (OnCatalogReceived != null)
                    OnCatalogReceived();
            }
            www.Dispose();
            yield break;
        }
    }

    /// <summary>
    /// Parses repeating groups of four lines, "[name]", CRC, MD5 and Hash128; lines outside a "["
    /// header are skipped until the next one.
    /// </summary>
    static void OnS3Response(string data)
    {
        string[] lines = data.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        CatalogLineType currentTask = CatalogLineType.Header;
        allAssetBundles.Clear();
        individuallyBundleCount = 0;
        AssetBundleData current = null;
        for (int i = 0; i < lines.Length; ++i)
        {
            switch (currentTask)
            {
                case CatalogLineType.Header:
                    if (lines[i].StartsWith("["))
                    {
                        currentTask = CatalogLineType.Crc;
                        // Strips the first and last character, assuming the header is closed with
                        // "]"; a trailing "\r" left after splitting would be removed instead.
                        string bundleName = lines[i].Substring(1, lines[i].Length - 2);
                        current = new AssetBundleData();
                        if (current != null)
                        {
                            current.bundleName = bundleName;
                            current.crc = 0;
                            current.hash = new Hash128();
                            allAssetBundles.Add(current);
                        }
                    }
                    break;
                case CatalogLineType.Crc:
                    currentTask = CatalogLineType.MD5;
                    // A CRC that fails to parse is stored as 0 and the parser still moves on to
                    // the MD5 line.
                    if (current != null && !uint.TryParse(lines[i], out current.crc))
                    {
                        RiDebug.LogError("Critical error in AssetBundles, TryParse failed the CRC conversion : " + current.bundleName);
                        current.crc = 0;
                    }
                    break;
                case CatalogLineType.MD5:
                    currentTask = CatalogLineType.Hash;
                    if (current != null)
                    {
                        current.md5 = lines[i];
                    }
                    break;
                case CatalogLineType.Hash:
                    currentTask = CatalogLineType.Header;
                    if ( current != null )
                    {
                        current.hash = Hash128.Parse(lines[i]);
                    }
                    break;
            }
        }

        if (!HasLoadedCatalog)
        {
            HasLoadedCatalog = true;

            // there are currently two things that catalog received onCatalogReceived() is doing
            // 1. prepping the game to load asset bundles
            // 2. queueing the menu tree to be loaded
            // so if we didn't receive another catalog (perhaps it was full of bs data), then we want to deal with the situation in a more graceful way 
            // instead of crashing the app by having an empty feather collection
            if (OnCatalogReceived != null)
                OnCatalogReceived();
        }
    }

    private enum CatalogLineType
    {
        Header,
        Crc,
        MD5,
        Hash
    }

    /// <summary>
    /// Static event; subscribers are held after their component is destroyed unless they
    /// unsubscribe.
    /// </summary>
    public static Action OnCatalogReceived;

    // This is the Bundle Target for the AssetBundle. 
    // WebPlayer and StandaloneLinux are not here as they are deprecated. 
    // This is not the same as buildTarget for BuildPipeline.BuildAssetBundle.
    [Flags]
    public enum Target
    {
        /// <summary>
        /// Flag values are powers of two so targets combine; All is the three platforms OR-ed,
        /// 1|2|4 = 7.
        /// </summary>
        None = 0, // Unspecified platform.
        Standalone = 1, // Standalone platform (Mac OS X /  Windows).
        iOS = 2,     // iOS platform.
        Android = 4,     // Android platform.
        All = 7      // Any target
    }

}
