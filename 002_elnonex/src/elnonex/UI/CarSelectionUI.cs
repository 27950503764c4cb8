/*
 * Builds the garage car picker. It loads the screen, wires the two arrow buttons, instantiates a
 * presentation root, creates one display car per CarResSettings entry under it and selects the
 * first. Arrow clicks move a LoopIndexer over m_carObjs, and SwitchCar writes the chosen car's id
 * to MainGameDataManager.selectedCarData. The Visible setter shows or hides the cars and shadow
 * with the screen, and sends an event that sets the garage UI to the opposite state. Destroy frees
 * the listener and the presentation root before the base cleanup.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.CarObject;
using ELNONEX;

namespace ELNONEX.UI
{
	public class CarSelectionUI : ScreenBase
	{
		public class CarObj
		{
			public int id;
			public GameObject gameObj;
			
			public CarObj() 
			{ 
			}
		}
		
		GameObject m_carRoot;
		GameObject m_carShadow;
		GameObject m_carPresentationRoot;

		/// <summary>
		/// Filled in the order CarResSettings enumerates its settings, so list positions are the
		/// indexes passed to SwitchCar.
		/// </summary>
		List<CarObj> m_carObjs = new List<CarObj>();
		LoopIndexer<CarObj> m_indexer;
		
		GameEventListener m_eventListener;

		public CarSelectionUI()
		{
			LoadScreen("Assets/Bundles/UIPrefabs/CarSelectionUI.prefab");

			SetOnClickedCallback("Buttons/ArrowLeft", OnArrowLeftClicked);
			SetOnClickedCallback("Buttons/ArrowRight", OnArrowRightClicked);

			m_indexer = new LoopIndexer<CarObj>(m_carObjs);

			GameObject l_carPresentationRoot = GameObject.Instantiate( Services.Get<ResourceManager>().Load("Assets/Bundles/UIPrefabs/CarPresentationRoot.prefab", "ui_prefabs") ) as GameObject;
			m_carRoot = GameObjectUtils.FindChild( l_carPresentationRoot,"CarRoot" );
			m_carShadow = GameObjectUtils.FindChild( l_carPresentationRoot, "CarShadow" );
			m_carPresentationRoot = l_carPresentationRoot;

			m_eventListener = new GameEventListener();
			m_eventListener.ListenForEvent(EGameEvents.Lobby_SwitchToGarageCameraDone, HandleSwitchToGarageCameraDone);

			InitCarResources();
			CreateCars();
			// Selects the car at index 0. With no cars, no id is written.
			SwitchCar(0);
		}

		public override bool Visible 
		{ 
			get
			{
				return base.Visible;
			}

			set
			{
				base.Visible = value;
				m_carRoot.SetActive(Visible);
				m_carShadow.SetActive(Visible);
				// The garage UI is hidden while this screen shows and is shown again when it
				// hides.
				if (base.Visible)
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_HideGarageUI, null);
				}
				else
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_ShowGarageUI, null);
				}
			}
		}

		public override void Destroy()
		{
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}

			if (m_carPresentationRoot != null)
			{
				UnityEngine.Object.Destroy(m_carPresentationRoot);
				m_carPresentationRoot = null;
			}

			base.Destroy();
		}

		private void OnArrowLeftClicked()
		{
			m_indexer.MoveNext();
			SwitchCar(m_indexer.GetCurIdx());
		}

		private void OnArrowRightClicked()
		{
			m_indexer.MovePrev();
			SwitchCar(m_indexer.GetCurIdx());
		}

		EventResult HandleSwitchToGarageCameraDone(object eventData)
		{
			return null;
		}

		private void InitCarResources()
		{
			Services.Get<CarResSettings>().GetDatasEnumerator();
		}

		private void CreateCars()
		{
			List<CarResSettings.Setting>.Enumerator settingIt = Services.Get<CarResSettings>().GetDatasEnumerator();

			CarResSettings.Setting setting = null;
			while( settingIt.MoveNext() )
			{
				setting = settingIt.Current;
				var carObj = CreateCar(setting.id);
				var car = new CarObj{id=setting.id, gameObj=carObj};
				m_carObjs.Add(car);

				GameObjectUtils.AddChild(m_carRoot, carObj );
			}
		}

		private GameObject CreateCar(int carId)
		{
			CarResSettings.Setting setting = Services.Get<CarResSettings>().GetSetting(carId);
			if( setting != null )
			{
				GameObject curGobj = CarUtils.CreateVehicleGameObj( carId, "Assets/Bundles/Vehicles/Balrog", false );

				curGobj.transform.position = new Vector3(setting.position.x, setting.position.y, setting.position.z);
				// Turns each display car 140 degrees about Y.
				curGobj.transform.Rotate(new Vector3(0, 140, 0));

				// Without gravity, the display car stays at the configured position.
				curGobj.GetComponent<Rigidbody>().useGravity = false; 

				curGobj.AddComponent<CarPresentationCtrl>();

				// In Garage, these vehicles are not supposed to move, so we need to
				// remove VehicleController component
				var vehicleController = curGobj.GetComponent<VehicleBase>();
				// Unity's Destroy takes effect at the end of the frame, so disabling first stops
				// the controller from running in the meantime.
				if (vehicleController!=null)
				{
                    vehicleController.enabled = false;
					UnityEngine.Object.Destroy(curGobj.GetComponent<VehicleBase>());
				}

				return curGobj;
			}
			return null;
		}

		private void SwitchCar(int carIdx)
		{
			int carCnt = -1;
			// Walks the list counting positions. For example, carIdx 2 selects the third car's id,
			// and an out-of-range index leaves the selection unchanged.
			foreach (var car in m_carObjs)
			{
				carCnt++;
				if( carCnt == carIdx )
				{// Change selected car item!
					Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId = car.id;
				}
			}
		}
	}
}
