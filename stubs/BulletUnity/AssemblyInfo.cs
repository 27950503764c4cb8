// Stand-in for Bullet physics for Unity: in Unity the wrappers are compiled with the game's scripts,
// so game classes override their internal members (Door overrides BCollisionObject.Start); the game
// assembly is let see them.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game")]
