/*
 * Assembles a car GameObject from asset bundles, or only loads its assets ahead of time. The
 * three-argument constructor loads the body prefab. OnCarLoaded then starts loads for body
 * materials and for wheel, light, pipe-flame and boost-trail prefabs, and m_bundleCount counts
 * those outstanding. Each material or child callback decrements it and calls CheckCallback, which
 * at zero switches the car on and hands it to the caller. The empty constructor is used with
 * PreloadRes, which loads every asset path for a car and reports the car id once all loads finish.
 * Both modes keep per-car state in fields, so one instance serves one car.
 */
using System;
using System.Collections.Generic;
using BulletUnity;
using ELNONEX.RB.Data;
using UnityEngine;
using ELNONEX.Res;
using ELNONEX.Utils;

namespace ELNONEX
{
    public class VehicleFactory
    {
        /// <summary>
        /// Carries one material load's target: the renderers to update, the slot index the loaded
        /// material goes into, and an array sized to the number of paths.
        /// </summary>
        public class MaterialAssetBundleData
        {
            public Material[] materials;
            public int index;
            public MeshRenderer[] meshRenderers;
        }
        /// <summary>
        /// Carries a child prefab load's target root and the material paths to apply to the copies.
        /// </summary>
        public class CarChildAssetBundleData
        {
            public GameObject root;
            public string matPath;
            public string matAssetBundleName;
        }

        private const string CAR_RES_PATH = "Assets/Bundles/Car/";
        private const string BOOST_TRAIL_COMMON = "Common/engine_glow";
        /// <summary>
        /// Used as the local scaling of the body's convex hit shape.
        /// </summary>
        private Vector3 HIT_BOX_SIZE = new Vector3(1.5f, 0.85f, 0.9f);

        private CarResSettings.Setting m_setting = null;
        private Action<GameObject, object> m_callback = null;
        private object m_callbackData = null;
        private int m_bundleCount = 0;
        private GameObject m_carObject = null;

        private Action<int> m_preloadCb = null;
        private int m_preloadCount = 0;
        private int m_preloadCarId = 0;
        List<string> m_preloadPaths = new List<string>();
        List<string> m_preloadBundlePaths = new List<string>();

        public VehicleFactory(int carId, Action<GameObject, object> callback, object callbackData)
        {
            CarResSettings.Setting setting = Services.Get<CarResSettings>().GetSetting(carId);
            if (setting == null)
            {
                RiDebug.LogErrorFormat("can't find the setting, carId = {0}", carId);
                // With no setting, nothing is loaded and callback is never called.
                return;
            }

            m_setting = setting;
            m_callback = callback;
            m_callbackData = callbackData;
            m_bundleCount = 0;

            // Paths are built under CAR_RES_PATH: the asset name keeps its case and gets .prefab,
            // while the bundle name is lowercased without an extension.
            Services.Get<ResourceManager>().LoadBundleAssetAsync(CAR_RES_PATH + setting.bodyResPath + ".prefab", (CAR_RES_PATH + setting.bodyResPath).ToLower(), OnCarLoaded, m_callbackData);
        }

        //空构造，用于作为加载类
        public VehicleFactory()
        {

        }

