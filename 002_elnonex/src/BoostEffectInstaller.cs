/*
 * Controls a car's boost visuals: a boost prefab loaded asynchronously, the engine-glow child, the
 * exhaust pipe flames and the camera motion blur. InstallBoostEffect starts the load.
 * OnBoostLoaded places the prefab under the boost trail root and gathers its TrailRenderers and
 * ParticleSystems, and Update reads those arrays every frame. Trails lengthen or shorten by fading
 * a shared trail time. Disabled particles get transparent start colours and stay active until the
 * longest start lifetime has passed. The glow object is switched opposite to whichever effect was
 * last shown or hidden. The particle, trail and reduce methods do nothing until a load has
 * completed, and EnablePipeflames needs CatchPipeflames first.
 */
using UnityEngine;
using System;

using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Service;
using ELNONEX.Res;
using ELNONEX.Event;

public class BoostEffectInstaller : MonoBehaviour
{
    private Transform                        m_pipeFlameRoot = null;
    private Transform                        m_boostTrailRoot = null;
    /// <summary>
    /// Trails inside the installed prefab. This stays null until the first load completes, and
    /// Update skips all trail work while it is null.
    /// </summary>
    private TrailRenderer[]                  m_installedBoostTrails;
    private ParticleSystem[]                 m_installedBoostParticles;
    private ParticleSystem[]                 m_pipeflameParticles;
    private GameObject                       m_installedBoostTrailGo;
    /// <summary>
    /// Set by InstallBoostEffect and invoked only when a load succeeds. Each install replaces it,
    /// including with null when no callback is passed.
    /// </summary>
    private Action 							 OnBoostReady = null;

    /// <summary>
    /// Lifetime in seconds written to every trail each frame. It is clamped to 0..3, so a shorter
    /// value gives a shorter visible trail.
    /// </summary>
    private float                            m_trailTime;
    private bool                             m_enableTrail;

    /// <summary>
    /// The trail time moves by 2.5 per second, so a full fade between 0 and 3 takes 1.2 seconds.
    /// </summary>
    private float                            m_fadeSpeed = 2.5f;

    /// <summary>
    /// While this is false, Update advances m_particleCurrentTime towards m_particlesTotalTime and
    /// then hides the particles.
    /// </summary>
    private bool                             m_enableParticles;
    /// <summary>
    /// Longest start lifetime among the installed systems, for example 1.2 for lifetimes of 0.5 and
    /// 1.2. Particles emitted before a disable therefore get time to expire before their objects
    /// are switched off.
    /// </summary>
    private float                            m_particlesTotalTime;
    private float                            m_particleCurrentTime;
    /// <summary>
    /// Optional glow object. It is activated whenever particles or trails are hidden and
    /// deactivated when they are shown.
    /// </summary>
    private GameObject m_trailGlowEffect;

    public bool IsEnableTrail
    {
        get { return m_enableTrail; }
    }

    void Awake()
    {
        // Both roots are looked up by child name. The boost trail root must exist, because it is
        // dereferenced on the next lookup.
        m_pipeFlameRoot = transform.Find(CarStructureName.PIPE_FLAME_ROOT);
        m_boostTrailRoot = transform.Find(CarStructureName.BOOST_TRAIL_TRANS);
        // The glow is found only if a child with this name is already under the trail root when
        // Awake runs; otherwise m_trailGlowEffect stays null and every glow toggle is skipped.
        Transform tmp = m_boostTrailRoot.Find("engine_glow(Clone)");
        if (tmp != null)
        {
            m_trailGlowEffect = m_boostTrailRoot.Find("engine_glow(Clone)").gameObject;
        }
        // This runs after m_pipeFlameRoot is found because it may deactivate that root and clear
        // the reference.
        DisableEffectByQuality();
    }

    /// <summary>
    /// Returns the largest startLifetimeMultiplier among the installed systems, or 0 when none are
    /// installed or the array is empty.
    /// </summary>
    float GetParticleTime()
    {
        if (m_installedBoostParticles == null)
        {
            return 0;
        }

        float currentTime = 0;
        for (int i = 0; i < m_installedBoostParticles.Length; i++)
        {
            if (m_installedBoostParticles[i].main.startLifetimeMultiplier > currentTime)
            {
                currentTime = m_installedBoostParticles[i].main.startLifetimeMultiplier;
            }
        }

        return currentTime;
    }

