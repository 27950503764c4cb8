/*
 * Loads Unity objects from asset bundles or Resources and caches them by asset path. Synchronous
 * Load tries a named bundle and falls back to Resources. Preload starts an async load, and
 * LoadFromBundle later moves the finished operation into the cache. LoadBundleAssetAsync keeps one
 * AsyncAssetRequest per path, loading the bundle first when needed. OnUpdate runs on the Update
 * game event, completes one finished request per tick and caches its result, and the UI, sprite
 * and cubemap helpers build bundle paths on top of it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ELNONEX.Res;
using ELNONEX.Event;
using ELNONEX.Countly;
using ELNONEX.UI.Views;

namespace ELNONEX
{
public class ResourceManager
{
    /// <summary>
    /// Results of completed loads, keyed by asset path alone, so the same path loaded from two
    /// bundles shares one entry; entries from Resources.Load carry only asset, not allAssets.
    /// </summary>
    public Dictionary<string, AssetbundleAssets> m_cache = new Dictionary<string, AssetbundleAssets>();

    /// <summary>
    /// Preload operations not yet consumed, keyed by the path given to Preload; LoadFromBundle
    /// moves finished ones into m_cache.
    /// </summary>
    public Dictionary<string, AsyncOperation> allResources = new Dictionary<string, AsyncOperation>(StringComparer.Ordinal);

    EventListener m_listener;
    /// <summary>
    /// At most one in-flight request per path; later callers for that path attach their callbacks
    /// to it.
    /// </summary>
    Dictionary<string, AsyncAssetRequest> m_loadingAssets = new Dictionary<string, AsyncAssetRequest>();

    public ResourceManager()
    {
        // Async loads complete only in OnUpdate, so callbacks from LoadBundleAssetAsync run on a
        // later Update event unless the call answers at once from the cache or with a failure.
        m_listener = new EventListener();
        m_listener.ListenForEvent(EGameEvents.Update, OnUpdate);
    }

    public UnityEngine.Object Load(string path, string bundleName = null)
    {
        UnityEngine.Object obj = null;
        // A bundle load returns null for an unloaded bundle, a missing asset or a cached entry
        // without asset; each of those falls through to Resources by the same path.
        if(!string.IsNullOrEmpty(bundleName))
        {
            obj = LoadFromBundle(path, bundleName);
        }
        
        if(null == obj)
        {
            return InternalLoad(path);
        }
        return obj;
    }

    public void LoadBundleAssetAsync(string path, string bundleName, AsyncAssetRequest.ResourceLoadedCallback callback, object userData=null)
    {
        // Order of checks: invalid arguments fail at once, a cached result is returned
        // synchronously, a pending request for the path gets the callback added, a loaded bundle
        // starts the sub-asset load, and otherwise the bundle itself is loaded first.
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(bundleName))
        {
            if (callback != null)
            {
                callback(null, null, userData);
            }
            return;
        }
        if(m_cache.ContainsKey(path))
        {
            callback(m_cache[path], path, userData);
            return;
        }

        AsyncAssetRequest request = null;
        if (m_loadingAssets.TryGetValue(path, out request))
        {
            AsyncAssetRequest.RequestLoadCbData cbData = new AsyncAssetRequest.RequestLoadCbData();
            cbData.CallBack = callback;
            cbData.UserData = userData;
            request.AddCallback(cbData);
            return;
        }

        AssetBundle ab;
        if (AssetBundleRequest.allLoadedBundles.TryGetValue(bundleName, out ab))
        {
            // A bundle registered under that name but null is reported as a failure rather than
            // being reloaded.
            if (ab != null)
            {
                AsyncAssetRequest.RequestLoadCbData cbData = new AsyncAssetRequest.RequestLoadCbData();
                cbData.CallBack = callback;
                cbData.UserData = userData;
                if (m_loadingAssets.ContainsKey(path))
                {
                    m_loadingAssets[path].AddCallback(cbData);
                }
                else
                {
                    m_loadingAssets[path] = new AsyncAssetRequest(cbData, ab.LoadAssetWithSubAssetsAsync(path), path);
                }
            }
            else if (callback != null)
            {
                callback(null, null, userData);
            }
            return;
        }

        // The path is checked again inside the callback because another call for the same path may
        // have started a request while this bundle was loading.
        BuildScenes.Instance.LoadBundle(bundleName, assetBundleRequest => 
        {
            AsyncAssetRequest.RequestLoadCbData cbData = new AsyncAssetRequest.RequestLoadCbData();
            cbData.CallBack = callback;
            cbData.UserData = userData;
            if (m_loadingAssets.ContainsKey(path))
            {
                m_loadingAssets[path].AddCallback(cbData);
            }
            else
            {
                // Loading with sub-assets fills allAssets, which is where the LoadSprite helpers
                // look for sprites sliced from an atlas texture.
                m_loadingAssets[path] = new AsyncAssetRequest(cbData, assetBundleRequest.Bundle.LoadAssetWithSubAssetsAsync(path), path);
            }
        });

    }

    public void LoadFromUiBundle(string path, AsyncAssetRequest.ResourceLoadedCallback callback, object userData=null, string bundleName = "ui_prefabs")
    {
        LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/" + path, bundleName, callback, userData);
    }

    public delegate void LoadUICallback<T>(T result);
    public void LoadUIFromBundle<T>(string path, Transform parent, IViewDelegates.OnPreloaded preloadCallback, LoadUICallback<T> callback, string bundleName = "ui_prefabs", bool activeObj = true, Action errorCallback = null)
    {
        LoadFromUiBundle(path, (AssetbundleAssets res, string assetName, object userData) =>
        {
            // A null result means the arguments were invalid or the bundle was unavailable; the
            // failure goes to errorCallback and is reported to Countly with the current stack.
            if(null == res)
            {
                if (errorCallback != null)
                    errorCallback();
                CountlyNative.SendException(string.Format("[LoadUIFromBundle] Failed to load bundle,  path:{0}, assetName:{1},\n\nStackTrace:{2}", path, assetName, Environment.StackTrace));
                return;
            }
            GameObject uiGameObj = UnityEngine.Object.Instantiate<GameObject>((GameObject)res.asset);
            if (activeObj)
                uiGameObj.SetActive(true);
            if(uiGameObj != null)
            {
                ApplyShader.ReassignShader(uiGameObj);
                if (parent != null)
                    uiGameObj.transform.SetParent(parent, false);

                // Each loaded UI root gets its own Canvas with overrideSorting and a
                // GraphicRaycaster, so it sorts independently and still receives pointer input.
                if (null == uiGameObj.GetComponent<Canvas>())
                    uiGameObj.AddComponent<Canvas>().overrideSorting = true;
                else
                    uiGameObj.GetComponent<Canvas>().overrideSorting = true;

                if (null == uiGameObj.GetComponent<UnityEngine.UI.GraphicRaycaster>())
                {
                    uiGameObj.AddComponent<UnityEngine.UI.GraphicRaycaster>();
                }

                // GetComponent<T> yields null when the prefab root has no such component; callback
                // runs before preloadCallback.
                if (callback != null)
                    callback(uiGameObj.GetComponent<T>());
                if (preloadCallback != null)
                    preloadCallback();
                
            }
        }, null, bundleName);
    }

    public delegate void SpriteLoadedCallback(Sprite sprite);

    public void LoadSprite(string spriteName, string atlasName, SpriteLoadedCallback callback, string bundleName = "atlas")
    {
        LoadBundleAssetAsync("Assets/Bundles/UIAtlas/" + atlasName + ".png", bundleName, delegate (AssetbundleAssets texRes, string texAssetName, object texUseData)
        {
            if (texRes == null)
            {
                RiDebug.LogErrorFormat("Failed to load texture {0}", atlasName);
                if(callback != null)
                    callback(null);
                return;
            }
            // The callback runs once per sub-asset that is a Sprite with the requested name, and
            // not at all when none matches.
            for(int j=0; j<texRes.allAssets.Length; j++)
            {
                if(spriteName == texRes.allAssets[j].name && texRes.allAssets[j] is Sprite)
                {
                    if (callback != null)
                        callback((Sprite)texRes.allAssets[j]);
                }
            }
        });
    }

    public void LoadSprite(string spriteName, string atlasName, UnityEngine.UI.Image image, string bundleName = "atlas", bool nativeSize = false)
    {
        // A null sprite from a failed texture load is still assigned; a null image is left alone.
        LoadSprite(spriteName, atlasName, (Sprite sprite) =>
        {
            if (image != null)
            {
                image.sprite = sprite;
                if (nativeSize)
                    image.SetNativeSize();
            }
        }, bundleName);
    }

    public void LoadSprite(string spriteName, SpriteLoadedCallback callback, string bundleName = "atlas" )
    {
        // Here the atlas texture is named after the sprite itself: "icon" is looked up inside
        // "Assets/Bundles/UIAtlas/icon.png".
        LoadBundleAssetAsync("Assets/Bundles/UIAtlas/" + spriteName + ".png", bundleName, delegate (AssetbundleAssets texRes, string texAssetName, object texUseData)
        {
            if (texRes == null)
            {
                RiDebug.LogErrorFormat("Failed to load texture {0}", spriteName);
                if(callback != null)
                    callback(null);
                return;
            }
            for(int j=0; j<texRes.allAssets.Length; j++)
            {
                if(spriteName == texRes.allAssets[j].name && texRes.allAssets[j] is Sprite)
                {
                    if (callback != null)
                        callback(texRes.allAssets[j] as Sprite);
                }
            }
        });
    }

    /// <summary>
    /// The synchronous variant: the sprite of that name among the sub-assets of
    /// "Assets/Bundles/UIAtlas/&lt;atlasName&gt;.png", taken from the cache of an earlier load or from
    /// Resources; null when there is none.
    /// </summary>
    public Sprite LoadSprite(string spriteName, string atlasName)
    {
        string path = "Assets/Bundles/UIAtlas/" + atlasName + ".png";
        // Cache entries without allAssets, such as those from InternalLoad, are passed over, and
        // then every asset at the path is loaded from Resources instead.
        UnityEngine.Object[] assets = (m_cache.ContainsKey(path) && m_cache[path].allAssets != null) ? m_cache[path].allAssets : Resources.LoadAll(path);
        for (int j = 0; j < assets.Length; j++)
        {
            if (spriteName == assets[j].name && assets[j] is Sprite)
            {
                return assets[j] as Sprite;
            }
        }
        RiDebug.LogErrorFormat("Failed to load sprite {0} from {1}", spriteName, atlasName);
        return null;
    }

    public delegate void CubemapLoadedCallback(Cubemap cubemap);
    public void LoadCubemap(string cubemapName, string fileExtendName, CubemapLoadedCallback callback, string bundleName)
    {
        // The asset path is the name plus the extension, e.g. "Sky" and ".cubemap" give
        // "Sky.cubemap"; on failure the error is logged and callback is not called.
        LoadBundleAssetAsync(cubemapName + fileExtendName, bundleName, delegate(AssetbundleAssets res, string assetName, object userData ) 
        {
            if (null == res)
            {
                RiDebug.LogErrorFormat("Failed to load cubemap {0}", assetName);
                return;
            }
            Cubemap cubeMap = (Cubemap)res.asset;
            callback(cubeMap);
        });
    }

    private EventResult OnUpdate(object data)
    {
        if(m_loadingAssets.Count == 0)
            return null;
        AssetbundleAssets res = null;
        foreach(var reqPair in m_loadingAssets)
        {
            // Only the first finished request is handled per update: removing it from
            // m_loadingAssets invalidates the enumerator, so the loop must break, and other
            // finished requests wait for later updates.
            if(reqPair.Value.Update(out res))
            {
                m_loadingAssets.Remove(reqPair.Key);
                m_cache[reqPair.Key] = res;
                break;
            }
        }
        return null;
    }

    public void Clear()
    {
        // Pending requests in m_loadingAssets are kept, so they still complete and refill m_cache
        // afterwards.
        m_cache.Clear();
        allResources.Clear();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void ClearLoading()
    {
        // Dropped requests never complete, so their callbacks are never invoked and nothing is
        // cached for them.
        m_loadingAssets.Clear();
    }

    private UnityEngine.Object InternalLoad(string path)
    {
        // An entry whose asset is null, such as a destroyed object, falls through to
        // Resources.Load and is replaced when that succeeds; a failed load caches nothing.
        if(m_cache.ContainsKey(path))
        {
            UnityEngine.Object obj = m_cache[path].asset;
            if(obj != null)
                return obj;
        }
        var res = Resources.Load(path);
        if (res != null)
        {
            AssetbundleAssets assetRes = new AssetbundleAssets();
            assetRes.asset = res;
            m_cache[path] = assetRes;
        }
        return res;
    }

    public AsyncOperation Preload(string path, string bundleName = null)
    {
        if (string.IsNullOrEmpty(path))
            return null;
        // Nothing is started for a path already cached or already being preloaded; both cases
        // return null.
        if (!m_cache.ContainsKey(path) && !allResources.ContainsKey(path))
        {
            AsyncOperation ar = null;
            if (!string.IsNullOrEmpty(bundleName))
            {
                AssetBundle ab;
                if(AssetBundleRequest.allLoadedBundles.TryGetValue(bundleName, out ab))
                {
                    if (ab)
                    {
                        // The bundle path is built from the argument, e.g. "UI/Menu" becomes
                        // "assets/prefabs/ui/menu.prefab".
                        string abPath = "assets/prefabs/" + path.ToLower() + ".prefab";
                        ar = ab.LoadAssetAsync(abPath);
                    }
                }
                else
                {
                    RiDebug.LogError("Trying to preload " + path + " but assetbundle not loaded :" + bundleName);
                    return null;
                }
            }
            else
            {
                ar = Resources.LoadAsync(path);
            }
            if(ar != null)
                allResources.Add(path, ar);
            return ar;
        }
        return null;
    }

    private UnityEngine.Object LoadFromBundle(string path, string bundleName)
    {
        if(string.IsNullOrEmpty(path) || string.IsNullOrEmpty(bundleName))
        {
            return null;
        }

        if (m_cache.ContainsKey(path))
        {
            return m_cache[path].asset;
        }

        AsyncOperation op = null;
        AssetbundleAssets assets = null;

        // A finished preload is taken over: a Resources request fills only asset, a bundle request
        // fills asset and allAssets.
        if (allResources.TryGetValue(path, out op) && op != null && op.isDone)
        {
            ResourceRequest resReq = op as ResourceRequest;
            UnityEngine.AssetBundleRequest abReq = op as UnityEngine.AssetBundleRequest;
            assets = new AssetbundleAssets();
            if (resReq != null)
                assets.asset = resReq.asset;
            else if(abReq != null)
            {
                assets.asset = abReq.asset;
                assets.allAssets = abReq.allAssets;
            }
            m_cache.Add(path, assets);
            allResources.Remove(path);
            return assets.asset;
        }

        AssetBundle ab;
        // Without a finished preload the asset is loaded synchronously from the bundle by the raw
        // path, not the prefab-style path Preload builds.
        if (AssetBundleRequest.allLoadedBundles.TryGetValue(bundleName, out ab))
        {
            if (ab != null)
            {
                assets = new AssetbundleAssets();
                assets.asset = ab.LoadAsset(path);
                if(assets.asset == null)
                    RiDebug.LogError("Trying to load " + path + " but it wasn't found");
            }
            else
                RiDebug.LogWarning("Bundle was null " + path);
        }
        else
        {
            RiDebug.LogError("Trying to load " + path + " but assetbundle not loaded :" + bundleName);
        }

        // A preload still running is forgotten here, since the synchronous result takes its place.
        if (op != null)
            allResources.Remove(path);
        // Failed loads are not cached, so a later call retries.
        if (assets == null || assets.asset == null)
            return null;
        m_cache.Add(path, assets);
        return assets.asset;
    }
}
}
