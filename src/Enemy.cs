/*
 * Enemy kind built on Animal, with a static lookup from Enemy.Type to its pool. Type0 to Type3 map
 * to the four enemy pools, and anything else maps to PoolType.None.
 */
using UnityEngine;

public class Enemy : Animal
{
	public enum Type
	{
		Type0,
		Type1,
		Type2,
		Type3,
		None
	}
	
	
	public Enemy.Type EnemyType = Enemy.Type.None;
	
	public static ObjectPool.PoolType GetPoolType(Enemy.Type eT)
	{
		ObjectPool.PoolType result;
		switch (eT)
		{
		case Enemy.Type.Type0:
			result = ObjectPool.PoolType.EnemyPool_Type0;
			break;
		case Enemy.Type.Type1:
			result = ObjectPool.PoolType.EnemyPool_Type1;
			break;
		case Enemy.Type.Type2:
			result = ObjectPool.PoolType.EnemyPool_Type2;
			break;
		case Enemy.Type.Type3:
			result = ObjectPool.PoolType.EnemyPool_Type3;
			break;
		default:
			result = ObjectPool.PoolType.None;
			break;
		}
		return result;
	}
}
