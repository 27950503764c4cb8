using UnityEngine;

namespace ELNONEX
{
    /// <summary>
    /// A car in the Bullet world, as the replay camera follows the last car that hit the ball.
    /// </summary>
    public interface IBulletVehicle
    {
        Transform GetRootTrans();
    }
}
