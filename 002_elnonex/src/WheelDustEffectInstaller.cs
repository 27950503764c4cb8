/*
 * Adds dust particles to a car's wheels and controls how visible they are. InstallDustEffect
 * starts an asynchronous bundle load. When the prefab arrives, OnLoaded places one copy at the
 * WHEEL_RL_TRANS wheel and one at the WHEEL_RR_TRANS wheel, under the wheel root. It keeps their
 * particle systems in dustParticleSystem and starts them at alpha 0. SetDustEffect can be called
 * before or after that load, since it skips empty entries.
 */
using UnityEngine;
using ELNONEX;
using ELNONEX.Res;
using ELNONEX.Utils;

public class WheelDustEffectInstaller : MonoBehaviour
{
    const string PATH_NAME = "Assets/Bundles/Car/DustEffect/wheel_dust.prefab";
    const string BUNDLE_NAME = "assets/bundles/car/dusteffect/wheel_dust";

    //It's the same with the [WheelCraft] number. 0 for left, 1 for right.
    public ParticleSystem[] dustParticleSystem = new ParticleSystem[2];
                                                  
    /// <summary>
    /// Install the Dust effect on vehicle's wheel 
    /// </summary>                                
    public void InstallDustEffect()
    {
        // Returns at once; the copies exist only after OnLoaded runs, so dustParticleSystem stays
        // empty until then.
        Services.Get<ResourceManager>().LoadBundleAssetAsync(PATH_NAME, BUNDLE_NAME, OnLoaded);
    }

    void OnLoaded(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject obj = res.asset as GameObject;
        // If the asset is missing or isn't a GameObject, nothing is installed and both entries
        // stay null.
        if (null != obj)
        {
            Transform wheels_Parent = this.transform.Find(CarStructureName.WHEEL_ROOT);
            Transform WheelCraft_0 = this.transform.Find(CarStructureName.WHEEL_RL_TRANS);
            Transform WheelCraft_1 = this.transform.Find(CarStructureName.WHEEL_RR_TRANS);
            
            // Install the Dust Effect to WheelCraft_0 and WheelCraft_1
            GameObject objInst = GameObject.Instantiate(obj);
            objInst.transform.SetParent(wheels_Parent);
            objInst.transform.position = WheelCraft_0.transform.position;
            // Tilts the emitter 80 degrees about X, starting from the wheel's own rotation.
            objInst.transform.eulerAngles = WheelCraft_0.transform.eulerAngles + new Vector3(80,0,0);
            objInst.transform.localScale = Vector3.one;
            dustParticleSystem[0] = objInst.GetComponent<ParticleSystem>();
            
            objInst = GameObject.Instantiate(obj);
            objInst.transform.SetParent(wheels_Parent);
            objInst.transform.position = WheelCraft_1.transform.position;
            objInst.transform.eulerAngles = WheelCraft_1.transform.eulerAngles + new Vector3(80,0,0);
            objInst.transform.localScale = Vector3.one;
            dustParticleSystem[1] = objInst.GetComponent<ParticleSystem>();
            
            // Shaders are reassigned once for the whole wheel root, after both copies are under
            // it.
            ApplyShader.ReassignShader(wheels_Parent.gameObject);

            // Starts with alpha 0, so the dust is invisible until a caller raises it.
            SetDustEffect(0);
        }
    }

    /// <summary>
    /// Set the alpha of the emission color of the particle
    /// </summary>
    /// <param name="alpha"></param>
    public void SetDustEffect(float alpha)
    {
        if (dustParticleSystem != null)
        {
            for (int i=0; i<dustParticleSystem.Length; i++)
            {
                if (dustParticleSystem[i] != null)
                {
                    // startColor and its color are value copies, so the alpha is changed on the
                    // copy and then written back through a MainModule; changing the copy alone
                    // would have no effect.
                    ParticleSystem.MinMaxGradient EmissionColor = dustParticleSystem[i].main.startColor;
                    Color currentColor = EmissionColor.color;
                    currentColor.a = alpha;
                    EmissionColor.color = currentColor;
                    ParticleSystem.MainModule main = dustParticleSystem[i].main;
                    main.startColor = EmissionColor;
                }
            }
        }
    }
}
