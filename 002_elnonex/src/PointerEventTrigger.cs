using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Reports taps and presses on any object that receives pointer events.
/// </summary>
public class PointerEventTrigger : MonoBehaviour,IPointerClickHandler,IPointerDownHandler{
	/// <summary>
	/// Get the specified target.
	/// </summary>
	/// <returns>The get.</returns>
	/// <param name="target">Target.</param>
	 public static PointerEventTrigger Get(GameObject target) {
        // A null target gives null, so callers must check before setting a callback.
        if(target != null) { 
            PointerEventTrigger trigger_1 = target.GetComponent<PointerEventTrigger>();
            // Reuses an existing trigger, so calling Get twice never stacks components; assigning
            // a callback replaces the earlier one.
            if(trigger_1 == null)  {
                trigger_1 = target.AddComponent<PointerEventTrigger>();
            }
            return trigger_1;
        }

        return null;
    }

	public Action OnClick = null;

	public Action<GameObject> OnClickGameObj = null;

	public Action OnClickDown = null;

	public Action<GameObject> OnClickDownGameObj = null;

    /// <summary>
    /// Raises the pointer click event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // Each callback is optional; both run, the plain one before the one that is passed the
        // object.
        if (OnClick != null) {
			OnClick();
        }

        if (OnClickGameObj != null) {
			OnClickGameObj(gameObject);
        }
    }

    /// <summary>
    /// Raises the pointer down event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClickDown != null) {
			OnClickDown();
        }

        if (OnClickDownGameObj != null) {
			OnClickDownGameObj(gameObject);
        }
    }
}