    void Update()
    {
        // The countdown runs only while particles are installed and disabled.
        // EnableInstalledBoostParticles resets it to 0 when particles switch from enabled to
        // disabled.
        if (m_installedBoostParticles != null && m_enableParticles == false)
        {
            m_particleCurrentTime += Time.deltaTime;
            
            // The objects are hidden once, after the longest lifetime has elapsed. Visibility is
            // read from the first system only, so later frames skip this branch.
            if (m_particleCurrentTime >= m_particlesTotalTime && GetParticleEffectVisible())
            {
                VisibleParticleEffect(false);
            }
        }
        
        if (m_installedBoostTrails != null)
        {
            if (m_enableTrail)
            {
                // At 60 fps each frame adds 2.5/60, about 0.042, so the trail grows gradually
                // rather than appearing at full length.
                m_trailTime += Time.deltaTime * m_fadeSpeed;
            }
            else
            {
                m_trailTime -= Time.deltaTime * m_fadeSpeed;
            }

            // The clamp keeps the time in 0..3 however long the flag stays set, so a later fade
            // always starts from at most 3.
            m_trailTime = Mathf.Clamp(m_trailTime, 0.0f, 3.0f);

            for (int i = 0; i < m_installedBoostTrails.Length; i++)
            {
                // Null entries are skipped, including trail components that Unity has destroyed.
                if (null != m_installedBoostTrails[i])
                {
                    m_installedBoostTrails[i].time = m_trailTime;
                }
            }

            // Trails are deactivated only after they have fully shrunk to 0, which also brings the
            // glow back.
            if (m_trailTime <= 0.0f && GetTrailEffectVisible())
            {
                VisibleTrailEffect(false);
            }
        }
    }

    /// <summary>
    /// Acts only at Low quality. Clearing m_pipeFlameRoot means a later CatchPipeflames finds
    /// nothing, so EnablePipeflames becomes a no-op.
    /// </summary>
    private void DisableEffectByQuality()
    {
        // Low quality turns off car lights and pipe flames for good.
        QualityService.QualityType tmpQT = Services.Get<QualityService>().GameQualityType;
        if (QualityService.QualityType.Low == tmpQT)
        {
            GameObject lightRoot = GameObjectUtils.FindChild(this.gameObject, CarStructureName.LIGHT_ROOT);
            if (lightRoot != null)
            {
                lightRoot.SetActive(false);
            }
			lightRoot = null;
            if (m_pipeFlameRoot != null)
            {
                m_pipeFlameRoot.gameObject.SetActive(false);
            }
			m_pipeFlameRoot = null;
        }
    }

    /// <summary>
    /// The callback is stored before the load starts, and data is passed through as userData. The
    /// loaded asset arrives later in OnBoostLoaded.
    /// </summary>
    public void InstallBoostEffect(BoostEffectData data, Action callBack = null)
    {
        this.OnBoostReady = callBack;
        Services.Get<ResourceManager>().LoadBundleAssetAsync(data.resPath, data.bundleName, OnBoostLoaded, data);
    }

