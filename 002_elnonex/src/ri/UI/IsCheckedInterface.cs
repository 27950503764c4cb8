namespace ri.UI
{
    /// <summary>
    /// An invite option that can be ticked; IsChecked tells whether it is.
    /// </summary>
    public interface IsCheckedInterface
    {
        bool IsChecked();
    }
}