        void OnCarLoaded(AssetbundleAssets res, string assetName, object specificData)
        {
            if (res == null)
            {
                RiDebug.LogErrorFormat("Car's bundle resource is null , path = {0}", m_setting.bodyResPath);
                return;
            }
            UnityEngine.Object asset = res.asset;
            if (null == asset)
            {
                RiDebug.LogErrorFormat("can't find car obj, path = {0}", m_setting.bodyResPath);
                return;
            }

            //carbody
            GameObject carBodyObj = UnityEngine.Object.Instantiate(asset) as GameObject;
            // Kept inactive until every part has arrived; CheckCallback activates it.
            carBodyObj.SetActive(false);

            //handle bullet issues with scaling - shape to minimize the need for scaling
            BConvexTriangleMeshShape CarBodyHitBoxShape = carBodyObj.GetComponent<BConvexTriangleMeshShape>();
            if (CarBodyHitBoxShape != null)
            {
                CarBodyHitBoxShape.LocalScaling = HIT_BOX_SIZE;
            }

            m_carObject = carBodyObj;

            BulletVehicle vehicle = m_carObject.GetComponent<BulletVehicle>();

            //设置为false, 防止正式加载前，physics抛异常
            if (vehicle != null)
            {
                vehicle.enabled = false;
            }
            else
            {
                RiDebug.LogErrorFormat("BulletVehicle is null, path = {0}", m_setting.bodyResPath);
            }

            BRigidBody bRigid = m_carObject.GetComponent<BRigidBody>();
            //设置为false, 防止正式加载前，physics抛异常
            if (bRigid != null)
            {
                bRigid.enabled = false;
            }
            else
            {
                RiDebug.LogErrorFormat("BRigidBody is null, path = {0}", m_setting.bodyResPath);
            }

            // Worked count: body materials 'a;b', one wheel material, a light and no pipe flame
            // give 2+1+1+1+1+0 = 6. The callbacks that decrement are the two body materials, the
            // wheel, its material, the light and the boost trail, also 6.
            m_bundleCount = 0;
            m_bundleCount += GetMaterialCount(m_setting.carBodyMaterialPath, m_setting.carBodyMaterialPath);
            m_bundleCount += 1;//body
            m_bundleCount += 1;//wheel
            m_bundleCount += GetMaterialCount(m_setting.wheelMaterialPath, m_setting.wheelMaterialPath);
            // Lights and flames are counted only when their path is set and their root exists,
            // which mirrors whether a child load will decrement the count.
            m_bundleCount += (m_setting.lightResourcePath != string.Empty && carBodyObj.FindChildByPath(CarStructureName.LIGHT_ROOT) != null) ? 1 : 0;
            m_bundleCount += (m_setting.pipeFlameResourcePath != string.Empty && carBodyObj.FindChildByPath(CarStructureName.PIPE_FLAME_ROOT) != null) ? 1 : 0;
           
            // The count is complete before any load starts, so a load that calls back at once
            // can't bring it to zero early.
            AssignMaterial(new MeshRenderer[] {carBodyObj.GetComponentInChildren<MeshRenderer>()}, m_setting.carBodyMaterialPath, m_setting.carBodyMaterialPath);
            // Only the wheel load carries material paths; light, flame and trail copies keep their
            // prefab materials.
            CreateChildObj(carBodyObj, CarStructureName.WHEEL_ROOT, m_setting.wheelResourcePath, m_setting.wheelResourcePath, m_setting.wheelMaterialPath, m_setting.wheelMaterialPath);
            CreateChildObj(carBodyObj, CarStructureName.LIGHT_ROOT, m_setting.lightResourcePath, m_setting.lightResourcePath);
            CreateChildObj(carBodyObj, CarStructureName.PIPE_FLAME_ROOT, m_setting.pipeFlameResourcePath, m_setting.pipeFlameResourcePath);
            CreateChildObj(carBodyObj, CarStructureName.BOOST_TRAIL_ROOT, BOOST_TRAIL_COMMON, BOOST_TRAIL_COMMON);
        }

        /// <summary>
        /// Returns how many material loads AssignMaterial will start for the same strings: the
        /// number of ';'-separated parts, or 0 when either string is null or empty or the part
        /// counts differ.
        /// </summary>
        int GetMaterialCount(string matPath, string matBundleName)
        {
            if (string.IsNullOrEmpty(matPath) || string.IsNullOrEmpty(matBundleName))
            {
                return 0;
            }
            string[] matPathArray = matPath.Split(new char[] { ';' });
            string[] matBundlePathArray = matBundleName.Split(new char[] { ';' });
            if (matPathArray.Length != matBundlePathArray.Length)
            {
                return 0;
            }
            return matPathArray.Length;
        }

        /// <summary>
        /// Returns 1 when the named child exists and has at least one child of its own, otherwise
        /// 0.
        /// </summary>
        int GetChildObjectCount(GameObject carRoot, string childName)
        {
            GameObject child = carRoot.FindChild(childName);
            if (child == null)
            {
                return 0;
            }
            if (child.transform.childCount == 0)
            {
                return 0;
            }
            return 1;
        }

        void AssignMaterial(MeshRenderer[] meshRenders, string matPath, string matBundleName)
        {
            if (meshRenders == null || meshRenders.Length == 0)
            {
                RiDebug.LogErrorFormat("meshRender is null , matPath = {0}", matPath);
                return;
            }
            // Starts one async load per ';'-separated material path, each with its own data
            // object, so the materials can arrive in any order.
            if (matPath != string.Empty && matBundleName != string.Empty)
            {
                string[] matPathArray = matPath.Split(new char[] { ';' });
                string[] matBundlePathArray = matBundleName.Split(new char[] { ';' });
                if (matPathArray.Length != matBundlePathArray.Length)
                {
                    RiDebug.LogErrorFormat("materialPaths count = {0} isn't the same as materialBundlePaths count = {1}", matPathArray.Length, matBundlePathArray.Length);
                    return;
                }
                for (int i = 0; i < matPathArray.Length; i++)
                {
                    MaterialAssetBundleData data = new MaterialAssetBundleData();
                    data.materials = new Material[matPathArray.Length];
                    data.meshRenderers = meshRenders;
                    data.index = i;

                    Services.Get<ResourceManager>().LoadBundleAssetAsync(CAR_RES_PATH + matPathArray[i] + ".mat", (CAR_RES_PATH + matBundlePathArray[i]).ToLower(), OnMaterialLoaded, data);
                }
            }
        }

