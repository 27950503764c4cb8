/*
 * Slides a UI object along its local x axis between two configured positions with LeanTween,
 * optionally placing it at the slide-out position on Awake.
 */
using UnityEngine;

public class TweenMoveLocalX : MonoBehaviour
{
    //個別畫面控制的物件的移動scale
    [SerializeField] private int   m_slideInX;
    [SerializeField] private int   m_slideOutX;
    [SerializeField] private float m_duration;

    [SerializeField] private bool m_initOnSlideOutX = true;

    private void Awake()
    {
        if (m_initOnSlideOutX)
        {
            RectTransform rect = this.GetComponent<RectTransform>();
            // Only x is replaced; y and z keep their scene values.
            Vector3       pos  = rect.localPosition;
            pos.x              = m_slideOutX;
            rect.localPosition = pos;
        }
    }

    public void AnimSlide(bool isSlideIn)
    {
        // True tweens to the slide-in x and false to the slide-out x, over m_duration seconds.
        float x = isSlideIn ? m_slideInX : m_slideOutX;
        LeanTween.moveLocalX(this.gameObject, x, m_duration);
    }
}
