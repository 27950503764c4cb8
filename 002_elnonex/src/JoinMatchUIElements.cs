/*
 * Collects the join-match screen's references: a back button, a room code input with its go
 * button, a text label, and a scrollable grid with a row template.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class JoinMatchUIElements : MonoBehaviour
{
    [Header("Title")]
    public RectTransform BackButton;

    [Header("Content")]
    public TMP_InputField InputFieldRoomCode;
    public Button ButtonGo;
    public TextMeshProUGUI TextLeft;

    public ScrollRect ScrollableRect;
    public GameObject JoinMatchListGridObject;
    public JoinMatchItemElements JoinMatchItemTemplete;
}
