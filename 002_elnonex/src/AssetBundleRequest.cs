using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using ELNONEX;
using elnonex.assets;
using System.Collections;
using ELNONEX.Collections;
using ELNONEX.Event;

/// <summary>
/// Manages Information associated with an individual Asset Bundle.
/// </summary>
public class AssetBundleRequest
{

    /// <summary>
    /// Gets or sets the name of the bundle.
    /// </summary>
    /// <value>The name of the bundle.</value>
    public string BundleName { get; private set; }

    /// <summary>
    /// Gets or sets the bundle.
    /// </summary>
    /// <value>The bundle.</value>
    public AssetBundle Bundle { get; private set; }

    /// <summary>
    /// Holds all bundles that have been loaded.
    /// </summary>
    public static Dictionary<string, AssetBundle> allLoadedBundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Holds all asset bundle requests currently made.
    /// </summary>
    public static List<AssetBundleRequest> allRequests = new List<AssetBundleRequest>();

    /// <summary>
    /// BundleDelegate used to respond to OnLoaded.
    /// </summary>
    /// <param name="request">Request.</param>
    public delegate void BundleDelegate(AssetBundleRequest request);

    /// <summary>
    /// void Delegate.
    /// </summary>
    public delegate void voidDelegate();

    /// <summary>
    /// The URL of the bundle.
    /// </summary>
    public string URL;

    /// <summary>
    /// The hash of the current bundle, for caching.
    /// </summary>
    public Hash128 bundleHash;

    /// <summary>
    /// Holds the CRC of the bundle.
    /// </summary>
    uint CRC;

    /// <summary>
    /// Holds the hash of the bundle.
    /// </summary>
    Hash128 Hash;

    /// <summary>
    /// Holds the bundle connection.
    /// </summary>
    WWW Connection;

    /// <summary>
    /// Holds whether an bundle should load all of it's contents.
    /// </summary>
    bool bLoadAll;

    /// <summary>
    /// A version to control loading.
    /// </summary>
    public static int Version = 3;

    /// <summary>
    /// The result stack.
    /// </summary>
    Stack<string> ToLoadObjects = new Stack<string>();

    /// <summary>
    /// The result stack for async loading.
    /// </summary>
    Stack<string> ToLoadObjectsAsync = new Stack<string>();

    /// <summary>
    /// OnLoaded response delegate.
    /// </summary>
    public event BundleDelegate OnLoaded;

    public bool isLoadingLocally;

    /// <summary>
    /// Holds the most recently started coroutine so Destroy can stop it; LoadBundleAsync replaces
    /// the SetURL handle.
    /// </summary>
    Coroutine coroutine1;


    /// <summary>
    /// Initializes a new instance of the <see cref="AssetBundleRequest"/> class.
    /// </summary>
    public AssetBundleRequest()
    {
        // Every instance registers itself here; Destroy and CancelAll remove it.
        allRequests.Add(this);
    }

    /// <summary>
    /// Destroy
    /// </summary>
    public void Destroy()
    {
        allRequests.Remove(this);

        if(Connection != null)
        {
            Connection.Dispose();
        }

        // Stops the coroutine so it no longer works on this request after Destroy.
        if(coroutine1 != null)
        {
            BuildScenes.Instance.StopCoroutine(coroutine1);
            coroutine1 = null;
        }
    }

    /// <summary>
    /// AssetBundle instance initialization
    /// </summary>
    public void Initialize(string bundleName)
    {

        // Only logs; the download itself still waits for the catalog before starting.
        if (!BuildScenes.HasLoadedCatalog)
        {
            RiDebug.LogError("Trying to load bundle " + bundleName + " when asset catalog hasn't been properly downloaded.");
        }

        BundleName = bundleName;

        AssetBundle loadedBundle;
        // Reuses a bundle another request already loaded under the same name.
        if(allLoadedBundles.TryGetValue(BundleName, out loadedBundle))
        {
            Bundle = loadedBundle;
        }

        // Both come from the catalog: Unity checks downloaded data against a nonzero CRC and
        // caches it under the hash.
        CRC = BuildScenes.Instance.GetBundleCRC(bundleName);
        Hash = BuildScenes.Instance.GetBundleHash(bundleName);

        bundleHash = BuildScenes.Instance.GetBundleHash(BundleName);

        // URL is filled in later by this coroutine; the loader waits until it is non-empty.
        coroutine1 = BuildScenes.Instance.StartCoroutine(SetURL());
    }


