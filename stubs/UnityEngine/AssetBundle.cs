// Stand-in for Unity's UnityEngine.AssetBundle, AssetBundleRequest and Caching: a
// bundle holds no real assets here; what is asked of it is a blank placeholder of the asked type. Nothing is cached.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        internal AssetBundle()
        {
        }

        internal static AssetBundle Open(string name)
        {
            AssetBundle bundle = new AssetBundle { name = name };
            s_Loaded.Add(bundle);
            return bundle;
        }

        public bool Contains(string name)
        {
            return true;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            string key = type.FullName + ":" + name;
            if (m_Assets.TryGetValue(key, out Object asset) && asset)
                return asset;
            asset = Placeholders.Create(type == typeof(Object) ? typeof(GameObject) : type, Path.GetFileNameWithoutExtension(name ?? ""), null, 0);
            if ((object)asset != null)
                m_Assets[key] = asset;
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            return new AssetBundleRequest(asset, (object)asset == null ? new Object[0] : new[] { asset });
        }

        public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public Object[] LoadAllAssets()
        {
            return new Object[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(this);
            m_Assets.Clear();
            m_Destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object m_Asset;
        readonly Object[] m_AllAssets;

        internal AssetBundleRequest(Object asset, Object[] allAssets) : base(true)
        {
            m_Asset = asset;
            m_AllAssets = allAssets;
        }

        public Object asset { get { return m_Asset; } }
        public Object[] allAssets { get { return m_AllAssets; } }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static bool enabled { get; set; } = true;

        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
        public static bool CleanCache() { return true; }
    }
}
