/*
 * Wraps iTween.ValueTo so a Vector2 tween reports to C# delegates: iTween calls OnUpdate and
 * OnComplete on this object by name, and they forward to the delegates stored by the latest
 * StartAnimation call.
 */
using UnityEngine;
using System.Collections;

public class iTweenHelper : MonoBehaviour
{
    public delegate void UpdateObject(Vector2 pos);
    public delegate void OnCompleteObject();

    public UpdateObject m_update;
    public OnCompleteObject m_onComplete;

    public void StartAnimation(Vector2 from, Vector2 to, float duration, GameObject reel, UpdateObject updateCallBack,
        OnCompleteObject onComplete, iTween.LoopType loop = iTween.LoopType.none)
	{
        m_update = updateCallBack;
        m_onComplete = onComplete;

        Hashtable hash = new Hashtable();
        hash.Add("from", from);
        hash.Add("to", to);
        hash.Add("time", duration);
        hash.Add("looptype", loop);
        // The tween itself runs on reel, but callbacks are sent to this helper's GameObject, and
        // the method-name strings must match OnUpdate and OnComplete exactly.
        hash.Add("onupdatetarget", this.gameObject);
        hash.Add("onupdate", "OnUpdate");
        hash.Add("oncompletetarget", this.gameObject);
        hash.Add("oncomplete", "OnComplete");

        iTween.ValueTo(reel, hash);
	}

    public void OnUpdate(Vector2 pos)
    {
        if (m_update != null)
            m_update(pos);
    }

    public void OnComplete()
    {
        if (m_onComplete != null)
            m_onComplete();
    }
}