    /// <summary>
    /// Uses the streaming-assets copy only when the catalog has an MD5 for it, it is a streaming
    /// bundle, it reads without error and its MD5 matches; otherwise the remote location.
    /// </summary>
    IEnumerator<float> SetURL()
    {
        bool isFromStreamingAssets = false;

        string md5 = BuildScenes.Instance.GetBundleMD5(BundleName);
        if (md5 != null && BundlesCommon.isAStreamingBundle(BundleName))
        {
            var streamingUrl = BundlesCommon.GetStreamingAssetsUrl(BundleName);
            var streamingUrlConn = new WWW(streamingUrl);
            while (!streamingUrlConn.isDone)
            {
                yield return 0;
            }

            if (!string.IsNullOrEmpty(streamingUrlConn.error))
            {
                Debug.LogFormat("Loading {0} remotely because couldn't load file from streaming assets: '{1}'", BundleName, streamingUrl);
                URL = BundlesCommon.GetRemoteBundleLocation(BundleName);
            }
            else
            {
                var localMd5 = ToolKit.Md5FromBytes(streamingUrlConn.bytes);
                if (localMd5 == md5)
                {
                    URL = streamingUrl;
                    isFromStreamingAssets = true;
                }
                else
                {
                    Debug.LogFormat("Loading {0} remotely because of md5 mismatch got {1}, expected {2}", BundleName, localMd5, md5);
                    URL = BundlesCommon.GetRemoteBundleLocation(BundleName);

                }
            }
            streamingUrlConn.Dispose();
        }
        else
        {
            URL = BundlesCommon.GetRemoteBundleLocation(BundleName);
        }
        isLoadingLocally = Caching.IsVersionCached(URL, bundleHash) || URL.Contains("file://");

    }

    /// <summary>
    /// Gets the progress.
    /// </summary>
    /// <returns>The progress.</returns>
    public float GetProgress()
    {
        // 0 before a download starts, 1 once the bundle is present, otherwise the download's own
        // progress.
        if (Connection == null && Bundle == null)
            return 0.0f;

        if (Bundle != null)
            return 1.0f;

        return Connection.progress;
    }

    /// <summary>
    /// Cancels the bundle download.
    /// </summary>
    public void CancelDownload()
    {

        // Clearing the field makes GetProgress report 0 again until a bundle is set.
        if (Connection != null)
        {
            Connection.Dispose();
            Connection = null;
        }
    }

    /// <summary>
    /// Determines whether this instance is cached.
    /// </summary>
    public bool IsCached()
    {

        if (URL == string.Empty)
            return false;

        Hash128 Crc = BuildScenes.Instance.GetBundleHash(BundleName);
        return Caching.IsVersionCached(URL, Crc);

    }

    /// <summary>
    /// Determines whether this instance is loaded.
    /// </summary>
    /// <returns>The is loaded result.</returns>
    public bool IsLoaded()
    {
        if (Bundle != null)
            return true;

        AssetBundle loadedBundle;
        if(allLoadedBundles.TryGetValue(BundleName, out loadedBundle))
        {
            Bundle = loadedBundle;
        }

        return Bundle != null;
            
    }

    /// <summary>
    /// Coroutine result for bundle connection.
    /// </summary>
    public bool LoadBundleAsync()
    {

        // True means already loaded and nothing starts; false means loading began and OnLoaded
        // signals completion.
        if (!IsLoaded())
        {

            coroutine1 = BuildScenes.Instance.StartCoroutine(LoadFromCacheOrDownload());
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns -1 if starting the request throws, else 0.
    /// </summary>
    int TryStartLoading(Hash128 bundleHash)
    {
        try
        {
            Connection = WWW.LoadFromCacheOrDownload(URL, bundleHash, CRC);
        }
        catch
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Bundle Loading Method for Cache or Download.
    /// </summary>
    /// <returns>The from cache or download.</returns>
    IEnumerator<float> LoadFromCacheOrDownload()
    {
        // Yields one frame at a time until the catalog is loaded, the cache is ready and SetURL
        // has chosen a URL.
        if (!BuildScenes.HasLoadedCatalog)
            while (!BuildScenes.HasLoadedCatalog)
                yield return 0f;

        while (!Caching.ready)
        {
            yield return 0f;
        }
        while (string.IsNullOrEmpty(URL))
        {
            yield return 0f;
        }

        if (!IsLoaded())
        {
            if (Connection == null)
            {
                var stepId = TryStartLoading(bundleHash);
                if (stepId < 0) yield break;

                while (Connection != null && !Connection.isDone)
                {
                    // On error a new request replaces the connection and the loop waits on that
                    // one.
                    if (!string.IsNullOrEmpty(Connection.error))
                    {
                        stepId = TryStartLoading(bundleHash);
                    }

                    var tempProgress = 0f;
                    if(BuildScenes.allAssetBundles != null && BuildScenes.allAssetBundles.Count > 0)
                    {
                        // Overall progress across bundles, not this download: 6 loaded of 20
                        // bundles, 4 of them individually loaded, gives 6 / 16 = 0.375.
                        tempProgress = ((float)allLoadedBundles.Count / (float)(BuildScenes.allAssetBundles.Count - BuildScenes.individuallyBundleCount));
                    }

                    ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.TemporaryLoadingScreen, tempProgress);

                    if(!isLoadingLocally)
                    {
                        ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.LoadingScreenText, LocalizationManager.Localize("DOWNLOADING_YOUR_ASSETS"));
                    }
                    else
                    {
                        ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.LoadingScreenText, LocalizationManager.Localize("DECOMPRESSING_YOUR_ASSETS"));
                    }

                    yield return 0;
                }

            }

            else
            {
                RiDebug.LogWarning("AssetBundles: bundle is already loading.");
                while (Connection != null && !Connection.isDone)
                    yield return 0f;
            }

            if (Connection == null)
            {
                RiDebug.LogWarning("Downloading was cancelled " + URL);
                yield break;
            }

            // A failed download raises DownloadFailed with the bundle name and never raises
            // OnLoaded.
            if (!string.IsNullOrEmpty(Connection.error))
            {

                RiDebug.LogError("AssetBundle Error : " + Connection.error + " url='" + Connection.url + "'");

                ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.DownloadFailed, BundleName);

                yield break;
            }

        }

