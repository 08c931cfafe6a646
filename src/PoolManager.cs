using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
	public static PoolManager Instance;

	public List<ObjectPool> Pools = new List<ObjectPool>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// An inactive object of the pool of that type, made active; the pool grows when all are in use.
	/// </summary>
	public GameObject FindInActiveObjectOfType(ObjectPool.PoolType type)
	{
		return Pools.Find(p => p.Type == type).GetInActiveObject();
	}
}
