using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A coin on the road. It sits in the player's cache while it is within the player's collider
/// half width (plus a margin) along x, and in the dog's while near the dog, so Player and Dog check
/// only those; it leaves both when it goes back to its pool.
/// </summary>
public class Coin : MonoBehaviour
{
	// Player and Dog copy these references once, so they stay the same lists.
	public static readonly List<Transform> CoinCacheForPlayerColisionCheck = new List<Transform>();
	public static readonly List<Transform> CoinCacheForDogColisionCheck = new List<Transform>();

	/// <summary>
	/// Half width of the player's collider; Player sets it for the animation shown.
	/// </summary>
	public static float PlayerColliderWBy2 = 1.5f;

	const float PlayerCacheMarginX = 1.0f;
	const float DogCacheDx = 4.0f;

	public int CoinValue = 1;

	public Transform CoinTransform { get; private set; }

	void Awake()
	{
		CoinTransform = transform;
	}

	void Update()
	{
		Player player = GameManager.Instance.GetPlayerScript();
		float x = CoinTransform.position.x;
		SetCached(CoinCacheForPlayerColisionCheck, Mathf.Abs(x - player.transform.position.x) < PlayerColliderWBy2 + PlayerCacheMarginX);
		SetCached(CoinCacheForDogColisionCheck, player.Dog.activeInHierarchy && Mathf.Abs(x - player.Dog.transform.position.x) < DogCacheDx);
	}

	void SetCached(List<Transform> cache, bool isNear)
	{
		if (!isNear)
			cache.Remove(CoinTransform);
		else if (!cache.Contains(CoinTransform))
			cache.Add(CoinTransform);
	}

	void OnDisable()
	{
		CoinCacheForPlayerColisionCheck.Remove(CoinTransform);
		CoinCacheForDogColisionCheck.Remove(CoinTransform);
	}

	public int Value()
	{
		return CoinValue;
	}

	public void ReturnCoinToPool()
	{
		gameObject.SetActive(false);
	}

	public static Vector3 FindCenterOfMassOfDogCoinCache()
	{
		Vector3 sum = Vector3.zero;
		foreach (Transform t in CoinCacheForDogColisionCheck)
			sum += t.position;
		return CoinCacheForDogColisionCheck.Count > 0 ? sum / CoinCacheForDogColisionCheck.Count : sum;
	}

	/// <summary>
	/// The coin of the dog's cache with the smallest x above the given one, or null.
	/// </summary>
	public static Transform FindNearestCoinInDogCoinCacheAheadOf(float x)
	{
		Transform nearest = null;
		foreach (Transform t in CoinCacheForDogColisionCheck)
		{
			if (t.position.x > x && (nearest == null || t.position.x < nearest.position.x))
				nearest = t;
		}
		return nearest;
	}
}
