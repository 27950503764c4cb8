/*
 * Pools explosion GameObjects from one resource path: the constructor fills the queue, and Destroy
 * removes the queued objects and the parent.
 */
using UnityEngine;
using ELNONEX.Pool;

public class BallExplosionPool : BasePool {

    public BallExplosionPool(string resourcePath, int initialSize = 1): base(resourcePath, initialSize) {
        LoadReferenceObj();
        Initialize();
    }

    //destory pool
    public void Destroy() {
        if (null != m_pool) {
            foreach (var item in m_pool) {
                if (null != item) {
                    GameObject.Destroy(item);
                }
            }
            m_pool.Clear();
        }

        if (null != Parent) {
            GameObject.Destroy(Parent);
        }
    }
  
    protected override void SetActive(GameObject gameObj) {
        gameObj.SetActive(true);
    }

    /// <summary>
    /// Unlike the base version, this skips null and does not move the object under Parent.
    /// </summary>
    protected override void SetInactive(GameObject gameObj) {
        if(null != gameObj)
            gameObj.SetActive(false);
    }
}
