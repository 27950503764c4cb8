/*
 * Sets the scene reflection source to a custom cubemap and switches between a garage cubemap and a
 * scene cubemap. Each switch first sets the reflection intensity, 0.3 for the garage and 0.5 for
 * the scene. It then asks ResourceManager to load the cubemap, whose callback assigns the result
 * to RenderSettings.customReflection.
 */
using UnityEngine;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;
using UnityEngine.Rendering;

public class CubemapService {
    private const float CUBEMAP_CUBE_REFLECTION_INTENSITY = 0.3f;
    private const float CUBEMAP_SCENE_REFLECTION_INTENSITY = 0.5f;

    public CubemapService() {
        // Custom mode is what lets RenderSettings.customReflection take effect, so this object has
        // to exist before a switch is useful.
        RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
    }

    public void SwitchToGarageCubemap() {
        SetReflectionIntensity(CUBEMAP_CUBE_REFLECTION_INTENSITY);
        SwitchCubemap("Assets/Bundles/Cubemaps/SimpleCubeMap", ".hdr");
    }


    public void SwitchToSceneCubemap() {
        SetReflectionIntensity(CUBEMAP_SCENE_REFLECTION_INTENSITY);
        SwitchCubemap("Assets/Bundles/Cubemaps/cubemap_scene", ".cubemap");
    }

    private void SetReflectionIntensity(float value) {
        RenderSettings.reflectionIntensity = value;
    }

    private void SwitchCubemap(string cubemapName, string fileExtendName) {
        // The intensity is set before the load is requested, so it can change before the new
        // cubemap is in place.
        Services.Get<ResourceManager>().LoadCubemap(cubemapName, fileExtendName, new ResourceManager.CubemapLoadedCallback(UpdateCubemap), cubemapName.ToLower());
    }

    private void UpdateCubemap(Cubemap cubemap) {
        RenderSettings.customReflection = cubemap;
    }
}
