/*
 * Boost pickup nodes on the arena: a shared base plus client, practice and server variants. The
 * base reads node anchors once from the arena's boost-node container, loads a BoostNode prefab
 * asynchronously for each anchor, and adds each instance to m_boostNodes when its load completes,
 * with an id parsed from the anchor name and a boost value. Show(true) rebuilds all nodes through
 * CreateBoostNodes, and Update ticks them while m_shouldUpdateNodes is set. The client variant
 * creates normal nodes once and takes values from network events; the practice and server variants
 * roll random values and expose hooks for tutorial events or server code.
 */
using System.Collections.Generic;
using ELNONEX.RB.Data;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using ELNONEX.Res;
using ELNONEX.Event;
using ELNONEX.Networking.Messages;
using ri.MainGame;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace ELNONEX.Tasks
{
    public abstract class BoostNodeBaseTask : Task
    {
        /// <summary>
        /// Carried as user data through the asynchronous prefab load into OnLoadBoostNode.
        /// </summary>
        public class BoostNodeData
        {
            public Transform nodeTransform;
            public Vector3 position;
            public int boostValue;
        }
        public const string NODE_FULL_NAME = "BoostNodeFull";
        public const string NODE_NORMAL_NAME = "BoostNodeNormal";
        /// <summary>
        /// Boost values given to full and normal nodes.
        /// </summary>
        public static int NODE_FULL_VALUE = 100;
        public static int NODE_NORMAL_VALUE = 12;
        protected List<Transform> m_nodesPos = new List<Transform>();
        protected List<BoostNode> m_boostNodes = new List<BoostNode>();
        /// <summary>
        /// When false, Update skips each node's OnUpdate.
        /// </summary>
        protected bool m_shouldUpdateNodes = true;

        public override void Destroy()
        {
            for (int i = 0; i < this.m_boostNodes.Count; ++i)
            {
                GameObject.Destroy(this.m_boostNodes[i].gameObject);
            }
            this.m_boostNodes.Clear();
            base.Destroy();
        }

        public override void Pause()
        {
            this.Show(false);
        }

        public override void Resume()
        {
            this.Show(true);
        }

        public override void Show(bool show)
        {
            if (show)
            {
                // Rebuild: existing instances are destroyed and new loads started, so m_boostNodes
                // stays empty until those loads complete.
                GetBoostNode();
                for (int i = 0; i < m_boostNodes.Count; ++i)
                {
                    GameObject.Destroy(m_boostNodes[i].gameObject);
                }
                m_boostNodes.Clear();
                CreateBoostNodes();
            }
        }

        protected abstract void CreateBoostNodes();

        public override void Update(float deltaTime)
        {
            if (m_shouldUpdateNodes)
            {
                for (int i = 0; i < m_boostNodes.Count; ++i)
                {
                    m_boostNodes[i].OnUpdate();
                }
            }
        }

        protected void GetBoostNode()
        {
            // Anchors are read only once; later calls reuse the cached list.
            if (m_nodesPos.Count != 0)
                return;
            var obj = Services.Get<MainGameDataManager>().Arena.GetComponent<ArenaController>().GetBoostNodes().transform;
            for (int i = 0; i < obj.childCount; i++)
            {
                m_nodesPos.Add(obj.GetChild(i));
            }
        }

        protected void addNode(Transform nodePos, int boostValue)
        {
            var data = new BoostNodeBaseTask.BoostNodeData();
            data.nodeTransform = nodePos;
            // Nodes take x and z from the anchor at a fixed height of 0.05.
            data.position = new Vector3(nodePos.position.x, 0.05f, nodePos.position.z);
            data.boostValue = boostValue;

            // m_boostNodes is filled in the order the loads complete, so a list index is not the
            // node id.
            Services.Get<ResourceManager>().LoadBundleAssetAsync("Assets/Bundles/Prefabs/BoostNode.prefab", "assets/bundles/prefabs/boostnode", this.OnLoadBoostNode, data);
        }

        private void OnLoadBoostNode(AssetbundleAssets res, string assetName, object userData)
        {
            // A failed load or missing data drops that node without logging.
            GameObject resource = res.asset as GameObject;
            if (resource == null)
            {
                return;
            }

            BoostNodeData data = userData as BoostNodeData;
            if (data == null)
            {
                return;
            }

            GameObject obj = GameObject.Instantiate<GameObject>(resource);
            obj.transform.position = data.position;
            BoostNode boostNode = obj.GetComponent<BoostNode>();
            boostNode.id = GetNodeId(data.nodeTransform);
            boostNode.SetBoostValue(data.boostValue);
            m_boostNodes.Add(boostNode);
        }

        protected int GetNodeId(Transform nodePos)
        {
            int id;
            string boostNodeName = nodePos.gameObject.name;
            // The anchor name must have a number after its first four characters: "node12" gives
            // 12. When parsing fails an error is logged and the id is 0.
            if (!int.TryParse(boostNodeName.Substring(4), out id))
            {
                RiDebug.LogError("Arena is broken! the boostnode name should be named nodeX where X is a unique number.");
            }
            return id;
        }
    }

    public class BoostNodeClientTask : BoostNodeBaseTask
    {
        public BoostNodeClientTask()
        {
            // Client nodes are never ticked locally; their values change only through
            // UpdateBoostNode events.
            this.m_shouldUpdateNodes = false;
            ListenForEvent(EGameEvents.NetworkClient_UpdateBoostNode, OnBoostNodeValueUpdated, false);

            this.GetBoostNode();
            for (int i = 0; i < this.m_boostNodes.Count; ++i)
            {
                GameObject.Destroy(this.m_boostNodes[i].gameObject);
            }
            this.m_boostNodes.Clear();

            // Every anchor gets a node with the normal value; real values come later from the
            // network.
            for (int i = 0; i < m_nodesPos.Count; ++i)
            {
                this.addNode(m_nodesPos[i], NODE_NORMAL_VALUE);
            }
        }

        protected override void CreateBoostNodes()
        {
            
        }

        /// <summary>
        /// Show is empty, so Pause and Resume never rebuild client nodes.
        /// </summary>
        public override void Show(bool show)
        {
        }
        
        private EventResult OnBoostNodeValueUpdated(object obj)
        {
            BulletVehicle myCar = Services.Get<MainGameDataManager>().MyBulletCar;
            if (myCar == null)
            {
                RiDebug.LogError("[Null Exception] My BulletVehicle MyBulletCar is null.");
                return null;
            }
            if (obj == null)
            {
                RiDebug.LogError("[Null Exception] obj is null.");
                return null;
            }
            UpdateBoostNode.Data newData = (UpdateBoostNode.Data)obj;

            // Sound plays only for the local car's pickups: an origin value of 100 plays the full
            // sound, any other value plays the partial sound.
            if (newData.carID == Services.Get<MainGameDataManager>().MyBulletCar.playerId)
            {
                //check value to choose sfx
                if (newData.originValue == 100)
                {
                    SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_BOOST_FULL, false);
                }
                else
                {
                    SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_BOOST_PARTIAL, false);
                }
            }
            
            if(m_boostNodes == null)
            {
                RiDebug.LogError("[Null Exception] m_boostNodes is null.");
                return null;
            }
            // Every node with a matching id gets the new value.
            for (int j = 0; j < m_boostNodes.Count; j++)
            {
                BoostNode node = m_boostNodes[j];
                if (node.id == newData.id)
                {
                    node.SetBoostValue(newData.value);
                }
            }
            return null;
        }
    }

    public class BoostNodePracticeModeTask : BoostNodeBaseTask
    {
        public BoostNodePracticeModeTask()
        {
            this.ListenForEvent(EGameEvents.FTUE_SET_BOOST_NODE_VALUE, OnSetBoostNodeValue, true);
            this.ListenForEvent(EGameEvents.FTUE_ENABLE_BOOST_NODE, OnEnableBoostNode, true);
            this.ListenForEvent(EGameEvents.FTUE_DISABLE_BOOST_NODE, OnDisableBoostNode, true);
        }

        protected override void CreateBoostNodes()
        {
            for (int i = 0; i < m_nodesPos.Count; ++i)
            {
                // Random.Range over ints returns 0 to 99, so 70 and above makes a full node: 30 of
                // the 100 values.
                int random = Random.Range(0, 100);
                string prefab = NODE_NORMAL_NAME;
                if (random >= 70)
                    prefab = NODE_FULL_NAME;

                this.addNode(m_nodesPos[i], prefab == NODE_NORMAL_NAME ? NODE_NORMAL_VALUE : NODE_FULL_VALUE);
            }
        }

        private EventResult OnSetBoostNodeValue(object eventData)
        {
            // Setting one value on all nodes also stops their per-frame updates.
            this.m_shouldUpdateNodes = false;
            int boostValue = (int)eventData;
            for (int i = 0; i < this.m_boostNodes.Count; ++i)
            {
                m_boostNodes[i].SetBoostValue(boostValue);
            }
            return null;
        }

        private EventResult OnEnableBoostNode(object eventData)
        {
            int id = (int)eventData;
            // The index is a position in m_boostNodes, which follows load-completion order;
            // out-of-range indices are ignored.
            if (id < 0 || id >= m_boostNodes.Count)
                return null;

            m_boostNodes[id].gameObject.SetActive(true);
            return null;
        }

        private EventResult OnDisableBoostNode(object eventData)
        {
            int id = (int)eventData;
            if (id < 0 || id >= m_boostNodes.Count)
                return null;

            m_boostNodes[id].gameObject.SetActive(false);
            return null;
        }
    }

    public class BoostNodeServerTask : BoostNodeBaseTask
    {
        /// <summary>
        /// Values CreateBoostNodes uses on the next rebuild; the setters below change them.
        /// </summary>
        private int m_defultNormalValue = NODE_NORMAL_VALUE;
        private int m_defultFullValue = NODE_FULL_VALUE;
        public BoostNodeServerTask()
        {
        }

        protected override void CreateBoostNodes()
        {
            for (int i = 0; i < m_nodesPos.Count; ++i)
            {
                int random = Random.Range(0, 100);
                string prefab = NODE_NORMAL_NAME;
                if (random >= 70)
                    prefab = NODE_FULL_NAME;

                // Same 30 in 100 roll as the practice variant, but with the adjustable values.
                this.addNode(m_nodesPos[i], prefab == NODE_NORMAL_NAME ? m_defultNormalValue : m_defultFullValue);
            }
        }

        public void SetShouldUpdateBoostNode(bool update)
        {
            this.m_shouldUpdateNodes = update;
        }

        public List<BoostNode> GetAllBoostNodes()
        {
            // Returns the task's own list, so changes through it affect the nodes this task ticks
            // and destroys.
            return m_boostNodes;
        }

        public void SetDefaultNormalValue(int normalValue)
        {
            m_defultNormalValue = normalValue;
        }

        public void SetDefaultFullValue(int fullValue)
        {
            m_defultFullValue = fullValue;
        }

        public void SetBoostNodeValue(int idx, int boostValue)
        {
            // Out-of-range indices are ignored; the index follows load-completion order, not node
            // id.
            if (idx < 0 || idx >= m_boostNodes.Count)
                return;

            m_boostNodes[idx].SetBoostValue(boostValue);
        }
    }
}
