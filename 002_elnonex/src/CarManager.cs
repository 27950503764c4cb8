/*
 * Keeps the placed car objects and a shadow projector list that is read by the same index. In
 * single-player matches it places each car at a random spawn point of its team. It resets a car by
 * hiding it, then restoring its boost, enabling and visibility one frame later in a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using RG;
using ri.MainGame;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;

public class CarManager : MonoBehaviour
{
    private const int INIT_BOOST_VALUE = 34;

	private GameEventListener	m_eventListener = null;
	private List<GameObject>	m_cars;	//! 配置されているカーの全オブジェクト
	/// <summary>
	/// Read with the index a car has in m_cars, so entry i must belong to car i.
	/// </summary>
	private List<CarProjector>	m_carShadows = new List<CarProjector>();
	
	public CarManager()
	{
		m_eventListener = new GameEventListener();
		m_cars = new List<GameObject>();
	}
    
    void OnDestroy()
    {
		if (null != m_eventListener)
		{
			m_eventListener.Destroy();
			m_eventListener = null;
		}
    }
    
    public void ShowCarShadows(GameObject _carObj)
    {
        // FindIndex gives -1 for a car that is not in m_cars, and indexing the shadow list with -1
        // throws, so only registered cars may be passed.
        int index = m_cars.FindIndex(x => x.Equals(_carObj));
        m_carShadows[index].gameObject.SetActive(true);
    }
    
    public void HideCarShadows(GameObject _carObj)
    {
        int index = m_cars.FindIndex(x => x.Equals(_carObj));
        m_carShadows[index].gameObject.SetActive(false);
    }

    //! チーム分け
    public void MatchTeam(GameObject arenaObj)
    {
        // Team positions are stored from the arena before the refresh, and both steps come before
        // any GetRandomTeamPos call in the loop.
        Services.Get<MainGameDataManager>().SetTeamPosData(arenaObj);
        Services.Get<MainGameDataManager>().RefreshTeamPos();

		string strBuff = string.Empty;

		// Cars are placed only in single-player; otherwise only the team data setup above runs.
		if (Services.Get<NetworkDataManager>().IsSinglePlayer())
		{
			int redIdx =0;
			int blueIdx=0;

			for (int i=0; i<m_cars.Count; ++i )
			{
				VehicleBase car = m_cars[i].GetComponent<VehicleBase>();
				// Objects without a VehicleBase component are skipped.
				if (null == car)
					continue;

                GameObject posObj = Services.Get<MainGameDataManager>().GetRandomTeamPos(car.Teamtype);

				if (car is VehiclePlayer)
				{
					SetCarTeamPos(car, posObj);

                    car.SetPlayerName(Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).Name);
                    car.HidePlayerName(true);
				}
				else
				{
					// Non-player vehicles get no spawn position or name, only this error.
					RiDebug.LogError("Unknown vehicle type");
				}

				if (TeamType.Red == car.Teamtype)
				{
				redIdx++;
				}
				else if (TeamType.Blue == car.Teamtype)
				{
				blueIdx++;
				}
			}
		}
    }

    //--------------------------------------------------------------------------------
    //!
    //! カーにチーム位置情報を入れる
    //!
    //--------------------------------------------------------------------------------
    private void SetCarTeamPos(VehicleBase carObj, GameObject teamPosObj)
    {
        carObj.SpawnPosObj = teamPosObj;
        // The spawn position is assigned before the CountdownStart event for this car is sent.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.CountdownStart, carObj.gameObject, false);
    }

    //--------------------------------------------------------------------------------
    //!
    //! データ設定
    //!
    //--------------------------------------------------------------------------------
    private void SetVehicleData(VehicleBase vehecleObj)
    {
        MatchVariablesDataObject match_val = Services.Get<MatchVariablesDataObject>();

        // The maximum steer angle takes the low-speed angle, while top speed comes from
        // VehicleSetting rather than the match variables.
        vehecleObj.MaximumSteerAngle = match_val.LowSpeedAngle;
        vehecleObj.TopSpeed          = ServiceLocator<VehicleSetting>.Instance.MaxSpeed;
        vehecleObj.LowSpeedAngle     = match_val.LowSpeedAngle;
        vehecleObj.HighSpeedAngle    = match_val.HighSpeedAngle;
    }

    public void ResetCar(VehicleBase p_car)
    {
        p_car.VisibleCar(false);
        // The car stays hidden until the coroutine resumes.
        StartCoroutine(ResetCarRoutine(p_car));
    }

    private IEnumerator ResetCarRoutine(VehicleBase p_car)
    {
        // Waits one frame before restoring the car, so boost becomes 34 on the frame after
        // ResetCar.
        yield return null;
        
        p_car.BoostValue = INIT_BOOST_VALUE;
        p_car.enabled = true;
        p_car.VisibleCar(true);

        // The root rigidbody is left kinematic, so physics forces do not move it after the reset.
        p_car.RootRig.isKinematic = true;
    }
}
