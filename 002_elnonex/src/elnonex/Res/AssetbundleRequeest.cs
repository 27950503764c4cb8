/*
 * Shares one Unity asset-bundle load among every caller waiting for the same asset. It is created
 * with the first callback and takes more through AddCallback, and the owner then polls Update each
 * frame. Once the underlying request is done, Update gives each callback its own AssetbundleAssets
 * copy of the asset and sub-assets and returns a further copy. Until then it returns false with a
 * null result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.Res
{
    public class AsyncAssetRequest
    {
        public delegate void ResourceLoadedCallback(AssetbundleAssets res, string assetName, object userData);
        public class RequestLoadCbData
        {
            public ResourceLoadedCallback CallBack;
            public System.Object UserData;
        }

        List<RequestLoadCbData> m_callbacks = new List<RequestLoadCbData>();
        UnityEngine.AssetBundleRequest m_request;
        string m_assetName;
        public AsyncAssetRequest(RequestLoadCbData callbackData, UnityEngine.AssetBundleRequest request, string assetName)
        {
            if (m_callbacks != null)
            {
                m_callbacks.Add(callbackData);
            }

            m_assetName = assetName;
            m_request = request;
        }

        public void AddCallback(RequestLoadCbData callbackData)
        {
            // Contains compares RequestLoadCbData by reference, so two separate objects carrying
            // the same delegate are both kept.
            if (m_callbacks != null && !m_callbacks.Contains(callbackData))
            {
                m_callbacks.Add(callbackData);
            }
        }

        public bool Update(out AssetbundleAssets result)
        {
            if (m_request.isDone)
            {
                // The try wraps the whole loop: an exception from one callback is logged and the
                // callbacks after it are skipped, but the result is still returned.
                try
                {
                    for (int i = 0; i < m_callbacks.Count; i++)
                    {
                        AssetbundleAssets assetObj = new AssetbundleAssets();
                        assetObj.asset = m_request.asset;
                        assetObj.allAssets = m_request.allAssets;
                        m_callbacks[i].CallBack.Invoke(assetObj, m_assetName, m_callbacks[i].UserData);
                    }
                }
                catch (System.Exception e)
                {
                    RiDebug.LogException(e);
                }

                result = new AssetbundleAssets();
                result.asset = m_request.asset;
                result.allAssets = m_request.allAssets;

                return true;
            }

            result = null;
            return false;
        }
    }

    public class AssetbundleAssets
    {
        public UnityEngine.Object asset;
        public UnityEngine.Object[] allAssets;
    }
}
