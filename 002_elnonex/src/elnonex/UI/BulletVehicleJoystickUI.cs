/*
 * A screen that loads the virtual joystick prefab on the normal canvas when constructed.
 */
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.UI;

namespace ELNONEX.UI
{
    public class BulletVehicleJoystickUI : ScreenBase
    {
        public BulletVehicleJoystickUI()
        {
            LoadScreen("Prefabs/VirtualJoyStickUI", CanvasType.Normal, false, ConstAssetBundleName.UI_PREFABS);
        }
    }
}
