/*
 * Fades a CanvasGroup from fromAlpha to toAlpha with an iTween ValueTo, whose update and complete
 * handlers are called by name on this object. Begin first snaps the alpha to the start value.
 * Close clears the callback and stops the tween by name, so no completion is reported.
 */
using System;
using System.Collections;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class UiTweenAlpha : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public float toAlpha = 1.0f;
    public float fromAlpha = 0.0f;
    public float alphaTime = 0.4f;
    public float delay = 0.0f;
    private Action _callback = null;

    public void Begin(Action callback)
    {
        _callback = callback;
        canvasGroup.alpha = fromAlpha;

        Hashtable hashMap = new Hashtable();
        hashMap.Add("time", alphaTime);
        hashMap.Add("from", fromAlpha);
        hashMap.Add("to", toAlpha);
        hashMap.Add("delay", delay);
        // The name lets Close stop this tween alone.
        hashMap.Add("name", "ValueTo");
        hashMap.Add("onupdate", "OnAlphaUpdate");
        hashMap.Add("onupdatetarget", gameObject);
        hashMap.Add("oncomplete", "OnComplete");
        hashMap.Add("oncompletetarget", gameObject);

        iTween.ValueTo(gameObject, hashMap);
    }

    private void OnAlphaUpdate(float value)
    {
        canvasGroup.alpha = value;
    }

    public void Close()
    {
        _callback = null;
        iTween.StopByName(gameObject, "ValueTo");
    }

    private void OnComplete()
    {
        if (_callback != null)
        {
            _callback();
        }
    }
}
