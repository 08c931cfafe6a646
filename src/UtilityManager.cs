using UnityEngine;

/// <summary>
/// The utilities the player owns, read from the saved data ("Utility_" and the utility's name).
/// </summary>
public class UtilityManager : MonoBehaviour
{
	public enum Utility
	{
		Helmet,
		Mobi,
	}

	public static UtilityManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public bool UtilityAvailable(Utility utility)
	{
		return PlayerPrefs.GetInt("Utility_" + utility) > 0;
	}
}
