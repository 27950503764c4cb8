/*
 * Cross-fades a car from one skin to another. Play clones the new car's body renderer and parents
 * it inside the original's body. It gives the clone the pass material, keeping the new skin's
 * texture and colour, and tweens _Value from 0 to 1. On completion it hides the original, shows
 * the new car, calls the optional callback and destroys the clone.
 */
using UnityEngine;
using System.Collections;
using System;

public class EffectCarSkinChange : MonoBehaviour 
{
    [SerializeField]
    Material m_materialPass;

    GameObject m_carEffect;

    Material m_carMat;

    GameObject m_carOriginal;
    GameObject m_carNew;

    Action m_finishCb;

    [SerializeField]
    float PLAY_TIME = 1f;

    public void Play(GameObject carOriginal, GameObject carNew, Action finishCb = null)
    {
        if (carOriginal == null || carNew == null)
        {
            RiDebug.LogErrorFormat("carOriginal  = {0} or carNew  = {1} is null", carOriginal, carNew);
            return;
        }

        m_carOriginal = carOriginal;
        m_carNew = carNew;
        m_finishCb = finishCb;

        m_carOriginal.SetActive(true);
        m_carNew.SetActive(false);

        // An unfinished earlier play is cancelled here: its clone is destroyed and tweens on this
        // object are stopped before starting over.
        if (m_carEffect != null)
        {
            Destroy(m_carEffect);
        }
        iTween.Stop(this.gameObject);

        m_carEffect = Instantiate<GameObject>(m_carNew.transform.Find("BodyRoot/BodyRenderer").gameObject);
        m_carEffect.transform.SetParent(carOriginal.transform.Find("BodyRoot"), false);
        Renderer r = m_carEffect.GetComponent<Renderer>();
        // Texture and colour are read before the swap so the pass material shows the new skin.
        Texture mtex = r.material.mainTexture;
        Color mcolor = r.material.color;
        r.materials = new Material[1];
        r.material = m_materialPass;
        r.material.mainTexture = mtex;
        r.material.color = mcolor;
        // Reading r.material gives a per-renderer instance, so tweening it leaves the
        // m_materialPass asset untouched.
        m_carMat = m_carEffect.GetComponent<Renderer>().material;

        ApplyShader.ReassignShader(m_carEffect);

        m_carMat.SetFloat("_Value", 0f);

        Hashtable hash = new Hashtable();
        hash.Add("time", PLAY_TIME);
        hash.Add("from", 0f);
        hash.Add("to", 1f);
        hash.Add("onupdate", "SetMaterialValue");
        hash.Add("oncomplete", "SetMaterialValueFinish");
      
        iTween.ValueTo(this.gameObject, hash);
    }

    public void Reset()
    {
        if (m_carOriginal != null)
        {
            m_carOriginal.SetActive(false);
        }

        if (m_carNew != null)
        {
            m_carNew.SetActive(false);
        }

        if (m_carEffect != null)
        {
            Destroy(m_carEffect);
        }

        iTween.Stop(this.gameObject);
    }


    void SetMaterialValueFinish()
    {
        m_carOriginal.SetActive(false);
        m_carNew.SetActive(true);

        if (m_finishCb != null)
        {
            m_finishCb();
        }

        DestroyObject(m_carEffect);
    }

    void SetMaterialValue(float value)
    {
        m_carMat.SetFloat("_Value", value);
    }
}
