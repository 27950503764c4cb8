/*
 * Steps the Bullet dynamics world by hand, caching it in a static field on the first call that
 * finds it.
 */
using Mathf = System.Math;
using Vector3 = BulletSharp.Math.Vector3;
using UnityEngine;
using BulletUnity;
using ELNONEX.Utils;
using static ELNONEX.RB.Enums;
using BulletSharp;

namespace ELNONEX
{
	public class BulletUtils {

		private static DiscreteDynamicsWorld world = null;
		public static void SimulatePhysics()
		{
			SimulatePhysics( Services.Get<NetworkDataManager>().bulletPhysSimEveryXFrames );
		}

		public static float deltaTime = 0;
		public static bool IsLocalCarSync = false;

		public static void SimulatePhysics( int multiply ) {
			if ( world == null )
			{
				BPhysicsWorld physWorld = BPhysicsWorld.Get();
				if (physWorld == null )
				{
					RiDebug.LogWarning( "No physics world! Something might be wrong");
					return;
				}
				world = physWorld.DDWorld;
				if (world == null) return;
			}
			// Each call advances exactly one step of fixedDeltaTime times multiply, with at most
			// one substep; with 0.02 s and multiply 3, that is 0.06 s.
			world.StepSimulation(UnityEngine.Time.fixedDeltaTime * multiply, 1, UnityEngine.Time.fixedDeltaTime * multiply );
		}
	}
}
