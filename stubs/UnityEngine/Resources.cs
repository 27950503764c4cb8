// Stand-in for Unity's UnityEngine.Resources: a text asset is read from a real file under the resources folder
// (UNITY_RESOURCES_PATH, default <app>/Resources); anything else that no file holds (prefab, sprite, texture,
// material, audio, font …) is a blank placeholder of the asked type, the same one for the same path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".json", ".yaml", ".xml", ".csv", "" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static string Folder
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
            }
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }

        internal static string FindTextFile(string folder, string path)
        {
            foreach (string extension in s_TextExtensions)
            {
                string file = Path.Combine(folder, path + extension);
                if (File.Exists(file))
                    return file;
            }
            return null;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
                return null;
            string key = systemTypeInstance.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && cached)
                return cached;
            Object asset;
            // A path with no matching file still yields a blank placeholder for any type other
            // than TextAsset in this stub, unlike Unity, which returns null when no asset exists
            // at the path.
            string file = FindTextFile(Folder, path);
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(path) };
            else if (systemTypeInstance == typeof(TextAsset))
                asset = null;
            else
                asset = Placeholders.Create(systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance, Path.GetFileName(path), null, 0);
            if ((object)asset != null)
                s_Cache[key] = asset;
            return asset;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest(Load(path));
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object asset in LoadAll(path, typeof(T)))
                found.Add((T)asset);
            return found.ToArray();
        }

        // Only text assets are held in files; of other kinds nothing is found.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            string folder = Path.Combine(Folder, path ?? "");
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(folder))
            {
                List<string> files = new List<string>(Directory.GetFiles(folder));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                    found.Add(new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) });
            }
            return found.ToArray();
        }

        /// <summary>
        /// The path is looked up in the resources folder here, like any Load, whereas Unity reads
        /// its built-in resources.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            return Load<T>(path);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded in this stub, unlike Unity, which frees assets that are no
            // longer referenced.
            return new AsyncOperation(true);
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.FindObjectsOfTypeAll<T>();
        }
    }
}
