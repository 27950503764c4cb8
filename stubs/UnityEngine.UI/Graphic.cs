// Stand-in for Unity UI's Graphic: the base of what shows on a canvas (images, texts). It holds its colour,
// material and raycast flag, and a cross-fade moves its CanvasRenderer's alpha over time; nothing is drawn.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        Material m_Material;
        Color m_Color = Color.white;
        bool m_RaycastTarget = true;
        Coroutine m_AlphaFade;

        protected static Texture2D s_WhiteTexture
        {
            get { return Texture2D.whiteTexture; }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        /// <summary>
        /// With no material set, this is the one default UI material that all graphics share.
        /// </summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                if (s_DefaultUI == null)
                {
                    s_DefaultUI = new Material(Shader.Find("UI/Default"));
                }
                return s_DefaultUI;
            }
            set { m_Material = value; }
        }

        public virtual Texture mainTexture
        {
            get { return s_WhiteTexture; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>(); }
        }

        /// <summary>
        /// Nothing is drawn, so there is no mesh or material to rebuild; subclasses extend these.
        /// </summary>
        public virtual void SetVerticesDirty()
        {
        }

        protected virtual void UpdateMaterial()
        {
        }

        /// <summary>
        /// Moves the CanvasRenderer's alpha to alpha over duration seconds; at once when the duration is 0 or the
        /// object is not active.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (m_AlphaFade != null)
            {
                StopCoroutine(m_AlphaFade);
                m_AlphaFade = null;
            }

            if (duration <= 0f || !isActiveAndEnabled)
            {
                canvasRenderer.SetAlpha(alpha);
                return;
            }

            m_AlphaFade = StartCoroutine(FadeAlpha(alpha, duration, ignoreTimeScale));
        }

        IEnumerator FadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            float start = canvasRenderer.GetAlpha();
            float elapsed = 0f;
            while (elapsed < duration)
            {
                yield return null;
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetAlpha(Mathf.Lerp(start, alpha, elapsed / duration));
            }
            m_AlphaFade = null;
        }
    }
}
