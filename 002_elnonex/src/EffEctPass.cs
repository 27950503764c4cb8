/*
 * Plays a two-stage ghost effect over a car. Play clones the car, halts the clone's vehicle
 * updates, hides its topper and boost trail, and paints its body and wheels with one shared
 * material. The clone then stands in for the hidden car while iTween ramps _Alpha from 0 to 1.
 * After that the car reappears and a second tween drives _Value from 1 to 0, with _Alpha
 * following, before the clone is destroyed. Update keeps the clone's local pose on the car
 * throughout, and Reset aborts midway.
 */
using UnityEngine;
using System.Collections;

public class EffEctPass : MonoBehaviour {
    [SerializeField]
    Material material_X;

    GameObject m_carOriginal;
    GameObject m_carEffect;

    [SerializeField]
    float PLAY_TIME = 0.5f;

    [SerializeField]
    float PLAY_TIME_STEP2 = 1f;

    void Update()
    {
        if( m_carOriginal != null && m_carEffect != null)
        {
            m_carEffect.transform.localPosition = m_carOriginal.transform.localPosition;
            m_carEffect.transform.localRotation = m_carOriginal.transform.localRotation;
        }
    }

    public void Play(GameObject carObj)
    {
        m_carOriginal = carObj;
        // The clone is a full copy, so its vehicle component must be halted to keep it from
        // simulating on its own.
        m_carEffect = Instantiate<GameObject>(m_carOriginal);
        m_carEffect.GetComponent<BulletVehicle>().StopUpdate = true;
        m_carEffect.transform.localPosition = m_carOriginal.transform.localPosition;
        m_carEffect.transform.localRotation = m_carOriginal.transform.localRotation;
        // Scaled up by 1% so the overlay sits just outside the original's surfaces.
        m_carEffect.transform.localScale = m_carOriginal.transform.localScale * 1.01f;
     
        var topper    = m_carEffect.transform.Find("TopperRoot");
        var boostTrail = m_carEffect.transform.Find("BoostTrailRoot");

        if( null != topper && null != boostTrail)
        {
            topper.gameObject.SetActive(false);
            boostTrail.gameObject.SetActive(false);
        }

        var bodyRenderer = m_carEffect.transform.Find("BodyRoot/BodyRenderer").GetComponent<Renderer>();
        Material[] mts = bodyRenderer.materials;

        // Every slot gets the same material asset, so the tweens below change all slots at once.
        for(int i = 0; i< bodyRenderer.materials.Length; ++i )
        {
            mts[i] = material_X;
        }

        bodyRenderer.materials = mts;

        var wheels = m_carEffect.transform.Find("WheelRoot");
        for (int i = 0; i < 4; i++)
        {
            var wheel = wheels.GetChild(i);
            if (wheel == null)
                continue;

            bodyRenderer = wheel.GetComponentInChildren<Renderer>();

            for (int j = 0; j < bodyRenderer.materials.Length; j++)
            {
                mts[j] = material_X;
            }

            bodyRenderer.materials = mts;
        }

        ApplyShader.ReassignShader(m_carEffect);

        // These start values leave the clone invisible until the first tween raises _Alpha.
        material_X.SetFloat("_Value", 1f);
        material_X.SetFloat("_Alpha", 0f);

        Show();
    }

    void Show()
    {
        m_carEffect.SetActive(true);
        m_carOriginal.SetActive(false);

        Hashtable hash = new Hashtable();
        hash.Add("time", PLAY_TIME);
        hash.Add("from", 0f);
        hash.Add("to", 1f);
        // iTween calls these methods by name, so renaming the methods below breaks the effect
        // without a compile error.
        hash.Add("onupdate", "SetMaterialAlphaValue");
        hash.Add("oncomplete", "SetMaterialAlphaValueFinish");

        iTween.ValueTo(this.gameObject, hash);
    }

    void SetMaterialAlphaValue(float value)
    {
        material_X.SetFloat("_Alpha", value);
    }

    void SetMaterialAlphaValueFinish()
    {
        m_carOriginal.SetActive(true);

        Hashtable hash = new Hashtable();
        hash.Add("time", PLAY_TIME_STEP2);
        hash.Add("from", 1f);
        hash.Add("to", 0f);
        hash.Add("onupdate", "SetMaterialAlphaValueStep2");
        hash.Add("oncomplete", "SetMaterialValueStep2Finish");
      
        iTween.ValueTo(this.gameObject, hash);
    }

    void SetMaterialAlphaValueStep2(float value)
    {
        material_X.SetFloat("_Value", value);
        // Maps the tween's 1→0 onto _Alpha 1→0.7; for example, at value 0.5, _Alpha is 0.85.
        material_X.SetFloat("_Alpha", value * 0.3f + 0.7f);
    }

    void SetMaterialValueStep2Finish()
    {
        // Restores the shared material to the values Play set, because the asset itself was
        // changed.
        material_X.SetFloat("_Value", 1f);
        material_X.SetFloat("_Alpha", 0f);

        m_carOriginal = null;
        DestroyObject(m_carEffect);
    }

    public void Reset()
    {
        if (m_carEffect != null)
        {
            DestroyObject(m_carEffect);
            m_carEffect = null;
        }

        if (m_carOriginal != null)
        {
            // Reset leaves the original car hidden rather than showing it again.
            m_carOriginal.SetActive(false);
        }

        iTween.Stop(this.gameObject);
    }
}
