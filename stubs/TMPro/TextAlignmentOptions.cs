// Stand-in for TextMesh Pro's TMPro.TextAlignmentOptions: how a TMP text is aligned in its rect.
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft,
        Center,
        Right
    }
}
