/*
 * Reuses game objects, class instances and struct values through queues so they need not be
 * recreated. BasePool lazily loads one prefab through ResourceManager and clones it on demand. It
 * parks returned objects, inactive, under a parent GameObject, and subclasses adjust activation
 * through the SetActive and SetInactive hooks. ClassPool and StructPool queue plain C# values the
 * same way, creating them with new T().
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using ELNONEX.Utils;
namespace ELNONEX.Pool {
    public class BasePool 
    {
        GameObject m_parent = null;

        protected string m_resourcePath;

        protected int m_initialSize;

        protected Queue<GameObject> m_pool;

        protected GameObject m_referenceObject = null;

        protected int m_gameObjSerialNum = 0;

        public BasePool(string resourcePath, int initialSize = 1) {
            // Each pool owns a parent object named after its resource path, which SetInactive uses
            // to hold parked objects.
            m_parent = new GameObject("[ObjectPool] - " + resourcePath);

            m_resourcePath = resourcePath;

            m_initialSize = initialSize;
        }

        public string ResourcePath {
            get { return m_resourcePath; }
        }

        public GameObject Parent {
            get { return m_parent; } 
        }

        ~BasePool() {
            
        }

        protected virtual void LoadReferenceObj() {
            if (null == m_referenceObject) {
                m_referenceObject = Services.Get<ResourceManager>().Load(m_resourcePath) as GameObject;
            }
        }

        protected virtual GameObject InstatiateGameObj() {
            LoadReferenceObj();

            if (null != m_referenceObject) {
                m_gameObjSerialNum++;
                GameObject gameObj = GameObject.Instantiate(m_referenceObject);
                // Clones are named path plus a running serial, e.g. path "FX/Ball" gives
                // "FX/Ball1", then "FX/Ball2"; if the prefab failed to load, null is returned.
                gameObj.name = m_resourcePath + m_gameObjSerialNum;
                return gameObj;
            }

            return null;
        }

        /// <summary>
        /// Runs on the first GetObject or Recovery if it has not run before, as both use m_pool.
        /// </summary>
        protected virtual void Initialize() {
            // The queue is assigned before the loop, so the Recovery calls below see it and do not
            // run Initialize again.
            m_pool = new Queue<GameObject>();

            GameObject ins = null;
            for (int i = 0; i < m_initialSize; ++i) {
                ins = InstatiateGameObj();
                Recovery(ins);
            }
        }

        public GameObject GetObject() {
            GameObject ins = null;

            if (null == m_pool) {
                Initialize();
            }

            if (m_pool.Count > 0) {
                ins = m_pool.Dequeue();
            }
            else {
                // An empty pool grows by one clone rather than failing; the result can be null if
                // the prefab could not be loaded.
                ins = InstatiateGameObj();
            }

            SetActive(ins);
            return ins;
        }

        public void Recovery(GameObject recovery) {
            if (null == m_pool) {
                Initialize();
            }
            SetInactive(recovery);
            // Nothing checks for duplicates, so an object recovered twice can later be handed out
            // twice.
            m_pool.Enqueue(recovery);
        }

        protected virtual void SetActive(GameObject gameObj) {
        }

        protected virtual void SetInactive(GameObject gameObj) {
            // Passing false keeps the object's local position, rotation and scale, now relative to
            // the pool parent, rather than its world position.
            gameObj.transform.SetParent(m_parent.transform, false);
            gameObj.SetActive(false);
        }
    }

    public class ClassPool<T> where T : new() {
        Queue<T> _pool;

        public ClassPool(int initialSize = 1) {
            _pool = new Queue<T>();
            for (int i = 0; i < initialSize; ++i) {
                RecoveryClass(new T());
            }
        }

        ~ClassPool() {
        }

        public T GetClass() {
            // Returned instances keep whatever state they had when recovered; nothing resets them.
            if (_pool.Count > 0) {
                return _pool.Dequeue();
            }

            return new T();
        }

        public void RecoveryClass(T recoveryClass) {
            _pool.Enqueue(recoveryClass);
        }
    }

    public class StructPool<T> where T : struct {
        Queue<T> _pool;
        public StructPool(int initialSize = 1) {
            _pool = new Queue<T>();
            for (int i = 0; i < initialSize; ++i) {
                RecoveryStruct(new T());
            }
        }

        ~StructPool() {
            
        }

        public T GetStruct() {
            if (_pool.Count > 0) {
                return _pool.Dequeue();
            }

            return new T();
        }

        public void RecoveryStruct(T recoveryStruct) {
            _pool.Enqueue(recoveryStruct);
        }
    }

}
