/*
 * Rebuilds the live Bullet scene in a separate, temporary dynamics world, with the given vehicle's
 * body placed at a server-supplied pose. It then applies a fixed impulse to that body once per
 * step and returns its final pose and velocities. Each collision object in the live world whose
 * user object is a BRigidBody gets a new body with a copied shape, and the other bodies keep their
 * live poses. Progress is reported as debug-collect events under the key Server. The temporary
 * world and its parts are torn down before returning, and Awake publishes the component as the
 * static Instance.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;
using BulletSharp;
using BulletSharp.SoftBody;
using BulletUnity;
using BulletSharp.Math;

/// <summary>
/// Simulate要放置在場景中
/// Client進行Reconnetion時，和Server發生誤差時，會進行Simulate進行資料修校，目的有兩個，一個是在進行連線時的工作，
/// 好讓遊戲不再那麼突兀，在過度上比較平滑，二個是要進行資料修校。
/// </summary>
public class BulletVehicleOfflineSimulate : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; a later Awake of another instance replaces it.
    /// </summary>
    public static BulletVehicleOfflineSimulate Instance;
    /// <summary>
    /// Holds the temporary world built by SimulateVehicle.
    /// </summary>
    public DiscreteDynamicsWorld World;

    public BulletVehicleOfflineSimulate()
    {
    }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Precondition: vehicle.VehicleData.rigidBody must be registered in the live world, since
    /// carRigidBody stays null otherwise and is dereferenced right after the copy loop.
    /// </summary>
    public InputHistory.Data SimulateVehicle(BulletVehicle vehicle, FixedInputHistory inputHistory, InputHistory.Data serverState, int numberOfSimulationSteps)
    {
        CollisionConfiguration collisionConfiguration;
        CollisionDispatcher dispatcher;
        BroadphaseInterface broadphase;
        CollisionWorld world;
        SequentialImpulseConstraintSolver solver;
        SoftBodyWorldInfo softBodyWorldInfo;

        BPhysicsWorld physicsWorld = BPhysicsWorld.Get();
        // The out parameters are the new world's parts; they are disposed at the end of this
        // method.
        physicsWorld.CreatePhysicsWorld(out world, out collisionConfiguration, out dispatcher, out broadphase, out solver, out softBodyWorldInfo);

        // World is dereferenced in the copy loop, so the new world must be a
        // DiscreteDynamicsWorld.
        World = world as DiscreteDynamicsWorld;

        // The live world, read only for its object list and poses.
        DiscreteDynamicsWorld bulletWorld = (DiscreteDynamicsWorld)physicsWorld.world;
        Matrix settingTrans = Matrix.Identity;

        //記錄Vehicle內所有的RigidBody狀態，並且複製到VirtalWorld裡
        RigidBody carRigidBody = null;
        for (int i = 0; i < bulletWorld.NumCollisionObjects; ++i)
        {
            CollisionObject obj = bulletWorld.CollisionObjectArray[i];
            if (obj != null && obj.UserObject is BRigidBody)
            {
                BRigidBody bRigidBody = (BRigidBody)obj.UserObject;

                var shape = bRigidBody.GetComponent<BCollisionShape>();

                // Sphere and box shapes are copied directly; any other shape uses its own copy.
                CollisionShape objCollideShape = null;
                if (shape is BSphereShape)
                {
                    objCollideShape = (shape as BSphereShape).CopyCollisionShape();
                }
                else if (shape is BBoxShape)
                {
                    objCollideShape = (shape as BBoxShape).CopyCollisionShape();
                }
                else if (shape != null)
                {
                    objCollideShape = shape.CopyCollisionShape();
                }

                RigidBody bulletObj = null;
                BulletSharp.Math.Vector3 localInertia = new BulletSharp.Math.Vector3();
                // Builds a new body into bulletObj from the component's settings and the copied
                // shape.
                bRigidBody.CreateOrConfigureRigidBody(ref bulletObj, ref localInertia, objCollideShape);

                if (bRigidBody == vehicle.VehicleData.rigidBody)//取出Car的RigidBody並且手動新增進去，這一步很重要
                {
                    carRigidBody = bulletObj;
                    BulletSharp.Math.Vector3 pos = serverState.position.ToBullet();
                    BulletSharp.Math.Quaternion rot = serverState.rotation.ToBullet();
                    // Scale 1, so the matrix is just the server rotation followed by the server
                    // position.
                    Matrix.AffineTransformation(1f, ref rot, ref pos, out settingTrans);
                    bulletObj.WorldTransform = settingTrans;
                    // Added with the same collision group and mask as the live body, so filtering
                    // matches the live scene.
                    World.AddRigidBody(bulletObj, bRigidBody.groupsIBelongTo, bRigidBody.collisionMask);
                }
                else//比較對應的RigidBody，取出狀態
                {
                    // Other bodies start where they are in the live world right now.
                    BulletSharp.Math.Vector3 pos = bRigidBody.GetCollisionObject().WorldTransform.Origin;
                    BulletSharp.Math.Quaternion rot = bRigidBody.GetCollisionObject().WorldTransform.GetOrientation();
                    Matrix.AffineTransformation(1f, ref rot, ref pos, out settingTrans);
                    bulletObj.WorldTransform = settingTrans;
                    World.AddRigidBody(bulletObj, bRigidBody.groupsIBelongTo, bRigidBody.collisionMask);
                }
            }
        }

        EventManager manager = Services.Get<EventManager>();
        // The current entry's serial number is logged with the starting position.
        var current = inputHistory.Peek();
        manager.SendEvent(979,
            new GameEventTypes.DebugCollect
            {
                key = "Server",
                log = string.Format("simulate Serail = {0}, current pos = {1}", current.serialNum, carRigidBody.WorldTransform.Origin.ToUnity())
            });

        for (int i = 0; i < numberOfSimulationSteps; i++)
        {
            
            InputHistory.Data data = inputHistory.GetData(i);
            // Impulse = (0,0,-200) * fixedDeltaTime; at 0.02 s per step that is (0,0,-4) each
            // iteration.
            UnityEngine.Vector3 t = new UnityEngine.Vector3(0, 0, -200) * Time.fixedDeltaTime;
            carRigidBody.ApplyCentralImpulse(t.ToBullet());
            manager.SendEvent(979,
            new GameEventTypes.DebugCollect
            {
                key = "Server",
                log = string.Format("simulate Serail = {0}, current pos = {1}", data.serialNum, carRigidBody.WorldTransform.Origin.ToUnity())
            });
        }

        // Read out before teardown, because the car body is disposed below.
        InputHistory.Data result = new InputHistory.Data();
        result.position = carRigidBody.WorldTransform.Origin.ToUnity();
        result.rotation = carRigidBody.WorldTransform.GetOrientation().ToUnity();
        result.velocity = carRigidBody.LinearVelocity.ToUnity();
        result.angularVelocity = carRigidBody.AngularVelocity.ToUnity();
        manager.SendEvent(979,
           new GameEventTypes.DebugCollect
           {
               key = "Server",
               log = string.Format("simulate Result current pos = {0}", carRigidBody.WorldTransform.Origin.ToUnity())
           });
        if (World != null)//清除
        {
            // Constraints go first, then bodies, each walked from the last index down so removals
            // don't shift entries not yet visited.
            for (int i = World.NumConstraints - 1; i >= 0; i--)
            {
                TypedConstraint constraint = World.GetConstraint(i);
                World.RemoveConstraint(constraint);
                constraint.Dispose();
            }

            for (int i = World.NumCollisionObjects - 1; i >= 0; i--)
            {
                CollisionObject obj = World.CollisionObjectArray[i];
                RigidBody body = obj as RigidBody;

                // Motion states are disposed separately from their bodies.
                if ((body != null) && body.MotionState != null)
                {
                    body.MotionState.Dispose();
                }

                World.RemoveCollisionObject(obj);
                obj.Dispose();
            }
            World.Dispose();
            broadphase.Dispose();
            dispatcher.Dispose();
            collisionConfiguration.Dispose();
        }
        if (broadphase != null)
        {
            broadphase.Dispose();
        }
        if (dispatcher != null)
        {
            dispatcher.Dispose();
        }
        if (collisionConfiguration != null)
        {
            collisionConfiguration.Dispose();
        }
        return result;
    }
}
