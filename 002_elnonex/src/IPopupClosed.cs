/// <summary>
/// A popup that handles its own closing; returns true once it has closed itself.
/// </summary>
public interface IPopupClosed
{
    bool OnPopupClosed();
}
