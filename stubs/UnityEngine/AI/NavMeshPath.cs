// Stand-in for Unity's UnityEngine.AI.NavMeshPath: a path's corners (no navigation mesh is baked here).
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners
        {
            get { return (Vector3[])m_Corners.Clone(); }
        }

        public NavMeshPathStatus status { get; private set; } = NavMeshPathStatus.PathInvalid;
    }

    public enum NavMeshPathStatus
    {
        PathInvalid = 2
    }
}
