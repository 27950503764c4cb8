// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: a TMP text on a UI canvas; all it holds is in TMP_Text.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
