/*
 * An editor context-menu action that copies local position, rotation and scale from source onto
 * each target. The copy covers the root, its direct children and their children, matched by child
 * index, so each target needs a matching hierarchy.
 */
using UnityEngine;

public class UpdateVehicleTransform : MonoBehaviour 
{
    public Transform source;
    public Transform[] target;
    
    [ContextMenu("Update Vehicle Transform")]
    private void UpdateVehicle()
    {
        for (int i = 0; i < target.Length; i++ )
        {
            UpdateTransform(source, target[i]);
        }
        
        UpdateVehicle(source);
    }

    private void UpdateVehicle(Transform source)
    {
        for (int i = 0; i < target.Length; i++)
        {
            for (int j = 0; j < source.childCount; j++)
            {
                // Children are paired by index only, so a target with fewer children than source
                // fails here.
                UpdateTransform(source.GetChild(j), target[i].GetChild(j));

                // The target's child count decides whether to go deeper, but the nested loop
                // counts source's children.
                if (target[i].GetChild(j).childCount > 0)
                {
                    UpdateVehicleNest(source.GetChild(j), target[i].GetChild(j));
                }
            }
        }
    }

    private void UpdateVehicleNest(Transform source, Transform target)
    {
        for (int i = 0; i < source.childCount; i++)
        {
            UpdateTransform(source.GetChild(i), target.GetChild(i));
        }
    }
    
    private void UpdateTransform(Transform transFrom, Transform transTo)
    {
        transTo.localPosition = transFrom.localPosition;
        transTo.localEulerAngles = transFrom.localEulerAngles;
        // The rotation is set after the Euler angles and so is the value that stays.
        transTo.localRotation = transFrom.localRotation;
        transTo.localScale = transFrom.localScale;
    }
}
