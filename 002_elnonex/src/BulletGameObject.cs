/*
 * Wraps a Bullet physics rigid body on a Unity object so that cameras and game code can read and
 * set its pose and velocities through Unity types, with a Guid that identifies each instance.
 * Vehicle-style queries return neutral defaults here: no flip, not grounded, no drift, zero
 * gravity and zero steering, for subclasses to override.
 */
using System;
using BulletUnity;
using UnityEngine;
using ELNONEX;
using eFlipType = ELNONEX.VehicleCtrl.eFlipType;

public class BulletGameObject : MonoBehaviour, IBulletGameObject, IBulletCameraTarget, IDestroyable
{
    protected BRigidBody m_rigidBody;
    protected Guid m_uniqueID;

    protected virtual void Awake()
    {
        // Subclasses that override Awake must call this, or the rigid body stays null and every
        // accessor below throws.
        m_rigidBody = GetComponent<BRigidBody>();
        m_uniqueID = Guid.NewGuid();
    }

    public BRigidBody GetRigidBody()
    {
        return m_rigidBody;
    }

    public Vector3 GetPosition()
    {
        // Position and rotation are read from the collision object's world transform, so they give
        // the physics state rather than the Unity Transform.
        return m_rigidBody.GetCollisionObject().WorldTransform.Origin.ToUnity();
    }

    public Quaternion GetRotation()
    {
        return m_rigidBody.GetCollisionObject().WorldTransform.GetOrientation().ToUnity();
    }

    public Vector3 GetVelocity()
    {
        return m_rigidBody.velocity;
    }

    public Vector3 GetAngularVelocity()
    {
        return m_rigidBody.angularVelocity;
    }

    public void SetPosition(Vector3 newValue)
    {
        m_rigidBody.SetPosition(newValue);
    }

    public void SetRotation(Quaternion newValue)
    {
        m_rigidBody.SetRotation(newValue);
    }

    public void SetVelocity(Vector3 newValue)
    {
        m_rigidBody.velocity = newValue;
    }

    public void SetAngularVelocity(Vector3 newValue)
    {
        m_rigidBody.angularVelocity = newValue;
    }

    public System.Guid GetUniqueID()
    {
        return m_uniqueID;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public Vector3 Forward()
    {
        return GetTransform().forward;
    }

    public virtual eFlipType GetFlipType()
    {
        return eFlipType.None;
    }

    public virtual bool IsGround()
    {
        return false;
    }

    public virtual bool IsDrift()
    {
        return false;
    }

    public virtual Vector3 GetGravity()
    {
        return Vector3.zero;
    }

    public virtual float GetSteering()
    {
        return 0;
    }

    public virtual void Destroy()
    {
        GameObject.Destroy(gameObject);
    }
}
