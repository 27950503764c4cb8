// Stands in for tw.com.championtek.Utilties, the helpers of the native video converter plugin (see
// VideoConverter.cs): the folder is made for real under Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace tw.com.championtek
{
    public static class Utilties
    {
        /// <summary>
        /// Makes the folder under the app's data folder if it is missing and gives its full path.
        /// </summary>
        public static string CreateDirectoryIfNotExist(string folder)
        {
            string path = Path.Combine(Application.persistentDataPath, folder);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
