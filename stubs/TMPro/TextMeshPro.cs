// Stand-in for TextMesh Pro's TMPro.TextMeshPro: a TMP text placed in the world; all it holds is in TMP_Text.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
