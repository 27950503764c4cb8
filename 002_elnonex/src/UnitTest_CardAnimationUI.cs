/*
 * Lets a developer trigger card animations by keyboard. In each frame, each bound key pressed
 * calls the matching CardAnimationView method.
 */
using UnityEngine;

public class UnitTest_CardAnimationUI : MonoBehaviour 
{
    #region Private Variables
    CardAnimationView m_view;
    #endregion

    #region Public Variables
    [SerializeField]
    KeyCode m_resetKeycode = KeyCode.R;
    [SerializeField]
    KeyCode m_skinKeycode = KeyCode.Q;
    [SerializeField]
    KeyCode m_skillKeycode = KeyCode.W;
    [SerializeField]
    KeyCode m_currencyKeycode = KeyCode.E;
    #endregion

    #region System delegate methods
    void Awake()
    {
        // Requires a CardAnimationView on the same GameObject; Update calls into it every frame.
        m_view = GetComponent<CardAnimationView>();
    }

    void Update()
    {
        // The checks are independent, so several keys pressed in one frame run reset, skin, skill
        // and currency in that order.
        if (Input.GetKeyDown(m_resetKeycode))
        {
            m_view.ResetAnimation();
        }
        if (Input.GetKeyDown(m_skinKeycode))
        {
            m_view.PlaySkinAnimation();
        }
        if (Input.GetKeyDown(m_skillKeycode))
        {
            m_view.PlaySkillAnimation();
        }
        if (Input.GetKeyDown(m_currencyKeycode))
        {
            m_view.PlayCurrencyAnimation();
        }
    }
    #endregion
}
