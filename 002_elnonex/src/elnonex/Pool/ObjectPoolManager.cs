/*
 * Keeps one BasePool per resource path for the two explosion prefabs and routes get and return
 * calls to the matching pool. Initialize must run first, since the dictionary is created there;
 * unknown paths log an error, GetObject returns null and Recovery does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.Pool
{
	public class ObjectPoolManager : MonoBehaviour
	{
		public const string CAR_EXPLOSION ="ObjectPool/Detonator-Base";
		public const string BALL_EXPLOTION="ObjectPool/Detonator-Wide";

		Dictionary<string, BasePool> m_pools;

		public void Initialize()
		{
			m_pools = new Dictionary<string, BasePool>();
			// Each pool gets its resource path plus a count, 3 for the car explosion and 1 for the
			// ball.
			m_pools.Add(CAR_EXPLOSION, new BasePool(CAR_EXPLOSION, 3));
			m_pools.Add(BALL_EXPLOTION, new BasePool(BALL_EXPLOTION, 1));
		}

		public GameObject GetObject(string resourcePath)
		{
			if(!m_pools.ContainsKey(resourcePath))
			{
				RiDebug.LogError($"[ObjectPoolManager] - Should register [{resourcePath}] pool in Initialize().");
				return null;
			}
			return m_pools[resourcePath].GetObject();
		}

		public void Recovery(string resourcePath, GameObject recovery)
		{
			if(!m_pools.ContainsKey(resourcePath))
			{
				RiDebug.LogError($"[ObjectPoolManager] - Should register [{resourcePath}] pool in Initialize().");
				return;
			}
			m_pools[resourcePath].Recovery(recovery);
		}
	}
 
}
