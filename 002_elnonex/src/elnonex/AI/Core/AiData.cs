/*
 * Holds an arbitrary data object and a current node; Clear resets only the node.
 */
namespace ELNONEX.AI.Core
{
    public class AiData
    {
        public AiData()
        {
            Clear();
        }

        public object Data { get; set; }

        public Node CurrentNode { get; set; }

        public void Clear()
        {
            CurrentNode = null;
        }
    }
}
