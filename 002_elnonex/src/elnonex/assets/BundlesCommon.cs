/*
 * Builds the URLs used to fetch asset bundle files: local streaming-assets paths keyed by the
 * running platform, and remote paths under the HTTP bucket built from a fixed environment, the
 * bundle version and a platform folder. The remote prefix is computed once and cached, so later
 * calls only append the file name.
 */
using UnityEngine;
using System;

namespace elnonex.assets
{
    //------------------------------------------------------------------------------
    // Bundles
    //------------------------------------------------------------------------------
    public class BundlesCommon
    {
        /// <summary>
        /// Null until the first GetRemoteBundleLocation call and not reset in this class, so bucket
        /// or version changes after that call are not picked up.
        /// </summary>
        static String cachedBundleLocation = null;

        public static bool isAStreamingBundle(string name)
        {
            return true;
        }

        public static string GetCatalogLocationForAssetBundles()
        {
            return BundlesCommon.GetRemoteBundleLocation("catalog.txt");
        }

        public static string GetTargetName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                default:
                    return "Standalone";
            }
        }

        public static string GetStreamingAssetsUrl(string filename)
        {
            string target = BundlesCommon.GetTargetName();

            string t = string.Format("{0}/{1}/{2}", Application.streamingAssetsPath, target, filename );

            if (!t.Contains("://"))
            {
                t = string.Format("file://{0}", t);
            }

            RiDebug.LogFormat("steaming assets url is {0} Local", t);

            return t;
        }

        public static string GetRemoteBundleLocation(string filename)
        {
            if (cachedBundleLocation == null)
            {
                string target = "/android/";

                string env = "prod/";

                // Example: bucket B and version 1.2.3 give "B/AssetBundles/prod/1.2.3/android/",
                // to which the return below appends the file name.
                cachedBundleLocation = string.Format("{0}/AssetBundles/{1}{2}.{3}.{4}{5}",
                                                             ELNONEX.HTTPRequests.HttpRequestManager.GetBucketUrl(),
                                                             env,
                                                             CurrentBundleVersion.major,
                                                             CurrentBundleVersion.minor,
                                                             CurrentBundleVersion.build,
                                                             target);
            }


            return string.Format("{0}{1}", cachedBundleLocation, filename);

        }
    }

}
