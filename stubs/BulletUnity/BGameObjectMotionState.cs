// Stand-in for Bullet physics for Unity: the motion state that reads a rigid body's first pose from
// its GameObject's transform and writes each stepped pose back to it.
using BulletSharp;
using BulletSharp.Math;

namespace BulletUnity
{
    internal class BGameObjectMotionState : MotionState
    {
        readonly UnityEngine.Transform m_transform;

        public BGameObjectMotionState(UnityEngine.Transform transform)
        {
            m_transform = transform;
        }

        public override Matrix WorldTransform
        {
            get { return BCollisionObject.ToMatrix(m_transform.position, m_transform.rotation); }
            set
            {
                m_transform.position = value.Origin.ToUnity();
                m_transform.rotation = value.GetOrientation().ToUnity();
            }
        }
    }
}
