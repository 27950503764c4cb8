/*
 * Installs cosmetic wheels and toppers on the car object it is attached to, loading prefabs and
 * materials asynchronously from asset bundles through the resource manager. Init caches the topper
 * root and the original local pose of the four wheel transforms, and Awake also queues preloads
 * for every wheel item the garage service lists. A wheel install runs CreateChildObj, then
 * OnCarChildLoaded, which places one copy of the prefab under each wheel transform and passes the
 * renderers to AssignMaterial and OnMaterialLoaded. A topper install runs through OnTopperLoaded,
 * and optional coroutines animate either swap while setting the flags read by IsWheelChanging and
 * IsTopperChanging.
 */
using System;
using ELNONEX;
using ELNONEX.Utils;
using System.Collections;
using System.Collections.Generic;
using ELNONEX.RB.Data;
using ELNONEX.Event;
using ELNONEX.Res;
using UnityEngine;


public class CarItemInstaller  : MonoBehaviour
{
	/// <summary>
	/// Car prefab and material paths are built as this prefix plus a relative path plus an
	/// extension, and the bundle name is the same prefix plus the bundle name, lowercased.
	/// </summary>
	private const string CAR_RES_PATH = "Assets/Bundles/Car/";
	private const string TOPPER_RES_PATH = "Assets/Bundles/Topper/TopperModels/";
	/// <summary>
	/// Also used as the prefab extension for wheel prefabs in CreateChildObj and PreloadWheelRes,
	/// not only for toppers.
	/// </summary>
	private const string TOPPER_RES_PATH_PREFAB = ".prefab";
	private const string TOPPER_BUNDLE_NAME = "topper_";

	
	private Transform           m_topperRoot;
	private List<string>        m_preloadPaths       = new List<string>();
	private List<string>        m_preloadBundlePaths = new List<string>();
	private Coroutine           m_changeTopperCoroutine;
	/// <summary>
	/// One slot per wheel, indexed by the order in which OnCarChildLoaded visits the wheel root's
	/// children, so a new animation on a wheel can stop the one already running there.
	/// </summary>
	private Coroutine[]         m_changeWheelCoroutine  = new Coroutine[4];


    /// <summary>
    /// Rest poses captured once by Init; OnCarChildLoaded writes them back before each install so
    /// an offset left by an animation does not carry over.
    /// </summary>
    private Vector3             m_wheelTransFL_Pos;
    private Vector3             m_wheelTransFR_Pos;
    private Vector3             m_wheelTransRL_Pos;
    private Vector3             m_wheelTransRR_Pos;

    private Quaternion          m_wheelTransFL_Rot;
	private Quaternion          m_wheelTransFR_Rot;
	private Quaternion          m_wheelTransRL_Rot;
	private Quaternion          m_wheelTransRR_Rot;

	private GameObject          m_installedTopperGo;
	/// <summary>
	/// Shared by wheel and topper installs, so starting either one replaces the callback stored by
	/// the other.
	/// </summary>
	private Action              OnInstallReady;

	/// <summary>
	/// Outstanding loads for the current wheel install: one for the prefab plus one per material
	/// entry, decremented in OnCarChildLoaded and OnMaterialLoaded.
	/// </summary>
	private int                 m_bundleCount;

	private Action<string>      m_preloadCb;
	/// <summary>
	/// Reset to the full length of the preload list on every PreloadWheelRes call and counted down
	/// by OnPreloadFinish.
	/// </summary>
	private int                 m_preloadCount;

	/// <summary>
	/// Captured when an install starts and read only when its asynchronous load completes.
	/// </summary>
	private bool                m_playWheelAnimation;
	private bool                m_wheelChanging;
	private bool                m_playTopperAnimation;
	private bool                m_topperChanging;

    [HideInInspector]
    public int m_currentPreviewCarId;

    [HideInInspector]
    public string m_currentPreviewCarUnitId;

    /// <summary>
    /// Compared against the incoming SKU so installing the same topper again does no loading;
    /// RemoveTopper sets it to null.
    /// </summary>
    [HideInInspector]
    public string m_currentTopperSku;

    [HideInInspector]
    public string m_currentWheelSku;

    /// <summary>
    /// Lets Init run once, whether it is first reached from Awake or from an install method.
    /// </summary>
    private bool     m_isInit;

