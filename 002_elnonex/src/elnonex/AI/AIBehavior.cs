using ELNONEX.AI.Core;
using ELNONEX.AI.Parser;

namespace ELNONEX.AI
{
    /// <summary>
    /// One role's behaviour tree, built from the "AI/" resource of its name, with the data it
    /// runs on. Start begins it, Update ticks it once, and the observer gets the root's result
    /// when it is done.
    /// </summary>
    public class AIBehavior
    {
        private BehaviorTree m_tree;
        private Node m_root;
        private AiData m_data;
        private Node.Observer m_observer;
        private bool m_isDone = true;

        /// <summary>
        /// Gives null when the resource is missing or does not parse.
        /// </summary>
        public static AIBehavior Create( BehaviorParser parser, string resourceName, AiData data, Node.Observer observer )
        {
            Node root;
            var tree = parser.CreateFromResource( resourceName, out root );
            if( tree == null )
            {
                return null;
            }

            var behavior = new AIBehavior();
            behavior.m_tree = tree;
            behavior.m_root = root;
            behavior.m_data = data;
            behavior.m_observer = observer;
            return behavior;
        }

        public void Start()
        {
            m_isDone = false;
            m_tree.Start( m_root, OnRootDone );
        }

        public void Update()
        {
            if( !m_isDone )
            {
                m_tree.Tick( m_data );
            }
        }

        public void Halt()
        {
            m_tree.Stop( m_data );
            m_isDone = true;
        }

        public bool IsDone()
        {
            return m_isDone;
        }

        private void OnRootDone( NodeResult result )
        {
            m_isDone = true;
            if( m_observer != null )
            {
                m_observer( result );
            }
        }
    }
}
