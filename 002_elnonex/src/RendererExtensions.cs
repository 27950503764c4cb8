using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds any extensions we need onto the UI RectTransform.
/// </summary>
public static class RendererExtensions
{
    /// <summary>
    /// A general purpose function to gather all the visible corners in the supplied RectTransform, from the camera.
    /// </summary>
    private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        //screen boundaries
        // ReSharper disable once PossibleLossOfFraction
        var screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);

        // objects world space corners
        // 0 = bottom-left.
        // 1 = top-left.
        // 2 = top-right.
        // 3 = bottom-right.
        var objectCorners = new Vector3[4];
        rectTransform.GetWorldCorners(objectCorners);

        // Ranges from 0 to 4 and only counts corners, so a rect larger than the screen with every
        // corner off-screen still counts 0.
        var visibleCorners = 0;
        foreach (var corner in objectCorners)
        {
            // Transform world space position of corner to screen space
            var tempScreenSpaceCorner = camera.WorldToScreenPoint(corner); // transform world space position of corner to screen space
            // Rect.Contains uses only x and y, so a corner behind the camera may still project
            // inside the bounds and be counted.
            if (screenBounds.Contains(tempScreenSpaceCorner))
                visibleCorners++;
        }

        return visibleCorners;
    }

    public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        // Every corner lies on screen, so with a rectangular screen the whole rect is inside it.
        return CountCornersVisibleFrom(rectTransform, camera) == 4;
    }

    public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        // One on-screen corner is enough; overlap that covers no corner reads as not visible.
        var numCorners = CountCornersVisibleFrom(rectTransform, camera);
        return numCorners > 0;
    }
}
