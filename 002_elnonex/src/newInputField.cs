using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class newInputField : InputField {

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        StartCoroutine(MoveTextEnd_NextFrame());
    }

    public override void OnDeselect(BaseEventData eventData)
    {
         base.OnDeselect(eventData);
    }

    /// <summary>
    /// Selecting the field runs base.OnSelect first, so the caret is moved a frame later.
    /// </summary>
    IEnumerator MoveTextEnd_NextFrame()
    {
        yield return 0; // Skip the first frame in which this is called.
        // Clearing and then restoring the text makes the setter apply it anew. Assigning the same
        // value directly would be a no-op.
        string temp = text;
        text = string.Empty;
        text = temp;

        MoveTextEnd(false); // Do this during the next frame.    
    }
}
