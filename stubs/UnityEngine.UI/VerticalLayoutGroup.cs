// Stand-in for Unity UI's VerticalLayoutGroup: a layout group that would stack its children; no layout is done.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : LayoutGroup
    {
    }
}
