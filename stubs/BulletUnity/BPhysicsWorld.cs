// Stand-in for BulletUnity.BPhysicsWorld (Bullet physics for Unity): the scene's physics world. The
// game steps it itself (DDWorld.StepSimulation); after each step this hands the contacts to the
// BGhostObject triggers and the BCollisionCallbacksDefault components, and puts ghosts and bodies
// that do not move by physics where their transforms are. The one world lives as long as the
// process, so a world cached by a script stays the one stepped after a scene load.
using System.Collections.Generic;
using BulletSharp;
using BulletSharp.SoftBody;

namespace BulletUnity
{
    public class BPhysicsWorld : UnityEngine.MonoBehaviour
    {
        static BPhysicsWorld s_instance;
        static DiscreteDynamicsWorld s_world;
        static readonly List<BCollisionObject> s_objects = new List<BCollisionObject>();

        /// <summary>
        /// The world in the scene, made when there is none.
        /// </summary>
        public static BPhysicsWorld Get()
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<BPhysicsWorld>();
                if (s_instance == null)
                {
                    s_instance = new UnityEngine.GameObject("Physics World").AddComponent<BPhysicsWorld>();
                }
            }
            return s_instance;
        }

        static DiscreteDynamicsWorld World
        {
            get
            {
                if (s_world == null)
                {
                    CollisionWorld world;
                    CollisionConfiguration collisionConfiguration;
                    CollisionDispatcher dispatcher;
                    BroadphaseInterface broadphase;
                    SequentialImpulseConstraintSolver solver;
                    SoftBodyWorldInfo softBodyWorldInfo;
                    CreateWorld(out world, out collisionConfiguration, out dispatcher, out broadphase, out solver, out softBodyWorldInfo);
                    s_world = (DiscreteDynamicsWorld)world;
                    s_world.m_tickCallback = OnTick;
                }
                return s_world;
            }
        }

        public CollisionWorld world
        {
            get { return World; }
        }

        public DiscreteDynamicsWorld DDWorld
        {
            get { return World; }
        }

        /// <summary>
        /// A new, empty world with this world's gravity; nothing calls back into the scene from it.
        /// </summary>
        public void CreatePhysicsWorld(out CollisionWorld world, out CollisionConfiguration collisionConfig, out CollisionDispatcher dispatcher, out BroadphaseInterface broadphase, out SequentialImpulseConstraintSolver solver, out SoftBodyWorldInfo softBodyWorldInfo)
        {
            CreateWorld(out world, out collisionConfig, out dispatcher, out broadphase, out solver, out softBodyWorldInfo);
            ((DiscreteDynamicsWorld)world).Gravity = World.Gravity;
        }

        static void CreateWorld(out CollisionWorld world, out CollisionConfiguration collisionConfig, out CollisionDispatcher dispatcher, out BroadphaseInterface broadphase, out SequentialImpulseConstraintSolver solver, out SoftBodyWorldInfo softBodyWorldInfo)
        {
            // Bullet's collision configuration and broadphase are abstract bases, used through
            // concrete kinds such as DefaultCollisionConfiguration and DbvtBroadphase, and its
            // dispatcher is built from the configuration; here all three are made bare, with no
            // settings and no link between them.
            collisionConfig = new CollisionConfiguration();
            dispatcher = new CollisionDispatcher();
            broadphase = new BroadphaseInterface();
            solver = new SequentialImpulseConstraintSolver();
            softBodyWorldInfo = new SoftBodyWorldInfo();
            DiscreteDynamicsWorld dynamicsWorld = new DiscreteDynamicsWorld(dispatcher, broadphase, solver, collisionConfig);
            dynamicsWorld.Gravity = new BulletSharp.Math.Vector3(0f, -9.8f, 0f);
            world = dynamicsWorld;
        }

        internal static void Add(BCollisionObject collisionObject)
        {
            CollisionObject added = collisionObject.GetCollisionObject();
            RigidBody body = added as RigidBody;
            if (body != null)
            {
                World.AddRigidBody(body, collisionObject.groupsIBelongTo, collisionObject.collisionMask);
            }
            else
            {
                World.AddCollisionObject(added, collisionObject.groupsIBelongTo, collisionObject.collisionMask);
            }
            collisionObject.isInWorld = true;
            s_objects.Add(collisionObject);
            BRigidBody rigidBody = collisionObject as BRigidBody;
            if (rigidBody != null && rigidBody.AddInWorldCb != null)
            {
                rigidBody.AddInWorldCb();
            }
        }

        internal static void Remove(BCollisionObject collisionObject)
        {
            World.RemoveCollisionObject(collisionObject.GetCollisionObject());
            collisionObject.isInWorld = false;
            s_objects.Remove(collisionObject);
        }

        /// <summary>
        /// For the Unity stand-in's ray casts: the nearest object that does not move by physics
        /// (the arena: ground, walls) hit by the ray, with the point, normal and distance; ghosts
        /// and moving bodies are not hit, nor objects on a layer outside layerMask.
        /// </summary>
        internal static BCollisionObject Raycast(UnityEngine.Vector3 origin, UnityEngine.Vector3 direction, float maxDistance, int layerMask, out UnityEngine.Vector3 point, out UnityEngine.Vector3 normal, out float distance)
        {
            point = normal = UnityEngine.Vector3.zero;
            distance = maxDistance;
            BCollisionObject nearest = null;
            BulletSharp.Math.Vector3 from = origin.ToBullet();
            BulletSharp.Math.Vector3 along = direction.normalized.ToBullet();
            foreach (BCollisionObject collisionObject in s_objects)
            {
                CollisionObject target = collisionObject.GetCollisionObject();
                RigidBody body = target as RigidBody;
                if (target.m_noContactResponse || (body != null && body.IsDynamic) || (layerMask & (1 << collisionObject.gameObject.layer)) == 0)
                {
                    continue;
                }
                float hitDistance;
                BulletSharp.Math.Vector3 hitNormal;
                if (ShapeContact.Ray(target, from, along, distance, out hitDistance, out hitNormal) && (nearest == null || hitDistance < distance))
                {
                    nearest = collisionObject;
                    distance = hitDistance;
                    normal = hitNormal.ToUnity();
                    point = (from + along * hitDistance).ToUnity();
                }
            }
            return nearest;
        }

        static void OnTick(float timeStep)
        {
            Dictionary<CollisionObject, List<KeyValuePair<CollisionObject, PersistentManifold>>> contacts = new Dictionary<CollisionObject, List<KeyValuePair<CollisionObject, PersistentManifold>>>();
            foreach (PersistentManifold manifold in s_world.m_manifolds)
            {
                AddContact(contacts, manifold.Body0, manifold.Body1, manifold);
                AddContact(contacts, manifold.Body1, manifold.Body0, manifold);
            }
            foreach (BCollisionObject collisionObject in s_objects.ToArray())
            {
                if (!collisionObject.isInWorld)
                {
                    continue;
                }
                List<KeyValuePair<CollisionObject, PersistentManifold>> touching;
                contacts.TryGetValue(collisionObject.GetCollisionObject(), out touching);
                BGhostObject ghost = collisionObject as BGhostObject;
                if (ghost != null)
                {
                    Dictionary<CollisionObject, AlignedManifoldArray> overlapping = new Dictionary<CollisionObject, AlignedManifoldArray>();
                    if (touching != null)
                    {
                        foreach (KeyValuePair<CollisionObject, PersistentManifold> pair in touching)
                        {
                            if (!pair.Key.m_noContactResponse)
                            {
                                AlignedManifoldArray details = new AlignedManifoldArray();
                                details.Add(pair.Value);
                                overlapping[pair.Key] = details;
                            }
                        }
                    }
                    ghost.DispatchTriggers(overlapping);
                }
                else if (collisionObject.m_collisionCallbacks.Count > 0)
                {
                    Dictionary<CollisionObject, BCollisionCallbacksDefault.PersistentManifoldList> collisions = new Dictionary<CollisionObject, BCollisionCallbacksDefault.PersistentManifoldList>();
                    if (touching != null)
                    {
                        foreach (KeyValuePair<CollisionObject, PersistentManifold> pair in touching)
                        {
                            if (!pair.Key.m_noContactResponse)
                            {
                                BCollisionCallbacksDefault.PersistentManifoldList list = new BCollisionCallbacksDefault.PersistentManifoldList();
                                list.manifolds.Add(pair.Value);
                                collisions[pair.Key] = list;
                            }
                        }
                    }
                    foreach (BCollisionCallbacksDefault callbacks in collisionObject.m_collisionCallbacks.ToArray())
                    {
                        callbacks.DispatchCollisions(collisions);
                    }
                }
                RigidBody body = collisionObject.GetCollisionObject() as RigidBody;
                if (body == null || !body.IsDynamic)
                {
                    collisionObject.SyncFromTransform();
                }
            }
        }

        static void AddContact(Dictionary<CollisionObject, List<KeyValuePair<CollisionObject, PersistentManifold>>> contacts, CollisionObject self, CollisionObject other, PersistentManifold manifold)
        {
            List<KeyValuePair<CollisionObject, PersistentManifold>> list;
            if (!contacts.TryGetValue(self, out list))
            {
                list = new List<KeyValuePair<CollisionObject, PersistentManifold>>();
                contacts[self] = list;
            }
            list.Add(new KeyValuePair<CollisionObject, PersistentManifold>(other, manifold));
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
