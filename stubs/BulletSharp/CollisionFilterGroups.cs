// Stand-in for BulletSharp.CollisionFilterGroups (Bullet physics, native underneath): the group bits a
// collision object belongs to and the mask of groups it collides with.
using System;

namespace BulletSharp
{
    [Flags]
    public enum CollisionFilterGroups
    {
        None = 0,
        DefaultFilter = 1,
        StaticFilter = 2,
        AllFilter = -1
    }
}
