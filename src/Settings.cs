using UnityEngine;

public class Settings : MonoBehaviour
{
	public static Settings Instance;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// One more respawn in the saved lifetime count ("LifetimeRespawnCount").
	/// </summary>
	public void UpdateLifetimeRespawnCount()
	{
		PlayerPrefs.SetInt("LifetimeRespawnCount", PlayerPrefs.GetInt("LifetimeRespawnCount") + 1);
	}
}
