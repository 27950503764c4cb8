/*
 * Holds the training grid transform and the set of single training selection elements.
 */
using TMPro;
using UnityEngine;

internal class TrainingSelectionElements : MonoBehaviour
{
    [Header("Training")]
    public Transform m_grid;

    [Header("SingleTraining")]
    public SingleTrainingSelectionElements[] m_singleTrainingEles;
}
