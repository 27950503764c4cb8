/*
 * Holds scene references for a lobby podium: camera objects, the platform with its lights and fog,
 * the car roots, three loot crates, four coloured podium effects and two planar reflections; it
 * has no methods and only groups these for other code to reach.
 */
using UnityEngine;

public class LobbyPodium : MonoBehaviour
{
    public GameObject podium;
    [Header("Camera")]
    public GameObject CarCameraAnchor;
    public GameObject CarCameraForMove;
    public Camera SceneCamera;
    public Animator CarCameraAnimator;
    [Header("Podium")]
    public GameObject Platform;
    public Animator PlatformAnim;
    public Transform CarModelRoot;
    public GameObject WallLight;
    public GameObject BaseLight;
    public GameObject DarkFogRoot;
    /// <summary>
    /// Fog particle systems, kept apart from DarkFogRoot so they can be reached without a search.
    /// </summary>
    public ParticleSystem[] DarkFogs;
    public GameObject StopRotateFX;
    public GameObject DropCarEffect;
    public GameObjShake CameraShake;
    public Transform PodiumRotateParent;
    public Transform PodiumCarRoot;
    [Header("LootCrate")]
    public GameObject LootCrateRoot;
    /// <summary>
    /// Gold, silver and bronze each have a matching Transform, Animator and white fill
    /// SpriteRenderer below.
    /// </summary>
    public Transform GoldLootCrate;
    public Transform SilverLootCrate;
    public Transform BronzeLootCrate;
    public Animator GoldLootCrateAnimator;
    public Animator SilverLootCrateAnimator;
    public Animator BronzeLootCrateAnimator;
    public SpriteRenderer GoldWhiteFill;
    public SpriteRenderer SilverWhiteFill;
    public SpriteRenderer BronzeWhiteFill;
    [Header("PodiumFX")]
    public GameObject BluePodiumFX;
    public GameObject GoldPodiumFX;
    public GameObject GreenPodiumFX;
    public GameObject PurplePodiumFX;
    [Header("Reflection")]
    public PlanarRealtimeReflection NormalReflection;
    public PlanarRealtimeReflection BackReflection;
}
