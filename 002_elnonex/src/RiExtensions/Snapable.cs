namespace RiExtensions
{
    /// <summary>
    /// Marker of the panels that PlayerInfoUi's screen snaps to; it declares no members.
    /// </summary>
    public interface Snapable
    {
    }
}
