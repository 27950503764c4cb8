using UnityEngine;

namespace ELNONEX.Pool {
    /// <summary>
    /// Pool of chat message rows: a row handed out is put under the chat's messages root and
    /// shown; a row given back is hidden under the pool's own parent.
    /// </summary>
    public class ChatMessageGameObjPool : BasePool
    {
        GameObject m_messagesRoot;

        public ChatMessageGameObjPool(GameObject messagesRoot, string resourcePath, int initialSize = 1)
            : base(resourcePath, initialSize) {
            m_messagesRoot = messagesRoot;
            Initialize();
        }

        protected override void SetActive(GameObject gameObj) {
            if (null == gameObj) {
                return;
            }

            gameObj.transform.SetParent(m_messagesRoot.transform, false);
            gameObj.SetActive(true);
        }
    }
}