	public bool IsWheelChanging { get { return m_wheelChanging; } }
	public bool IsTopperChanging { get { return m_topperChanging; } }


	/// <summary>
	/// Init runs first so the wheel rest poses exist before any install can complete.
	/// </summary>
	void Awake()
	{
		Init();
		for (int i = 0; i < Services.Get<GarageService>().WheelData.items.Length; i++)
		{
			PreloadWheelRes(Services.Get<CarResSettings>().GetWheelItemData(Services.Get<GarageService>().WheelData.items[i].sku));
		}
	}

	private void Init()
	{
        if (m_isInit)
			return;

		m_topperRoot    = transform.Find(CarStructureName.TOPPER_TRANS);
        m_wheelTransFL_Pos  = transform.Find(CarStructureName.WHEEL_FL_TRANS).localPosition;
        m_wheelTransFR_Pos  = transform.Find(CarStructureName.WHEEL_FR_TRANS).localPosition;
        m_wheelTransRL_Pos  = transform.Find(CarStructureName.WHEEL_RL_TRANS).localPosition;
        m_wheelTransRR_Pos  = transform.Find(CarStructureName.WHEEL_RR_TRANS).localPosition;
        m_wheelTransFL_Rot  = transform.Find(CarStructureName.WHEEL_FL_TRANS).localRotation;
        m_wheelTransFR_Rot  = transform.Find(CarStructureName.WHEEL_FR_TRANS).localRotation;
        m_wheelTransRL_Rot  = transform.Find(CarStructureName.WHEEL_RL_TRANS).localRotation;
        m_wheelTransRR_Rot  = transform.Find(CarStructureName.WHEEL_RR_TRANS).localRotation;

        m_isInit = true;
    }


	void Update()
	{

	}

