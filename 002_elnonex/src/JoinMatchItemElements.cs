/*
 * Holds Inspector-assigned references for one join-match list row: layout sizing, room id labels,
 * room details, a join button and two arrays of per-team player slots.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class JoinMatchItemElements : MonoBehaviour
{
    public LayoutElement LayoutElement;
    public TextMeshProUGUI MatchIdTitle;
    public Text MatchId;
    public TextMeshProUGUI RoomDetail;
    public Button ButtonJoin;
    public JoinMatchPlayer[] PlayersBlueTeam;
    public JoinMatchPlayer[] PlayersRedTeam;
}
