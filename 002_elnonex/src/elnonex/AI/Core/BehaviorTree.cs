using System.Collections.Generic;

namespace ELNONEX.AI.Core
{
    /// <summary>
    /// Schedules the running nodes of one tree. A started node is updated on each Tick until it
    /// gives a result other than Running; then its observer gets that result (a parent uses it to
    /// go on with its next child).
    /// </summary>
    public class BehaviorTree
    {
        private LinkedList<Node> m_activeNodes;

        public BehaviorTree()
        {
            m_activeNodes = new LinkedList<Node>();
        }

        public void Start( Node node, Node.Observer observer )
        {
            node.ObserverCallback = observer;
            // A node started from inside a Tick is updated in the same Tick, before the nodes
            // already waiting.
            m_activeNodes.AddFirst( node );
        }

        public void Tick( AiData data )
        {
            // null marks the end of this tick; nodes still running are queued behind it.
            m_activeNodes.AddLast( (Node)null );
            while( Step( data ) )
            {
            }
        }

        public void Stop( AiData data )
        {
            foreach( var node in m_activeNodes )
            {
                if( node != null )
                {
                    node.Halt( data );
                }
            }
            // Only the nodes go: a tree stopped from inside a Tick keeps that Tick's end mark.
            for( var entry = m_activeNodes.First; entry != null; )
            {
                var next = entry.Next;
                if( entry.Value != null )
                {
                    m_activeNodes.Remove( entry );
                }
                entry = next;
            }
        }

        private bool Step( AiData data )
        {
            var node = m_activeNodes.First.Value;
            m_activeNodes.RemoveFirst();
            if( node == null )
            {
                return false;
            }

            data.CurrentNode = node;
            var result = node.Update( data );
            if( result == NodeResult.Running )
            {
                m_activeNodes.AddLast( node );
            }
            else if( node.ObserverCallback != null )
            {
                node.ObserverCallback( result );
            }

            return true;
        }
    }
}
