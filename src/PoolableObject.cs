using UnityEngine;

/// <summary>
/// An object of an ObjectPool, free again once it is inactive.
/// </summary>
public class PoolableObject : MonoBehaviour
{
	protected Transform MyTransform;

	void Awake()
	{
		MyTransform = transform;
	}

	public void ReturnToPool()
	{
		gameObject.SetActive(false);
	}
}
