using UnityEngine;

/// <summary>
/// Posts the game's sound events to Wwise, on the object of the script that asks.
/// </summary>
public class WWisePlayer : MonoBehaviour
{
	public static WWisePlayer Instance;

	void Awake()
	{
		Instance = this;
	}

	public void PostSoundEvent(MonoBehaviour caller, string eventName)
	{
		AkSoundEngine.PostEvent(eventName, caller.gameObject);
	}
}
