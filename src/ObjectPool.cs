/*
 * Hands out copies of one prefab kept as children of this object: Awake makes NumInitObjects
 * inactive copies, and GetInActiveObject activates the first inactive copy in the list; a copy
 * becomes free again once something deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Copies of one prefab under this object; an inactive copy is a free one.
/// </summary>
public class ObjectPool : MonoBehaviour
{
	public enum PoolType
	{
		None,
		FragmentSmoke, TrailSmoke,
		Vehichle_Type0, Vehichle_Type1, Vehichle_Type2, Vehichle_Type3, Vehichle_Type4, Vehichle_Type5, Vehichle_Type6,
		SO_TrafficLight, SO_DistanceBoard, SO_WreckBall, SO_IronBall, SO_SlantUpBeam, SO_SlantDownWood, SO_Bin, SO_Reel, SO_TrafficCone,
		Rock,
		EnemyPool_Type0, EnemyPool_Type1, EnemyPool_Type2, EnemyPool_Type3,
	}

	public PoolType Type;
	public GameObject Prefab;
	public int NumInitObjects;

	List<GameObject> ObjectList = new List<GameObject>();

	void Awake()
	{
		for (int i = 0; i < NumInitObjects; ++i)
			AddObject();
	}

	GameObject AddObject()
	{
		GameObject obj = Instantiate(Prefab);
		obj.transform.parent = transform;
		obj.SetActive(false);
		ObjectList.Add(obj);
		return obj;
	}

	public GameObject GetInActiveObject()
	{
		// With every copy active, Find gives null and the pool grows by one copy, made inactive
		// and then activated here.
		GameObject obj = ObjectList.Find(o => !o.activeSelf) ?? AddObject();
		obj.SetActive(true);
		return obj;
	}
}
