/*
 * Sums each mission's progress in a dictionary, reached through the static Instance that the last
 * woken manager sets.
 */
using UnityEngine;
using System.Collections.Generic;

public enum MissionID
{
	CollideWithXBillBoards,
	Sneak3Spiders,
}

/// <summary>
/// Keeps the progress of each mission.
/// </summary>
public class MissionManager : MonoBehaviour
{
	public static MissionManager Instance;

	public Dictionary<MissionID, float> Progress = new Dictionary<MissionID, float>();

	void Awake()
	{
		Instance = this;
	}

	public void UpdateMissionStatus(MissionID id, float amount)
	{
		float progress;
		// A mission with no entry yet reads as 0, so its first update stores just the amount.
		Progress.TryGetValue(id, out progress);
		Progress[id] = progress + amount;
	}
}
