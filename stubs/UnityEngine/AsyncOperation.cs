// Stand-in for Unity's UnityEngine.AsyncOperation and ResourceRequest: a background job a coroutine can yield on;
// isDone is polled by the frames.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;

        internal AsyncOperation()
        {
        }

        internal AsyncOperation(bool done)
        {
            m_Done = done;
        }

        internal virtual bool CheckDone()
        {
            return m_Done;
        }

        public bool isDone
        {
            get { return CheckDone(); }
        }

        public float progress
        {
            get { return CheckDone() ? 1f : 0f; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        internal ResourceRequest(Object asset) : base(true)
        {
            m_Asset = asset;
        }

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
