/*
 * Gathers the lobby screen's scene references in one component. Header labels group them in the
 * Inspector into practice progress, dynamic movement, lights, unlock panels, live host room and
 * music wave sections. The class has no logic: each field is wired in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LobbyUIElements : MonoBehaviour
{
    /// <summary>
    /// These fields sit above the first Header, so they show without a heading in the Inspector.
    /// </summary>
    public RectTransform PracticeNow;
    public RectTransform JoinMatchGrid;
    public RectTransform UIAnchor;
    public ParticleSystem[] DistortionParticles;
    public TextMeshProUGUI EventEndTimeTxt ;
    public GameObject EventEndTimeRoot;
    public GameObject LiveIcon;
    public GameObject FreeEventRoot;
    public TextMeshProUGUI FreeEventTicketsTxt;
    public GameObject QuickPlayCursor;

    [Header("Practice Progress")]
    public GameObject PracticeRoot;
    public RectTransform PracticeProgress;
    public TextMeshProUGUI PracticeProgressText;

    public TextMeshProUGUI ButtonText;

    [Header("Dynamic Movement")]
    public DynamicMovementElements DynamicObjects;

    [Header("Lights")]
    public CanvasGroup[] LightCanvasGroup;

    [Header("Practice Unlock Panel")]
    public GameObject[] PracticeUnlockPanels;

    [Header("Tournament Unlock Panel")]
    public GameObject TournamentUnlockPanel;
    public TextMeshProUGUI TournamentUnlockText;

    [Header("Host Room Live")]
    public GameObject m_HostRoomLiveUI;

    [Header("Muisc Wave")]
    public GameObject MusicWaveRoot;
    public RectTransform MusicWaveBackground;
    public TextMeshProUGUI TextMusicAuthor;
    public TextMeshProUGUI TextMusicName;
    /// <summary>
    /// SpriteMusicWaves and ImageMusicWaves are separate arrays, and nothing here ties their
    /// lengths or orders together.
    /// </summary>
    public Sprite[] SpriteMusicWaves;
    public Image[] ImageMusicWaves;
}
