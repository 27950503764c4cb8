/*
 * Pairs a Guid with a Bullet rigid body and an optional prefab path, which defaults to null.
 */
using UnityEngine;
using BulletUnity;

public class UniqueIdTransforms
{
    public System.Guid uniqueId;
    public BRigidBody rigidBody;
    public string prefabPath;

    public UniqueIdTransforms(System.Guid uid, BulletUnity.BRigidBody rigid, string prefab = null)
    {
        uniqueId = uid; rigidBody = rigid; prefabPath = prefab;
    }
}
