/*
 * Gives any GameObject plain C# callbacks for pointer click, down, enter, exit and up. Get returns
 * the listener already on the object, or adds one. Each overridden EventTrigger handler calls the
 * delegate that takes no argument first and the GameObject delegate second, skipping either when
 * it is null. Callers assign or combine delegates on the returned instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIEventListener : EventTrigger
{

    public delegate void VoidDelegate ();


    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onEnter;
    public VoidDelegate onExit;
    public VoidDelegate onUp;



    public delegate void GameObjectDelegate (GameObject button);


    public GameObjectDelegate onClickGameObject;
    public GameObjectDelegate onDownGameObject;
    public GameObjectDelegate onEnterGameObject;
    public GameObjectDelegate onExitGameObject;
    public GameObjectDelegate onUpGameObject;


    static public UIEventListener Get (GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener> ();
        if (listener == null) {
            listener = go.AddComponent<UIEventListener> ();
            // Raycasting is switched on only when the listener is first added. An existing
            // listener leaves the graphic's raycastTarget as it is, so a graphic set to false
            // later still receives no pointer hits.
            if (go.GetComponent<MaskableGraphic> () != null) {
                go.GetComponent<MaskableGraphic> ().raycastTarget = true;
            }
        }
        return listener;
    }

    public override void OnPointerClick (PointerEventData eventData)
    {

        if (onClick != null) {
            onClick ();
        }

        if (onClickGameObject != null) {
            // Passes the listener's own GameObject, so one handler shared by several buttons can
            // tell which one was clicked.
            onClickGameObject (gameObject);
        }

    }

    public override void OnPointerDown (PointerEventData eventData)
    {
        if (onDown != null) {
            onDown ();
        }

        if (onDownGameObject != null) {
            onDownGameObject (gameObject);
        }
    }

    public override void OnPointerEnter (PointerEventData eventData)
    {
        if (onEnter != null) {
            onEnter ();
        }

        if (onEnterGameObject != null) {
            onEnterGameObject (gameObject);
        }
    }

    public override void OnPointerExit (PointerEventData eventData)
    {
        if (onExit != null) {
            onExit ();
        }

        if (onExitGameObject != null) {
            onExitGameObject (gameObject);
        }
    }

    public override void OnPointerUp (PointerEventData eventData)
    {
        if (onUp != null) {
            onUp ();
        }

        if (onUpGameObject != null) {
            onUpGameObject (gameObject);
        }
    }
}