    private void OnBoostLoaded(AssetbundleAssets res, string assetName, object userData)
    {
        // Any previous boost instance is destroyed first, so at most one is installed under the
        // trail root.
        if (null != m_installedBoostTrailGo)
        {
            DestroyImmediate(m_installedBoostTrailGo);
            m_installedBoostTrailGo = null;
        }

        GameObject boostTrailPrefab = res.asset as GameObject;
        if (null != boostTrailPrefab)
        {
            m_installedBoostTrailGo = Instantiate(boostTrailPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (null != m_installedBoostTrailGo)
            {
                // Parenting followed by the local transform resets makes the effect sit exactly at
                // the trail root's origin and orientation with unit scale.
                m_installedBoostTrailGo.transform.SetParent(m_boostTrailRoot);
                m_installedBoostTrailGo.transform.localScale = Vector3.one;
                m_installedBoostTrailGo.transform.localRotation = Quaternion.identity;
                m_installedBoostTrailGo.transform.localPosition = Vector3.zero;

                // Only components on active objects are collected, because includeInactive is left
                // at its default of false.
                m_installedBoostTrails = m_installedBoostTrailGo.GetComponentsInChildren<TrailRenderer>();
                m_installedBoostParticles = m_installedBoostTrailGo.GetComponentsInChildren<ParticleSystem>();

                // The total time is taken before hiding, so newly loaded particles start inactive
                // with the glow shown until EnableInstalledBoostParticles(true).
                m_particlesTotalTime = GetParticleTime();
                VisibleParticleEffect(false);

                ApplyShader.ReassignShader(m_installedBoostTrailGo);

                GameObjectUtils.ChangeLayer(m_installedBoostTrailGo, "Car");

                if (this.OnBoostReady != null)
                {
                    this.OnBoostReady();
                }
            }
        }
    }

    /// <summary>
    /// Caches the particle systems under the pipe flame root for EnablePipeflames. When that root
    /// is missing or was cleared for Low quality, the array stays null.
    /// </summary>
    public void CatchPipeflames()
    {
        if (null != m_pipeFlameRoot)
        {
            m_pipeflameParticles = m_pipeFlameRoot.GetComponentsInChildren<ParticleSystem>();
        }
    }

    public void EnablePipeflames(bool p_enable)
    {
        if (m_pipeflameParticles != null)
        {
            for (int i = 0; i < m_pipeflameParticles.Length; i++)
            {
                var main = m_pipeflameParticles[i].main;
                // Only the alpha changes. The RGB of the current single colour is kept and alpha
                // is set to 1 when enabled or 0 when disabled, so the flames fade without their
                // objects being toggled.
                main.startColor = new ParticleSystem.MinMaxGradient(p_enable ? new Color(main.startColor.color.r, main.startColor.color.g, main.startColor.color.b, 1) : new Color(main.startColor.color.r, main.startColor.color.g, main.startColor.color.b, 0));
            }
        }
    }

    /// <summary>
    /// Activates or deactivates every installed particle object and sets the glow to the opposite
    /// state.
    /// </summary>
    private void  VisibleParticleEffect(bool visible)
    {
        if (m_installedBoostParticles == null)
        {
            return;
        }
        
        for (int i = 0; i < m_installedBoostParticles.Length; i++)
        {
            m_installedBoostParticles[i].gameObject.SetActive(visible);
        }

        if (m_trailGlowEffect != null)
        {
            m_trailGlowEffect.SetActive(!visible);
        }
    }

    /// <summary>
    /// Returns false when nothing is installed; otherwise it reports only the first system's own
    /// active flag.
    /// </summary>
    private bool GetParticleEffectVisible()
    {
        if (m_installedBoostParticles == null || m_installedBoostParticles.Length == 0)
        {
            return false;
        }
        return m_installedBoostParticles[0].gameObject.activeSelf;
    }

    /// <summary>
    /// Works like VisibleParticleEffect for the trails but skips null entries.
    /// </summary>
    private void VisibleTrailEffect(bool visible)
    {
        if (m_installedBoostTrails == null)
        {
            return;
        }

        for (int i = 0; i < m_installedBoostTrails.Length; i++)
        {
            if (null != m_installedBoostTrails[i])
            {
                m_installedBoostTrails[i].gameObject.SetActive(visible);
            }
        }

        if (m_trailGlowEffect != null)
        {
            m_trailGlowEffect.SetActive(!visible);
        }

    }

    private bool GetTrailEffectVisible()
    {
        if (m_installedBoostTrails == null || m_installedBoostTrails.Length == 0)
        {
            return false;
        }
        return m_installedBoostTrails[0].gameObject.activeSelf;
    }

    /// <summary>
    /// Hides the particles at once instead of waiting for their lifetime. Because they are no
    /// longer visible afterwards, Update's countdown never hides them again.
    /// </summary>
    public void DisableBoostParticleImmediately()
    {
        m_enableParticles = false;
        VisibleParticleEffect(false);
    }

    public void EnableInstalledBoostParticles(bool p_enable)
    {
        // The timer restarts only when particles change from enabled to disabled, so repeated
        // disable calls do not extend the wait.
        if(p_enable == false)
        {
            if(m_enableParticles != p_enable)
            {
                m_particleCurrentTime = 0.0f;
            }
        }
        else
        {
            // The objects are activated before the visibility check below, so enabling always
            // reaches the colour changes.
            VisibleParticleEffect(true);
        }

        m_enableParticles = p_enable;

        // If the first system is inactive, for example after Update or
        // DisableBoostParticleImmediately hid it, disabling leaves the colours untouched.
        if (!GetParticleEffectVisible())
            return;
  
        if (m_installedBoostParticles != null)
        {
            for (int i = 0; i < m_installedBoostParticles.Length; i++)
            {
                if (null != m_installedBoostParticles[i])
                {   
                    // Gradient and RandomColor modes keep their colour keys, while every alpha key
                    // is forced to 1 or 0. For example, alpha keys (0 at time 0, 0.2 at time 1)
                    // become 0 at both times when disabling.
                    if (m_installedBoostParticles[i].main.startColor.mode == ParticleSystemGradientMode.Gradient
                        || m_installedBoostParticles[i].main.startColor.mode == ParticleSystemGradientMode.RandomColor)
                    {
                        #region gradient
                        Gradient borginGradient = m_installedBoostParticles[i].main.startColor.gradient;
                        GradientColorKey[] gradientColorKeys = new GradientColorKey[borginGradient.colorKeys.Length];
                        for (int ii = 0; ii < borginGradient.colorKeys.Length; ii++)
                        {
                            gradientColorKeys[ii] = borginGradient.colorKeys[ii];
                        }



                        GradientAlphaKey[] gradientAlphaKeys = new GradientAlphaKey[borginGradient.alphaKeys.Length];
                        for (int ii = 0; ii < borginGradient.alphaKeys.Length; ii++)
                        {
                            gradientAlphaKeys[ii] = borginGradient.alphaKeys[ii];
                            gradientAlphaKeys[ii].alpha = (p_enable ? 1 : 0);
                        }


                        // The edited keys go into a new Gradient, which is then installed through
                        // a fresh MinMaxGradient.
                        borginGradient = new Gradient();
                        borginGradient.SetKeys(gradientColorKeys, gradientAlphaKeys);

                        ParticleSystem.MinMaxGradient aaa;
                        aaa = new ParticleSystem.MinMaxGradient();
                        // The original mode is copied so that a RandomColor system stays
                        // RandomColor.
                        aaa.mode = m_installedBoostParticles[i].main.startColor.mode;
                        aaa.gradient = borginGradient;

                        
                        // The main module is written through this local copy, and the assignment
                        // changes the particle system itself.
                        var tempMain = m_installedBoostParticles[i].main;
                        tempMain.startColor = aaa;

                        #endregion

                    }
                    else if (m_installedBoostParticles[i].main.startColor.mode == ParticleSystemGradientMode.TwoColors)
                    {
                        #region Apply gradiant by gradiant mode
                        // TwoColors mode keeps both endpoint RGB values and sets their alpha to 1
                        // or 0.
                        ParticleSystem.MinMaxGradient backupGradient = m_installedBoostParticles[i].main.startColor;
                        
                        Color firstColor = p_enable ? new Color(backupGradient.colorMin.r, backupGradient.colorMin.g, backupGradient.colorMin.b, 1) : new Color(backupGradient.colorMin.r, backupGradient.colorMin.g, backupGradient.colorMin.b, 0);
                        Color secondColor = p_enable ? new Color(backupGradient.colorMax.r, backupGradient.colorMax.g, backupGradient.colorMax.b, 1) : new Color(backupGradient.colorMax.r, backupGradient.colorMax.g, backupGradient.colorMax.b, 0);

                        var tempMain = m_installedBoostParticles[i].main;
                        tempMain.startColor = new ParticleSystem.MinMaxGradient(firstColor, secondColor);

                        #endregion
                    }
                    else if(m_installedBoostParticles[i].main.startColor.mode == ParticleSystemGradientMode.Color)
                    {
                        // Color mode does not fade. The object is switched on or off directly, so
                        // disabling hides these particles immediately.
                        m_installedBoostParticles[i].gameObject.SetActive(p_enable); // enable particle on/off
                    }
                    else
                    {
                        // Any other mode is replaced by a single constant colour built from the
                        // current colour's RGB with alpha 1 or 0.
                        Color firstColor = p_enable ? new Color(m_installedBoostParticles[i].main.startColor.color.r, m_installedBoostParticles[i].main.startColor.color.g, m_installedBoostParticles[i].main.startColor.color.b, 1) : new Color(m_installedBoostParticles[i].main.startColor.color.r, m_installedBoostParticles[i].main.startColor.color.g, m_installedBoostParticles[i].main.startColor.color.b, 0);

                        var tempMain = m_installedBoostParticles[i].main;
                        tempMain.startColor = new ParticleSystem.MinMaxGradient(firstColor);
                    }


                }
            }
        }
    }

    /// <summary>
    /// Enabling reactivates the trails at once so they can grow. Disabling only clears the flag,
    /// and Update shrinks the trails and then hides them.
    /// </summary>
    public void EnableTrail(bool p_enable)
    {
        m_enableTrail = p_enable;

        if (m_enableTrail)
        {
            VisibleTrailEffect(true);
        }
    }

    /// <summary>
    /// This and the next two methods forward to the car camera's controller and do nothing while no
    /// car camera is set.
    /// </summary>
    public void EnableMotionBlur(bool pEnable)
    {
        if (Services.Get<MainGameDataManager>().CarCamera != null)
        {
            Services.Get<MainGameDataManager>().CarCamera.CameraCtrl.EnableMotionBlur(pEnable);
        }
    }

    public void SetMotionBlurSampleDist(float dist)
    {
        if (Services.Get<MainGameDataManager>().CarCamera != null)
        {
            Services.Get<MainGameDataManager>().CarCamera.CameraCtrl.SetMotionBlurSampleDist(dist);
        }
    }

    public void SetMotionBlurStrength(float strength)
    {
        if (Services.Get<MainGameDataManager>().CarCamera != null)
        {
            Services.Get<MainGameDataManager>().CarCamera.CameraCtrl.SetMotionBlurStrength(strength);
        }
    }

    /// <summary>
    /// Scales the particle cap with truncation: 100 at ratio 0.33 gives 33. Repeated calls
    /// compound, and unlike the other reduce methods this loop does not skip null entries.
    /// </summary>
    public void ReduceParticlesNumber(float ratio)
    {
        if (m_installedBoostParticles != null)
        {
            for (int i = 0; i < m_installedBoostParticles.Length; i++)
            {
                var main = m_installedBoostParticles[i].main;
                main.maxParticles = (int)(main.maxParticles * ratio);
            }
        }
    }

    /// <summary>
    /// Scales the lifetime multiplier and rebuilds startLifetime from its constantMin and
    /// constantMax scaled by the ratio; constants 1 and 2 at ratio 0.5 become 0.5 to 1.
    /// m_particlesTotalTime is not recomputed, so Update's hide delay keeps the lifetime measured
    /// at load.
    /// </summary>
    public void ReduceParticleTime(float ratio)
    {
        if (m_installedBoostParticles == null)
        {
            return;
        }

        for (int i = 0; i < m_installedBoostParticles.Length; i++)
        {
            if (null != m_installedBoostParticles[i])
            {
                var main = m_installedBoostParticles[i].main;
                main.startLifetimeMultiplier = (main.startLifetimeMultiplier * ratio);
                main.startLifetime = new ParticleSystem.MinMaxCurve(main.startLifetime.constantMin * ratio, main.startLifetime.constantMax * ratio);
            }
        }
    }

    /// <summary>
    /// Scales the emission rate the same way: a rate of 20 to 40 at ratio 0.5 becomes 10 to 20, and
    /// repeated calls compound.
    /// </summary>
    public void ReduceParticleEmitterRate(float ratio)
    {
        if (m_installedBoostParticles == null)
        {
            return;
        }

        for (int i = 0; i < m_installedBoostParticles.Length; i++)
        {
            if (null != m_installedBoostParticles[i])
            {
                var emission = m_installedBoostParticles[i].emission;
                emission.rateOverTimeMultiplier = emission.rateOverTimeMultiplier * ratio;
                emission.rateOverTime = new ParticleSystem.MinMaxCurve(emission.rateOverTime.constantMin * ratio, emission.rateOverTime.constantMax * ratio);
            }
        }
    }
}
