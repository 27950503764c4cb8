// Stand-in for BulletSharp.ActivationState (Bullet physics, native underneath): whether a body takes
// part in the stand-in world's steps. Both spellings the game's scripts use name the same states.
namespace BulletSharp
{
    public enum ActivationState
    {
        ActiveTag = 1,
        IslandSleeping = 2,
        WantsDeactivation = 3,
        DisableDeactivation = 4,
        DisableSimulation = 5,
        ACTIVE_TAG = ActiveTag
    }
}
