/*
 * Builds car objects from per-id resource settings and changes a car body's material. Creation
 * looks up the car setting, loads and instantiates its prefab, reassigns shaders and attaches a
 * VehicleInfo that carries the setting. The GameObject-only SetBodyColor later reads that
 * VehicleInfo to get the setting for the object's "Body" child.
 */
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.CarObject
{
    public class CarUtils
    {
        public const string defaultPrefabPath = "Assets/Bundles/Vehicles/Balrog";

        /// <summary>
        /// Does nothing, silently, when the object or its "Body" child is missing. Only a missing
        /// VehicleInfo is logged.
        /// </summary>
        public static void SetBodyColor(GameObject vehicleGameObj, ri.MainGame.TeamType teamType)
        {
            if (vehicleGameObj != null)
            {
                var carBody = GameObjectUtils.FindChildByPath(vehicleGameObj, "Body");
                if (carBody != null)
                {
                    var vehInfo = vehicleGameObj.GetComponent<VehicleInfo>();
                    if (vehInfo != null)
                    {
                        CarUtils.SetBodyColor(carBody, teamType, vehInfo.setting);
                    }
                    else
                    {
                        RiDebug.LogWarning("VehicleInfo NOT Found ! gameObj.name=" + vehicleGameObj.name);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the body or the setting is null. The body then gets the material at
        /// orangeMaterialPath from the setting's material bundle, and shaders are reassigned on the
        /// body. An empty path leaves the material unchanged.
        /// </summary>
        public static void SetBodyColor(GameObject carBodyGameObj, ri.MainGame.TeamType teamType, CarResSettings.Setting carResSetting)
        {
            if (carBodyGameObj != null && carResSetting != null)
            {
                MeshRenderer rendererCarBody = null;
                ri.MainGame.TeamType thatTeam = ri.MainGame.TeamType.Red;

                rendererCarBody = carBodyGameObj.GetComponent<MeshRenderer>();

                if (rendererCarBody.materials == null)
                {
                    rendererCarBody.materials = new Material[1];
                }

                string specifiedMatPath = string.Empty;
                specifiedMatPath = carResSetting.orangeMaterialPath;

                if (!string.IsNullOrEmpty(specifiedMatPath))
                {
                    rendererCarBody.material = Services.Get<ResourceManager>().Load(specifiedMatPath, carResSetting.carMaterialsBundleName) as Material;
                    ApplyShader.ReassignShader(rendererCarBody.gameObject);
                }
            }
        }

        /// <summary>
        /// When a setting exists, its bundle and resource path replace the defaults, and isBullet
        /// appends "_Bullet". For example, resource path "X" loads "X_Bullet.prefab". When there is
        /// no setting, an error is logged and the default path is loaded from the "balrog" bundle
        /// without the bullet suffix. The VehicleInfo then carries a null setting, so a later
        /// GameObject SetBodyColor changes nothing. The method returns null if the prefab fails to
        /// load or instantiate.
        /// </summary>
        public static GameObject CreateVehicleGameObj(int carId, string prefabPath = defaultPrefabPath, bool isBullet = false)
        {

            CarResSettings.Setting carSetting = Services.Get<CarResSettings>().GetSetting(carId);

            string bundleName = "balrog";

            if (carSetting != null)
            {
                bundleName = carSetting.carBundleName;
                prefabPath = carSetting.resourcePath;
                if (isBullet)
                {
                    prefabPath += "_Bullet";
                }
            }
            else
            {
                RiDebug.LogError("The car setting is null, car id : " + carId);
            }

            UnityEngine.Object prefab = Services.Get<ResourceManager>().Load(prefabPath + ".prefab", bundleName);

            if (null != prefab)
            {
                GameObject vehicleGameObj = Object.Instantiate(prefab) as GameObject;
                if (vehicleGameObj != null)
                {
                    ApplyShader.ReassignShader(vehicleGameObj);
                    VehicleInfo vehInfo = vehicleGameObj.AddComponent<VehicleInfo>();
                    vehInfo.setting = carSetting;

                    return vehicleGameObj;
                }
            }
            return null;
        }
    }
}
