/*
 * Builds a spectator-only list of camera targets. Awake hides the whole object unless
 * NetworkDataManager is registered and reports a spectator. Start then fills a hidden grid with
 * one cloned WatchPlayersUnitUI per vehicle, plus a final audience-view entry. OnClick shows or
 * hides that grid.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX.Utils;
public class WatchPlayersBtnUI : MonoBehaviour {

    /// <summary>
    /// None marks an entry bound to a vehicle; AudienceView is the one non-vehicle entry, added
    /// last.
    /// </summary>
    public enum WatchPlayerCameraType
    {
        None,
        AudienceView,
    }

    [SerializeField]
    WatchPlayersUnitUI m_watchPlayersUnit;

    [SerializeField]
    GameObject m_grid;

    List<WatchPlayersUnitUI> m_units = new List<WatchPlayersUnitUI>();
    void Awake()
    {
        if (!isSpectator())
        {
            // An object deactivated in Awake does not get Start until it is activated again, so a
            // non-spectator never builds the list.
            this.gameObject.SetActive(false);
        }
    }

    bool isSpectator()
    {
        if(!Services.Has<NetworkDataManager>())
        {
            return false;
        }
        return (Services.Get<NetworkDataManager>().IsSpectator);
    }

    void Start()
    {
        if (Services.Get<ELNONEX.GameVehicleManager>() == null)
        {
            this.gameObject.SetActive(false);
            return;
        }
        var vehicles = (Services.Get<ELNONEX.GameVehicleManager>()).GetAllBulletVehicles();
        List<BulletVehicle> blueTeamVehicle = new List<BulletVehicle>();
        List<BulletVehicle> redTeamVehicle = new List<BulletVehicle>();
        // Null vehicles are skipped, and any team other than Blue goes to the red list. With [Blue
        // A, null, Red B, Blue C], the grid gets B, A, C and then the audience entry.
        for (int i = 0; i < vehicles.Length; i++)
        {
            if (vehicles[i] == null)
            {
                continue;
            }
            if (vehicles[i].TeamType == ri.MainGame.TeamType.Blue)
            {
                blueTeamVehicle.Add(vehicles[i]);
            }
            else
            {
                redTeamVehicle.Add(vehicles[i]);
            }
        }

        for (int i = 0; i < redTeamVehicle.Count; i++)
        {
            CreateWatchPlayersCamera(redTeamVehicle[i]);
        }

        for (int i = 0; i < blueTeamVehicle.Count; i++)
        {
            CreateWatchPlayersCamera(blueTeamVehicle[i]);
        }

        CreateWatchPlayersCamera(WatchPlayerCameraType.AudienceView);
        // The grid starts hidden after all entries are added; OnClick flips it.
        m_grid.SetActive(false);
    }
    public void OnClick()
    {
        m_grid.SetActive(!m_grid.activeSelf);
    }

    private void CreateWatchPlayersCamera(WatchPlayerCameraType cameraType)
    {
        var unit = addUnit();
        unit.Setup(cameraType);
    }

    private void CreateWatchPlayersCamera(BulletVehicle vehicle)
    {
        var unit = addUnit();
        unit.Setup(vehicle);
    }

    private WatchPlayersUnitUI addUnit()
    {
        GameObject inst = GameObject.Instantiate(m_watchPlayersUnit.gameObject) as GameObject;
        // SetParent keeps the world transform by default, so the local scale is set back to one
        // afterwards. The clone is activated because it copies the template's active state.
        inst.transform.SetParent(m_grid.transform);
        inst.transform.localScale = Vector3.one;
        inst.SetActive(true);
        WatchPlayersUnitUI unit = inst.GetComponent<WatchPlayersUnitUI>();
        m_units.Add(unit);
        return unit;
    }
}
