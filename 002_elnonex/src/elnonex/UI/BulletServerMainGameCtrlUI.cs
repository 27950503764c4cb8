/*
 * A screen that loads its prefab on the normal canvas when constructed. It also holds an
 * index-based lookup of bullet vehicles.
 */
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.UI;

namespace ELNONEX.UI
{
    public class BulletServerMainGameCtrlUI : ScreenBase
    {
        public BulletServerMainGameCtrlUI()
        {
            LoadScreen("Prefabs/BulletServerMainGameCtrlUI", CanvasType.Normal, false, ConstAssetBundleName.UI_PREFABS);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        int m_targetIdx = -1;
        /// <summary>
        /// Advances the index and returns that vehicle's transform. If the index is not positive or
        /// no vehicle exists at it, the method resets the index to -1 and returns null.
        /// </summary>
        UnityEngine.Transform FindNextTarget()
        {
            m_targetIdx ++;
            int target = m_targetIdx;

            if(target <= 0)
            {
                m_targetIdx = -1;
                return null;
            }

            var car = Services.Get<GameVehicleManager>().GetBulletVehicle(target);
            if(car == null)
            {
                m_targetIdx = -1;
                return null;
            }

            return car.gameObject.transform;
        }
    }
}
