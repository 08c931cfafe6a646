/*
 * Maps an obstacle's Type to an object-pool id, using the same four enemy pools as
 * Enemy.GetPoolType; None and any other value give PoolType.None.
 */
using UnityEngine;

public class DynamicObstacle : MonoBehaviour 
{
	
	public enum Type
	{
		Type0,
		Type1,
		Type2,
		Type3,
		None
	}

	/// <summary>
	/// The default None maps to no pool at all.
	/// </summary>
	public DynamicObstacle.Type ObstacleType = DynamicObstacle.Type.None;
	
	public static ObjectPool.PoolType GetPoolTypeId(DynamicObstacle.Type type)
	{
		ObjectPool.PoolType poolType;
		switch (type)
		{
		case DynamicObstacle.Type.Type0:
			poolType = ObjectPool.PoolType.EnemyPool_Type0;
			break;
		case DynamicObstacle.Type.Type1:
			poolType = ObjectPool.PoolType.EnemyPool_Type1;
			break;
		case DynamicObstacle.Type.Type2:
			poolType = ObjectPool.PoolType.EnemyPool_Type2;
			break;
		case DynamicObstacle.Type.Type3:
			poolType = ObjectPool.PoolType.EnemyPool_Type3;
			break;
		default:
			poolType = ObjectPool.PoolType.None;
			break;
		}
		return poolType;
	}
}
