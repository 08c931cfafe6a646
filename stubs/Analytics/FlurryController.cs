// Stand-in for the game's analytics service (Flurry), which is not rebuilt here: each event is
// written to the log instead of being sent.
using UnityEngine;

public class FlurryController : MonoBehaviour
{
	public enum EventID
	{
		PlayerHit,
	}

	public static FlurryController Instance;

	void Awake()
	{
		Instance = this;
	}

	public void PostEvent(EventID id, string paramName, string paramValue, bool isTimed)
	{
		Debug.Log("Analytics event " + id + ": " + paramName + " = " + paramValue + (isTimed ? " (timed)" : ""));
	}
}
