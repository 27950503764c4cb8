/*
 * Shows a debug overlay of a car's ground and jump state. The constructor subscribes to two events
 * and builds the screen. The car arrives later through MainGame_SendCarData, and until then Update
 * does nothing. Pause and Resume only hide or show the screen root, and Destroy lets the base
 * class tear down before the screen is released.
 */
using UnityEngine;

public class DebugMessageTask : ELNONEX.StateManagement.Task
{
	DebugMessageScreen m_screen;
	VehiclePlayer m_car;
	string m_debugMessage;

	public DebugMessageTask()
	{
		ListenForEvent(EGameEvents.MainGame_SendCarData,EventCallback_GetCarData);
		ListenForEvent(EGameEvents.MainGame_DebugValueChange,EventCallback_DebugValueChange);
		CreateScreen();
	}

	void CreateScreen()
	{
		m_screen = new DebugMessageScreen();
	}

	void DestroyScreen()
	{
		if (m_screen!=null)
		{
			m_screen.Destroy();
			m_screen = null;
		}
	}

	#region IStateManagement
	public override void Pause()
	{
		Show(false);
	}

	public override void Resume()
	{
		Show(true);
	}

	public override void Show( bool show )
	{
		// This returns early once DestroyScreen has cleared the screen, so late Show, Pause or
		// Resume calls are ignored.
		if (m_screen==null)
			return;

		m_screen.Root.SetActive(show);
	}
	#endregion

	public override void Update( float deltaTime )
	{
		if (m_car == null)
			return;

		// The text is rebuilt from empty on every frame, so its lines never pile up.
		m_debugMessage = string.Empty;

		m_debugMessage += string.Format("IsGround = {0}\n", m_car.IsGround);
		m_debugMessage += string.Format("IsFullGround = {0}\n", m_car.IsFullGround);
		m_debugMessage += string.Format("CanAirJump = {0}\n", m_car.AirJump);
		m_debugMessage += string.Format("PressBtn = {0}\n", ELNONEX.Utils.Services.Get<MainGameDataManager>().DebugJoyStickBtnState);

		if( !m_car.IsGround )
		{
			m_debugMessage += string.Format("Message : {0}\n", "Jump ignored - car not on ground" );
		}
		
		m_screen.SetMessage(m_debugMessage);
	}

	public override void Destroy()
	{
		base.Destroy();

		DestroyScreen();
	}

	private ELNONEX.Event.EventResult EventCallback_GetCarData(object eventData)
	{
		// The event payload must be a VehiclePlayer; any other type makes this cast throw.
		m_car = (VehiclePlayer)eventData;
		return null;
	}

	private ELNONEX.Event.EventResult EventCallback_DebugValueChange(object eventData)
	{
		m_screen.UpdateData();
		return null;
	}
}