	/// <summary>
	/// Null data is ignored with no event and no callback. A repeat of the current SKU sends
	/// LOCKED_GARAGE false and returns without calling callBack.
	/// </summary>
	public void InstallWheel(WheelItemData data, Action callBack = null, bool playAnimation = false)
	{
		if (data == null)
			return;

		if (m_currentWheelSku == data.sku)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.LOCKED_GARAGE, false);
			return;
		}

        Init();
        m_currentWheelSku       = data.sku;

        OnInstallReady          = callBack;
		m_playWheelAnimation    = playAnimation;
        string bodyTypePath     = "";
        string matPath          = "";

        // The default wheel uses its type and material strings directly as paths; every other
        // wheel maps them through CarResSettings.
        if (data.sku != Services.Get<GarageService>().GetDefaultWheelSku())
        {
            bodyTypePath        = Services.Get<CarResSettings>().GetWheelTypePath(data.wheelType);
            matPath             = Services.Get<CarResSettings>().GetWheelMaterialPath(data.wheelMaterial);
        }
        else
        {
            bodyTypePath        = data.wheelType;
            matPath             = data.wheelMaterial;
        }

        // One count for the prefab plus one per material entry, e.g. matPath "m1;m2" gives 1 + 2 =
        // 3.
        m_bundleCount = 0;
		m_bundleCount++;
		m_bundleCount += GetMaterialCount(matPath, matPath);
		// The same string serves as both asset path and bundle name for the prefab and for the
		// materials.
		CreateChildObj(gameObject, CarStructureName.WHEEL_ROOT, bodyTypePath, bodyTypePath, matPath, matPath);
	}

	/// <summary>
	/// Unlike InstallWheel, null data or an unchanged SKU still invokes callBack at once.
	/// </summary>
	public void InstallTopper(TopperItemData data, Action callBack = null, bool playAnimation = false)
	{
		if (data == null)
		{
			if (callBack != null)
				callBack();
			return;
		}

		if (m_currentTopperSku == data.sku)
		{
			if (callBack != null)
				callBack();
			return;
		}

		Init();
		m_currentTopperSku      = data.sku;
		m_playTopperAnimation   = playAnimation;
		OnInstallReady          = callBack;

		// For a SKU "T01" this loads "Assets/Bundles/Topper/TopperModels/T01.prefab" from bundle
		// "topper_t01".
		string topperResPath    = TOPPER_RES_PATH + data.sku + TOPPER_RES_PATH_PREFAB;
		string topperResName    = TOPPER_BUNDLE_NAME + data.sku;
        
		Services.Get<EventManager>().SendEvent(EGameEvents.LOCKED_GARAGE, true);
		Services.Get<ResourceManager>().LoadBundleAssetAsync(topperResPath, topperResName.ToLower(), OnTopperLoaded, data);
	}

	private void OnTopperLoaded(AssetbundleAssets res, string assetName, object userData)
	{
		// Unlocks the garage before checking the result, so a load that yields no GameObject still
		// releases the lock but never calls OnInstallReady.
		Services.Get<EventManager>().SendEvent(EGameEvents.LOCKED_GARAGE, false);
        GameObject go   = res.asset as GameObject;
		if (null != go)
		{
			if (null != m_installedTopperGo)
			{
				GameObject.Destroy(m_installedTopperGo);
				m_installedTopperGo = null;
			}

            // After SetParent the local transform is reset, so the topper sits at the topper
            // root's origin at five times unit scale whatever its world spawn point.
            m_installedTopperGo = GameObject.Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
            if (null != m_installedTopperGo)
            {
                m_installedTopperGo.transform.SetParent(m_topperRoot);
                m_installedTopperGo.transform.localScale    = Vector3.one * 5.0f;
                m_installedTopperGo.transform.localRotation = Quaternion.identity;
                m_installedTopperGo.transform.localPosition = Vector3.zero;
                ApplyShader.ReassignShader(m_installedTopperGo);
                GameObjectUtils.ChangeLayer(m_installedTopperGo, "Car");

                if (m_playTopperAnimation)
                {
                    // The running animation targets the topper destroyed above, so it is stopped
                    // before one starts on the new instance.
                    if (m_changeTopperCoroutine != null)
                        StopCoroutine(m_changeTopperCoroutine);

                    m_changeTopperCoroutine = StartCoroutine(ChangeTopperAnimation(m_installedTopperGo));
                }

                if (OnInstallReady != null)
                    OnInstallReady();
            }
            else
            {
                if (OnInstallReady != null)
					OnInstallReady();
            }
        }
    }

	public void RemoveTopper()
	{
        // Clearing the SKU lets a later InstallTopper with the same SKU load it again.
        m_currentTopperSku = null;
        if (null != m_installedTopperGo)
        {
            GameObject.Destroy(m_installedTopperGo);
            m_installedTopperGo = null;
        }

        Services.Get<EventManager>().SendEvent(EGameEvents.LOCKED_GARAGE, false);
    }

    /// <summary>
    /// Returns the number of ';'-separated entries, e.g. "m1;m2" gives 2, or 0 when either string
    /// is null or empty or the two split to different counts.
    /// </summary>
    private int GetMaterialCount(string matPath, string matBundleName)
	{
		if (string.IsNullOrEmpty(matPath) || string.IsNullOrEmpty(matBundleName))
		{
			return 0;
		}

		string[] matPathSplit = matPath.Split(';');
		string[] matBundleNameSplit = matBundleName.Split(';');
		if (matPathSplit.Length != matBundleNameSplit.Length)
		{
			return 0;
		}

		return matPathSplit.Length;
	}

	/// <summary>
	/// Assign material
	/// </summary>
	private void AssignMaterial(MeshRenderer[] meshRenders, string matPath, string matBundleName)
	{
		// Each material entry starts its own load, carrying a fresh array sized to the total entry
		// count and its own index, so each callback builds a full material set around its one
		// slot.
		if (meshRenders == null || meshRenders.Length == 0)
		{
			RiDebug.LogErrorFormat("meshRender is null , matPath = {0}", matPath);
			return;
		}

		if (matPath != string.Empty && matBundleName != string.Empty)
		{
			string[] materialPaths         = matPath.Split(';');
			string[] materialBundlePaths   = matBundleName.Split(';');
			if (materialPaths.Length != materialBundlePaths.Length)
			{
				RiDebug.LogErrorFormat("materialPaths count = {0} isn't the same as materialBundlePaths count = {1}", materialPaths.Length, materialBundlePaths.Length);
				return;
			}

			for (int i = 0; i < materialPaths.Length; i++)
			{
				VehicleFactory.MaterialAssetBundleData data = new VehicleFactory.MaterialAssetBundleData();
				data.materials      = new Material[materialPaths.Length];
				data.meshRenderers  = meshRenders;
				data.index          = i;
				Services.Get<ResourceManager>().LoadBundleAssetAsync(CAR_RES_PATH + materialPaths[i] + ".mat", (CAR_RES_PATH + materialBundlePaths[i]).ToLower(), OnMaterialLoaded, data);
			}
		}
	}

	/// <summary>
	/// The loaded material is instantiated, so the change applies to a copy rather than to the
	/// loaded asset.
	/// </summary>
	private void OnMaterialLoaded(AssetbundleAssets res, string assetName, object specificData)
	{
		UnityEngine.Object resObj = res.asset;
		if (null == resObj)
			return;

		Material m = UnityEngine.Object.Instantiate(resObj) as Material;
		VehicleFactory.MaterialAssetBundleData data = (VehicleFactory.MaterialAssetBundleData)specificData;
		// With 3 entries and index 1, slot 1 gets the new copy while slots 0 and 2 are taken from
		// the first renderer's current materials; if that renderer has fewer materials, the loop
		// logs and stops, leaving later slots null.
		for (int i = 0; i < data.materials.Length; i++)
		{
			if (i == data.index)
			{
				data.materials[i] = m;
			}
			else
			{
				if (i >= data.meshRenderers[0].materials.Length)
				{
					RiDebug.LogError("Material path data is wrong. Car : " + assetName);
					break;
				}
				
				data.materials[i] = data.meshRenderers[0].materials[i];
			}
		}

		// The same array goes to every renderer, and null entries are skipped.
		for (int j = 0; j < data.meshRenderers.Length; j++)
		{
			if (data.meshRenderers[j] != null)
			{
				data.meshRenderers[j].materials = data.materials;
				ApplyShader.ReassignShader(data.meshRenderers[j].gameObject);
			}
		}

		m_bundleCount--;
	}

	/// <summary>
	/// Spawn object when install wheel or body
	/// </summary>
	private bool CreateChildObj(GameObject carBodyObj, string RootName, string resPath, string resBundleName, string matPath = "", string matBundleName = "")
	{
		// Returns false without starting a load when resPath is empty or the root child is not
		// found.
		if (resPath == string.Empty)
			return false;

		GameObject bodyRootObj = GameObjectUtils.FindChildByPath(carBodyObj, RootName);
		if (bodyRootObj == null)
		{
			RiDebug.LogErrorFormat("can't find Root obj, RootName = {0}", RootName);
			return false;
		}

		VehicleFactory.CarChildAssetBundleData data = new VehicleFactory.CarChildAssetBundleData();
		data.root               = bodyRootObj;
		data.matPath            = matPath;
		data.matAssetBundleName = matBundleName;
		// The callback data carries the wheel root and material strings to OnCarChildLoaded.
		Services.Get<ResourceManager>().LoadBundleAssetAsync(CAR_RES_PATH + resPath + TOPPER_RES_PATH_PREFAB, (CAR_RES_PATH + resBundleName).ToLower(), OnCarChildLoaded, data);
		return true;
	}

	private void OnCarChildLoaded(AssetbundleAssets res, string assetName, object specificData)
	{
		GameObject go = (GameObject)res.asset;
		if (null == go)
		{
			return;
		}

		VehicleFactory.CarChildAssetBundleData specificData2 = (VehicleFactory.CarChildAssetBundleData)specificData;
		// Sized by child count, including skipped trail children, so trailing entries may stay
		// null; OnMaterialLoaded skips null renderers.
		MeshRenderer[] meshRenders = new MeshRenderer[specificData2.root.transform.childCount];
		int i = 0;
		foreach (Transform tr in specificData2.root.transform)
		{
            if (tr.name.Contains("SpeedTireTrail"))
				continue;

			GameObject obj        = GameObject.Instantiate(go);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale    = Vector3.one;
			// Passing false keeps the local values set above relative to the new parent.
			obj.transform.SetParent(tr, false);
            GameObjectUtils.ChangeLayer(obj, "Car");
            ApplyShader.ReassignShader(obj);

            foreach (Transform child in obj.transform)
            {
                ApplyShader.ReassignShader(child.gameObject);
            }

			// Writes the cached rest pose back to each wheel transform before the swap.
			switch(tr.name)
			{
				case "WheelTransFL":    tr.localPosition = m_wheelTransFL_Pos;  tr.localRotation = m_wheelTransFL_Rot;    break;
                case "WheelTransFR":    tr.localPosition = m_wheelTransFR_Pos;  tr.localRotation = m_wheelTransFR_Rot;    break;
                case "WheelTransRL":    tr.localPosition = m_wheelTransRL_Pos;  tr.localRotation = m_wheelTransRL_Rot;    break;
                case "WheelTransRR":    tr.localPosition = m_wheelTransRR_Pos;  tr.localRotation = m_wheelTransRR_Rot;    break;
            }

			// With animation the old wheel stays until the coroutine swaps it. Without it, the
			// transform's first child is destroyed at once, while the new copy was appended as the
			// last sibling.
			if (m_playWheelAnimation)
			{
				if (m_changeWheelCoroutine[i] != null)
					StopCoroutine(m_changeWheelCoroutine[i]);

                switch(tr.name)
                {
                    case "WheelTransFL":    m_changeWheelCoroutine[i] = StartCoroutine(ChangeWheelAnimation(tr.gameObject, obj));  break;
                    case "WheelTransFR":    m_changeWheelCoroutine[i] = StartCoroutine(ChangeWheelAnimation(tr.gameObject, obj));  break;
                    case "WheelTransRL":    m_changeWheelCoroutine[i] = StartCoroutine(ChangeWheelAnimation(tr.gameObject, obj));  break;
                    case "WheelTransRR":    m_changeWheelCoroutine[i] = StartCoroutine(ChangeWheelAnimation(tr.gameObject, obj));  break;
                }
			}
			else
			{
				GameObject.Destroy(tr.GetChild(0).gameObject);
			}
			meshRenders[i] = obj.GetComponent<MeshRenderer>();
			i++;
		}

		if (specificData2.matPath != string.Empty)
		{
			AssignMaterial(meshRenders, specificData2.matPath, specificData2.matAssetBundleName);
		}

		// Sends LOCKED_GARAGE false once the prefab copies are placed, without waiting for the
		// material loads.
		m_bundleCount--;
		CheckCallback();
        Services.Get<EventManager>().SendEvent(EGameEvents.LOCKED_GARAGE, false);
    }

	private void CheckCallback()
	{
		if (m_bundleCount != 0)
			return;
	}
	

	// Preload asset
	public void PreloadWheelRes(WheelItemData wheelData)
	{
		// Adds the prefab only when both the type and material paths resolve. The shared lists are
		// never cleared, so each call requests every entry added by earlier calls as well.
		if (wheelData == null)
			return;

		string bodyTypePath = Services.Get<CarResSettings>().GetWheelTypePath(wheelData.wheelType);
		string matPath = Services.Get<CarResSettings>().GetWheelMaterialPath(wheelData.wheelMaterial);

		if (!string.IsNullOrEmpty(bodyTypePath) && !string.IsNullOrEmpty(matPath))
		{
			m_preloadPaths.Add(CAR_RES_PATH + bodyTypePath + TOPPER_RES_PATH_PREFAB);
			m_preloadBundlePaths.Add((CAR_RES_PATH + bodyTypePath).ToLower());
		}

		PeloadMaterialPaths(matPath, matPath);
		m_preloadCount = m_preloadPaths.Count;
		for (int i = 0; i < m_preloadPaths.Count; i++)
		{
			Services.Get<ResourceManager>().LoadBundleAssetAsync(m_preloadPaths[i], m_preloadBundlePaths[i], OnPreloadFinish, null);
		}
	}

	/// <summary>
	/// Appends paths and bundle names as parallel lists, e.g. "m1;m2" adds ".../m1.mat" and
	/// ".../m2.mat" with the lowercased bundle names ".../m1" and ".../m2".
	/// </summary>
	private void PeloadMaterialPaths(string matPath, string matBundlePath)
	{
		if (matPath == string.Empty)
			return;

		string[] materialPaths = matPath.Split(';');
		string[] materialBundlePaths = matBundlePath.Split(';');
		for (int i = 0; i < materialPaths.Length; i++)
		{
			m_preloadPaths.Add(CAR_RES_PATH + materialPaths[i] + ".mat");
		}

		for (int j = 0; j < materialBundlePaths.Length; j++)
		{
			m_preloadBundlePaths.Add((CAR_RES_PATH + materialBundlePaths[j]).ToLower());
		}
	}
	/// <summary>
	/// Counts down completed preloads; the loaded asset itself is not used here.
	/// </summary>
	private void OnPreloadFinish(AssetbundleAssets res, string assetName, object specificData)
	{
		m_preloadCount--;
		if (m_preloadCount > 0)
			return;
	}

    /// <summary>
    /// Starts the topper 0.4 units above rest and drops it with a per-frame step v that decreases
    /// by 24.525 × deltaTime² each frame, about 0.0068 at 60 fps, so the fall speeds up. Since v
    /// only decreases, the loop ends through the break that snaps the topper back to rest once it
    /// passes below.
    /// </summary>
    private IEnumerator ChangeTopperAnimation(GameObject topper)
    {
		m_topperChanging    = true;
		
		Vector3 xpos0       = topper.transform.localPosition;
		Vector3 xpos1       = xpos0;
		xpos1.y             += 0.4f;
		float v             = 0.0f;
		do
		{
			xpos1.y         += v;
			if (xpos1.y < xpos0.y)
			{
				xpos1                   = xpos0;
				topper.transform.localPosition = xpos1;
				break;
			}

			topper.transform.localPosition = xpos1;
			yield return null;
			v += -24.525f * (Time.deltaTime * Time.deltaTime);

		} while (v < 1.0f);

		m_topperChanging = false;
		yield return null;
    }

    /// <summary>
    /// Hides the new wheel, spins and slides the old wheel out, reparents and shows the new wheel,
    /// then slides back and spins again; the flag stays true throughout.
    /// </summary>
    private IEnumerator ChangeWheelAnimation(GameObject oldWheelParent, GameObject newWheel)
    {
		m_wheelChanging             = true;

		newWheel.SetActive(false);

        float xpos0                 = oldWheelParent.transform.localPosition.x;
        // The wheel moves outward to 1.75 times its local x, e.g. 0.8 becomes 1.4.
        float xpos1                 = oldWheelParent.transform.localPosition.x * 1.75f;
        // Five half turns, 900 degrees, leave the wheel flipped; the matching five at the end add
        // 900 more, for 1800 degrees in total, returning it to its starting orientation.
        for (int i = 0; i < 5; i++)
        {
            oldWheelParent.transform.Rotate(180.0f, 0.0f, 0.0f);
            yield return null;
        }

        float t = 0.0f;
        do
        {
            // Scaling by 5 makes each slide last about 0.2 seconds; the else branch lands exactly
            // on the target once t reaches 1.
            t                       += Time.deltaTime * 5.0f;
            Vector3 position        = oldWheelParent.transform.localPosition;
            if (t < 1.0f)
            {
                position.x = Mathf.SmoothStep(xpos0, xpos1, t);
            }
            else
            {
                position.x = xpos1;
            }
            oldWheelParent.transform.localPosition = position;
            yield return null;

        } while (t < 1.0f);
		
		// All current children are hidden before the new wheel is shown and parented, so the new
		// wheel is the only one visible.
		for (int i = 0; i < oldWheelParent.transform.childCount; i++)
        {
			oldWheelParent.transform.GetChild(i).gameObject.SetActive(false);
		}
		newWheel.SetActive(true);
		
        newWheel.transform.SetParent(oldWheelParent.transform, false);
        t = 0.0f;
        do
        {
            t                       += Time.deltaTime * 5.0f;
            Vector3 position        = oldWheelParent.transform.localPosition;
            if (t < 1.0f)
            {
                position.x = Mathf.SmoothStep(xpos1, xpos0, t);
            }
            else
            {
                position.x = xpos0;
            }
            oldWheelParent.transform.localPosition = position;
            yield return null;

        } while (t < 1.0f);

        for (int i = 0; i < 5; i++)
        {
            oldWheelParent.transform.Rotate(180.0f, 0.0f, 0.0f);
            yield return null;
        }

        // Every child except the new wheel is destroyed; Unity defers Destroy to the end of the
        // frame, so childCount does not shrink while the loop runs.
        for (int i = 0; i < oldWheelParent.transform.childCount; i++)
        {
            if (oldWheelParent.transform.GetChild(i).gameObject != newWheel)
            {
                GameObject.Destroy(oldWheelParent.transform.GetChild(i).gameObject);
            }
        }

		m_wheelChanging = false;
		yield return null;
	}
}
