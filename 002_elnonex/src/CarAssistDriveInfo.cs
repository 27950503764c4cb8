/*
 * Draws the attached BulletVehicle's current speed as a 30-point debug label, in a screen-sized
 * area offset 400 pixels from the right edge.
 */
using UnityEngine;

public class CarAssistDriveInfo : MonoBehaviour {
	private BulletVehicle vehicleObj;

	Rect 		screenRect = new Rect();
	GUIStyle	guiStyle	= new GUIStyle();

	void Start ()
	{
		vehicleObj = this.GetComponent<BulletVehicle>();

		screenRect.x = Screen.width - 400;
		screenRect.y = 0;
		screenRect.width  = Screen.width;
		screenRect.height = Screen.height;
		guiStyle.fontSize = 30;

	}
	void OnGUI()
	{
		// Nothing is drawn without a BulletVehicle on the same GameObject, or while debug mode is
		// off.
		if (null == vehicleObj)
		{
			return;
		}

        if (ELNONEX.ServiceLocator<GameSettingsService>.Instance.Data.IsDebugMode == false)
        {
            return;
        }

		GUILayout.BeginArea (screenRect);
		GUILayout.Label (string.Format ("vehicle speed: {0}", vehicleObj.GetCurrentSpeed ()), guiStyle);
		GUILayout.EndArea ();
	}
}
