// Stand-in for Unity's UnityEngine.AssetBundle, AssetBundleRequest and Caching: a
// bundle holds no art here; what is asked of it is a blank placeholder of the asked type (or of its file's type). A bundle
// file that is a zip archive holds text assets (data files) under their asset paths. Nothing is cached.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle()
        {
        }

        internal static AssetBundle Open(string name, byte[] data = null)
        {
            AssetBundle bundle = new AssetBundle { name = name };
            if (data != null && data.Length > 4 && data[0] == 'P' && data[1] == 'K')
            {
                using (var archive = new System.IO.Compression.ZipArchive(new MemoryStream(data)))
                    foreach (var entry in archive.Entries)
                        using (var content = new MemoryStream())
                        {
                            entry.Open().CopyTo(content);
                            bundle.m_Files[entry.FullName] = content.ToArray();
                        }
            }
            s_Loaded.Add(bundle);
            return bundle;
        }

        public bool Contains(string name)
        {
            // Unity reports whether the bundle holds an asset of that name. This stub answers true
            // for any name, even one that no file in the bundle matches.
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
            Type asked = type == typeof(Object) ? AssetType(FilePath(name)) : type;
            if (name != null && m_Files.TryGetValue(name, out byte[] file) && asked == typeof(TextAsset))
                return m_Assets[key] = new TextAsset(file) { name = Path.GetFileNameWithoutExtension(name) };
            asset = Placeholders.Create(asked, Path.GetFileNameWithoutExtension(name ?? ""), null, 0);
            if ((object)asset != null)
                m_Assets[key] = asset;
            return asset;
        }

        // An asset asked for by its short name is the bundle's file of that name.
        string FilePath(string name)
        {
            foreach (string file in m_Files.Keys)
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                    return file;
            return name;
        }

        // Asked for as Object, an asset comes as the type its file imports as.
        static Type AssetType(string name)
        {
            switch (Path.GetExtension(name ?? "").ToLowerInvariant())
            {
                case ".ogg": case ".wav": case ".mp3": return typeof(AudioClip);
                case ".png": case ".jpg": case ".tga": case ".psd": return typeof(Texture2D);
                case ".mat": return typeof(Material);
                case ".cubemap": case ".hdr": return typeof(Cubemap);
                case ".txt": case ".bytes": case ".json": case ".yaml": case ".xml": case ".csv": return typeof(TextAsset);
                default: return typeof(GameObject);
            }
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

        // A texture's sub-assets are its sprites, named a line each in the bundle's file of it.
        public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name)
        {
            AssetBundleRequest request = LoadAssetAsync(name, typeof(Object));
            if (!(request.asset is Texture2D) || name == null || !m_Files.TryGetValue(name, out byte[] file))
                return request;
            var assets = new List<Object> { request.asset };
            foreach (string sprite in System.Text.Encoding.UTF8.GetString(file).Split('\n', StringSplitOptions.RemoveEmptyEntries))
                assets.Add(Placeholders.Create(typeof(Sprite), sprite.Trim(), null, 0));
            return new AssetBundleRequest(request.asset, assets.ToArray());
        }

        public Object[] LoadAllAssets()
        {
            // Unity returns every asset the bundle holds. This stub returns an empty array, even
            // for a zip bundle that holds files.
            return new Object[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // The argument is ignored. Unity, given true, also destroys the objects loaded from
            // the bundle. Here those objects are left as they are, and only this bundle's cache of
            // them is cleared.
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