        void OnMaterialLoaded(AssetbundleAssets res, string assetName, object specificData)
        {
            UnityEngine.Object asset = res.asset;
            if (null == asset)
            {
                return;
            }
            Material material = UnityEngine.Object.Instantiate(asset) as Material;
            MaterialAssetBundleData data = specificData as MaterialAssetBundleData;

            // Builds the full material list: the loaded material goes at its index, and every
            // other slot is copied from the first renderer's current materials. Example with paths
            // 'a;b': if b arrives first the list is [current 0, b]; when a arrives it becomes [a,
            // b], since b is by then renderer 0's second material.
            for (int i = 0; i < data.materials.Length; i++)
            {
                if (i == data.index)
                {
                    data.materials[i] = material;
                }
                else
                {
                    // If the first renderer has fewer materials than there are paths, the error is
                    // logged and filling stops there.
                    if (i < data.meshRenderers[0].materials.Length)
                    {
                        data.materials[i] = data.meshRenderers[0].materials[i];
                    }
                    else
                    {
                        Debug.LogError("Material path data is wrong. Car : " + m_setting.carBundleName);
                        break;
                    }
                }
            }

            // Every renderer in data gets the same materials, so all copies of a child end up with
            // one material list.
            for (int i = 0; i < data.meshRenderers.Length; i++)
            {
                data.meshRenderers[i].materials = data.materials;
                ApplyShader.ReassignShader(data.meshRenderers[i].gameObject);
            }
            m_bundleCount -= 1;
            CheckCallback();
        }

        bool CreateChildObj(GameObject carBodyObj, string RootName, string resPath, string resBundleName, string matPath = "", string matBundleName = "")
        {
            // An empty resource path or a missing root starts no load and returns false;
            // OnCarLoaded counts lights and flames by the same two tests.
            if (resPath == string.Empty)
            {
                return false;
            }
			
            GameObject root = carBodyObj.FindChildByPath(RootName);
            if(root == null)
            {
                RiDebug.LogErrorFormat("can't find Root obj, RootName = {0}", RootName);
                return false;
            }

            CarChildAssetBundleData data = new CarChildAssetBundleData();
            data.root = root;
            data.matPath = matPath;
            data.matAssetBundleName = matBundleName;
						 
            Services.Get<ResourceManager>().LoadBundleAssetAsync(CAR_RES_PATH + resPath + ".prefab", (CAR_RES_PATH + resBundleName).ToLower(), OnCarChildLoaded, data);
            return true;
        }

        void OnCarChildLoaded(AssetbundleAssets res, string assetName, object specificData)
        {
            GameObject childPrefab = res.asset as GameObject;
            if (null == childPrefab)
            {
                return;
            }
			
            CarChildAssetBundleData data = specificData as CarChildAssetBundleData;
            // The array is sized before the trail child is skipped, so it is trimmed to the
            // filled entries afterwards.
            MeshRenderer[] meshRenders = new MeshRenderer[data.root.transform.childCount];
            int index = 0;

            // One copy of the prefab is made under each child of the root, so a wheel root with
            // four children gets four wheel copies.
            foreach (Transform child in data.root.transform)
            {
                // Note : SpeedTireTrail is placed in the wheel prefab
                // Therefore it will inevitably be read as GameObject
                // But we don't need it for now
                if (child.name == "SpeedTireTrail(Clone)")
                {
                    continue;
                }
                GameObject childObj = GameObject.Instantiate(childPrefab);
                // Local values are set first and SetParent is called with worldPositionStays
                // false, so the copy keeps zero position, no rotation and unit scale relative to
                // that child.
                childObj.transform.localPosition = Vector3.zero;
                childObj.transform.localRotation = Quaternion.identity;
                childObj.transform.localScale = Vector3.one;
                childObj.transform.SetParent(child, false);
                meshRenders.SetValue(childObj.GetComponent<MeshRenderer>(), index);
                index++;
            }
            Array.Resize(ref meshRenders, index);
            // Material loads are started before this child's decrement; their count is already in
            // m_bundleCount, so the total cannot reach zero before they finish.
            if (data.matPath != string.Empty)
            {
                AssignMaterial(meshRenders, data.matPath, data.matAssetBundleName);
            }
            m_bundleCount -= 1;
            CheckCallback();
        }

