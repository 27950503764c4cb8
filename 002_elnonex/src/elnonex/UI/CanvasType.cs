namespace ELNONEX.UI
{
    /// <summary>
    /// The canvas a ScreenBase prefab is placed under: the main UI canvas or the popup canvas.
    /// </summary>
    public enum CanvasType
    {
        Normal,
        Popup
    }
}
