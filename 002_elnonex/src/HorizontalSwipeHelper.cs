/*
 * Shifts a target grid sideways while the mouse is dragged mostly horizontally, disables the
 * listed scroll rects during that shift, and re-enables them when the button is released.
 */
using UnityEngine.UI;
using UnityEngine;

public class HorizontalSwipeHelper : MonoBehaviour
{
    [SerializeField] float m_yTolerance = 5f;
    [SerializeField] float m_xThreshold = 10f;
    [SerializeField] float m_strength = 1f;
    [SerializeField] ScrollRect[] m_scrollRects;
    [SerializeField] Transform m_targetGrid;

    bool m_mouseDown = false;
    Vector3 m_mousePos;

    void Update()
    {
        if (m_mouseDown)
        {
            // Deltas are measured per frame, so a slow drag that stays under the x threshold never
            // moves the grid. The press frame computes no delta, because the pressed flag is only
            // set further down.
            Vector3 mouseDiff = Input.mousePosition - m_mousePos;
            m_mousePos = Input.mousePosition;

            if (Mathf.Abs(mouseDiff.y) < m_yTolerance && Mathf.Abs(mouseDiff.x) > m_xThreshold)
            {
                EnableVerticalScrollRects(false);
                m_targetGrid.transform.localPosition += new Vector3(mouseDiff.x * m_strength, 0, 0);
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            m_mouseDown = true;
            m_mousePos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            m_mouseDown = false;
            EnableVerticalScrollRects(true);
        }
    }

    void EnableVerticalScrollRects(bool p_enable)
    {
        for (int i = 0; i < m_scrollRects.Length; i++)
            m_scrollRects[i].enabled = p_enable;
    }
}
