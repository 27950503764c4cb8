/*
 * Drives the attached light's intensity from an animation curve, restarting the curve each time
 * the object is enabled and freezing the intensity once the curve has run its length.
 */
using UnityEngine;

public class ExplosionsLightCurves : MonoBehaviour {
    private Light lightSource;
    public AnimationCurve LightCurve = AnimationCurve.EaseInOut(0,0,1,1);
    private bool canUpdate;
    private float startTime;
    public float GraphTimeMultiplier = 1f;
    public float GraphIntensityMultiplier = 1f;

    void Awake() {
        lightSource = GetComponent< Light>();
        lightSource.intensity = LightCurve.Evaluate(0);
    }

    void OnEnable() {
        startTime = Time.time;
        canUpdate = true;
    }

    void Update() {
        float time = Time.time - startTime;
        if (canUpdate) {
            // GraphTimeMultiplier acts as the curve's length in seconds: with 2, after 1 s the
            // curve is read at 0.5.
            float lightIntensity = LightCurve.Evaluate(time / GraphTimeMultiplier) * GraphIntensityMultiplier;
            lightSource.intensity = lightIntensity;
        }
        // The check runs after the write, so the frame that reaches the end still sets the
        // intensity.
        if (time >= GraphTimeMultiplier) {
            canUpdate = false;
        }
    }
}
