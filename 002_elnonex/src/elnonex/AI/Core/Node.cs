/*
 * Base behavior-tree node whose Update runs a lifecycle: an Invalid status triggers OnInitialize,
 * then OnUpdate's result becomes Status. A non-Running result runs OnExit and Reset, returning the
 * node to Invalid so its next Update initializes again; Halt does the same teardown after clearing
 * the observer callback.
 */
namespace ELNONEX.AI.Core
{
    public abstract class Node
    {        
        public delegate void Observer( NodeResult result );
        public Observer ObserverCallback;

        public NodeResult Status;
        
        public NodeResult Update( AiData data )
        {
            if( Status == NodeResult.Invalid )
            {
                OnInitialize( data );
            }

            // prev keeps the result because Reset, reached below for non-Running results, sets
            // Status back to Invalid.
            var prev = Status = OnUpdate( data );

            if( prev != NodeResult.Running )
            {
                OnExit( data );
                Reset();
            }

            return prev;
        }

        public void Reset()
        {
            OnReset();
            Status = NodeResult.Invalid;
        }

        public void Halt( AiData data )
        {
            ObserverCallback = null;
            OnExit( data );
            Reset();
        }

        public virtual bool SetParameter( string name, string value )
        {
            return false;
        }

        protected Node()
        {
        }

        protected abstract NodeResult OnUpdate( AiData data );
        protected virtual void OnInitialize( AiData data ) { }
        protected virtual void OnExit( AiData data ) { }
        protected virtual void OnReset() { }
    }
}
