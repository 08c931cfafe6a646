// Stand-in for the Wwise sound engine's Unity API: nothing is heard. It keeps each event posted on
// each object, so a run can show what played; an empty event name is no event and posts nothing.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
	public struct PostedEvent
	{
		public GameObject Object;
		public string Name;
	}

	public static readonly List<PostedEvent> Posted = new List<PostedEvent>();

	public static uint PostEvent(string eventName, GameObject gameObject)
	{
		if (string.IsNullOrEmpty(eventName))
			return 0;
		Posted.Add(new PostedEvent { Object = gameObject, Name = eventName });
		return (uint)Posted.Count;
	}

	/// <summary>
	/// Kept in the same record, under the name "StopAll".
	/// </summary>
	public static void StopAll(GameObject gameObject)
	{
		Posted.Add(new PostedEvent { Object = gameObject, Name = "StopAll" });
	}
}