        void CheckCallback()
        {
            if (m_bundleCount != 0)
            {
                return;
            }

            // Activation and re-enabling the BulletVehicle and BRigidBody disabled in OnCarLoaded
            // happen before the callback, so the caller receives a live car.
            m_carObject.SetActive(true);
            m_carObject.GetComponent<BulletVehicle>().enabled = true;
            m_carObject.GetComponent<BRigidBody>().enabled = true;

            m_callback.Invoke(m_carObject, m_callbackData);

            // References are dropped after the callback, so the factory holds nothing of the car
            // once it is handed over.
            m_setting = null;
            m_callback = null;
            m_callbackData = null;
            m_carObject = null;
        }
        #region preloadResource
        /// <summary>
        /// 預加载车辆资源
        /// </summary>
        /// <param name="carId">指定要加载的车辆</param>
        public void PreloadRes(int carId, Action<int> preloadCb)
        {
            CarResSettings.Setting setting = Services.Get<CarResSettings>().GetSetting(carId);
            // An unknown car id still invokes preloadCb at once, so a preload chain waiting on it
            // moves on.
            if (setting == null)
            {
                RiDebug.LogErrorFormat("can't find the setting, carId = {0}", carId);
                preloadCb.Invoke(carId);
                return;
            }

            m_preloadCb = preloadCb;
            m_preloadCarId = carId;

            //body prefab
            if (setting.bodyResPath != string.Empty)
            {
                m_preloadPaths.Add(CAR_RES_PATH + setting.bodyResPath + ".prefab");
                m_preloadBundlePaths.Add((CAR_RES_PATH + setting.bodyResPath).ToLower());
            }

            //body mat
            PeloadMaterialPaths(setting.carBodyMaterialPath, setting.carBodyMaterialPath);

            //wheel prefab
            if (setting.wheelResourcePath != string.Empty)
            {
                m_preloadPaths.Add(CAR_RES_PATH + setting.wheelResourcePath + ".prefab");
                m_preloadBundlePaths.Add((CAR_RES_PATH + setting.wheelResourcePath).ToLower());
            }
            //wheel mat
            PeloadMaterialPaths(setting.wheelMaterialPath, setting.wheelMaterialPath);

            //Light Head Prefab
            if (setting.lightResourcePath != string.Empty)
            {
                m_preloadPaths.Add(CAR_RES_PATH + setting.lightResourcePath + ".prefab");
                m_preloadBundlePaths.Add((CAR_RES_PATH + setting.lightResourcePath).ToLower());
            }
            //pipeflame prefab
            if (setting.pipeFlameResourcePath != string.Empty)
            {
                m_preloadPaths.Add(CAR_RES_PATH + setting.pipeFlameResourcePath + ".prefab");
                m_preloadBundlePaths.Add((CAR_RES_PATH + setting.pipeFlameResourcePath).ToLower());
            }
            //Boost_Trail prefab
            m_preloadPaths.Add(CAR_RES_PATH + "Common/engine_glow.prefab");
            m_preloadBundlePaths.Add((CAR_RES_PATH + "Common/engine_glow").ToLower());

            // Every load decrements m_preloadCount; the total is fixed here before any load
            // starts.
            m_preloadCount = m_preloadPaths.Count;
            
            // Entry i of the path list and entry i of the bundle list form one load request, with
            // no user data attached.
            for (int i = 0; i < m_preloadPaths.Count; i++)
            {
                Services.Get<ResourceManager>().LoadBundleAssetAsync(m_preloadPaths[i], m_preloadBundlePaths[i], OnPreloadFinish, null);
            }
        }

        /// <summary>
        /// Splits both strings on ';' and appends paths and bundle names in the same order, so
        /// entries pair up by index when both have the same number of parts; paths get .mat, and
        /// bundle names are lowercased.
        /// </summary>
        void PeloadMaterialPaths(string matPath, string matBundlePath)
        {
            if (matPath == string.Empty)
            {
                return;
            }
            string[] MaterialPaths = matPath.Split(new char[] { ';' });
            string[] MaterialBundlePaths = matBundlePath.Split(new char[] { ';' });
            for (int i = 0; i < MaterialPaths.Length; i++)
            {
                m_preloadPaths.Add(CAR_RES_PATH + MaterialPaths[i] + ".mat");
            }
            for (int i = 0; i < MaterialBundlePaths.Length; i++)
            {
                m_preloadBundlePaths.Add((CAR_RES_PATH + MaterialBundlePaths[i]).ToLower());
            }
        }

        void OnPreloadFinish(AssetbundleAssets res, string assetName, object specificData)
        {
            // The loaded asset is not used; only the count matters. Example: body, two body
            // materials, wheel and trail make five loads, and the fifth callback reports
            // m_preloadCarId.
            m_preloadCount -= 1;
            if (m_preloadCount > 0)
            {
                return;
            }
            if (m_preloadCb != null)
            {
                m_preloadCb.Invoke(m_preloadCarId);
            }
        }
        #endregion
    }
}
