// Stand-in for Unity UI's GridLayoutGroup: holds the cell size and the spacing between cells; no layout is done.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        Vector2 m_CellSize = new Vector2(100f, 100f);
        Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
        }
    }
}