        if(LoadBundleData())
        {
            if(OnLoaded != null)
            {
                OnLoaded(this);
            }
        }
        else
        {
            Debug.LogError(BundleName + " : LoadBundleData fail.");
        }

    }

    /// <summary>
    /// Registers the bundle in the shared table, or takes the one already there, then runs loads
    /// queued before it existed. Returns false after raising DownloadFailed if no bundle came out.
    /// </summary>
    bool LoadBundleData()
    {

        AssetBundle loadedBundle;
        if (!allLoadedBundles.TryGetValue(BundleName, out loadedBundle))
        {

            if (Connection != null)
            {
                Bundle = Connection.assetBundle;
            }

            if (Bundle == null)
            {
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.DownloadFailed, BundleName);

                return false;
            }

            // Add throws on a duplicate name; the lookup above prevents one.
            allLoadedBundles.Add(BundleName, Bundle);
        }
        else
        {
            Bundle = loadedBundle;
        }

        if (bLoadAll)
        {
            if (Bundle != null)
            {
                Bundle.LoadAllAssets();
            }

        }
        else
        {
            // Stacks pop newest first, so queued names load in reverse of request order.
            while (ToLoadObjects.Count > 0)
            {
                LoadResource(ToLoadObjects.Pop());
            }
            while (ToLoadObjectsAsync.Count > 0)
            {
                LoadResourceAsync(ToLoadObjectsAsync.Pop());
            }
        }

        // The bundle was already taken from the connection, so the connection is released here.
        if (Connection != null)
        {
            Connection.Dispose();
            Connection = null;
        }

        return true;
    }

    /// <summary>
    /// Loads all of a bundle's resources synchronously.
    /// </summary>
    public void LoadAllResources()
    {
        // Before the bundle exists this only sets a flag; LoadBundleData then loads everything and
        // ignores the queued names.
        if (Bundle != null)
            Bundle.LoadAllAssets();
        else
            bLoadAll = true;
    }


    /// <summary>
    /// Loads the resource synchronously.
    /// </summary>
    /// <param name="resourceName">Resource name.</param>
    public void LoadResource(string resourceName)
    {
        if (Bundle != null)
            Bundle.LoadAsset(resourceName);
        else
            ToLoadObjects.Push(resourceName);
    }

    /// <summary>
    /// Loads the resource asynchronously.
    /// </summary>
    /// <param name="resourceName">Resource name.</param>
    public void LoadResourceAsync(string resourceName)
    {
        if (Bundle != null)
            Bundle.LoadAssetAsync(resourceName);
        else
            ToLoadObjectsAsync.Push(resourceName);
    }


    /// <summary>
    /// Unloads this bundle.
    /// </summary>
    /// <param name="UnloadAllAssets">If set to <c>true</c> unload all assets.</param>
    public void Unload(bool UnloadAllAssets = false)
    {
        if (Bundle != null)
        {
            // With false, assets already loaded from the bundle stay in memory; true destroys them
            // as well.
            Bundle.Unload(UnloadAllAssets);

            // Removing the entry lets a later request load this name again.
            allLoadedBundles.Remove(BundleName);

            Bundle = null;

        }
    }

    /// <summary>
    /// Unloads all bundles.
    /// </summary>
    public static void ClearLoadedBundles()
    {
        // Clear All loaded bundles.
        foreach (var cur in allLoadedBundles)
        {
            if (cur.Value != null)
            {
                // Unload(true) also destroys every asset loaded from these bundles.
                cur.Value.Unload(true);
            }

        }

        allLoadedBundles.Clear();
    }

    /// <summary>
    /// Cancels all requested bundles.
    /// </summary>
    public static void CancelAll()
    {
        // Iterates a copy because Destroy removes each request from allRequests during the loop.
        foreach (var cur in allRequests.ToArray())
        {
            cur.CancelDownload();

            cur.Destroy();
        }

        allRequests.Clear();
    }

    /// <summary>
    /// Clears the cache for all bundles.
    /// </summary>
    public static void ClearCache()
    {
        // Deletes cached downloads, so later loads fetch again; ClearLoadedBundles only unloads
        // from memory.
        Caching.CleanCache();
    }
}
