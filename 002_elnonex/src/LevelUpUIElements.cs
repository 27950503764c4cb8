/*
 * Serialized references for a level-up display: current and next level labels, a large next-level
 * label, an animator and an OK button component.
 */
using UnityEngine;
using TMPro;

public class LevelUpUIElements : MonoBehaviour
{
    public TextMeshProUGUI m_textLevelNow;
    public TextMeshProUGUI m_textLevelNext;
    public TextMeshProUGUI m_textBigLevelNext;
    public Animator m_animator;
    public ScBtnEffect m_okBtnEffect;
}
