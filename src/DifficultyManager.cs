using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The difficulty levels; DifficultyInt is the current one.
/// </summary>
public class DifficultyManager : MonoBehaviour
{
	[System.Serializable]
	public class DifficultyParam
	{
		/// <summary>
		/// The player's run speed, a distance per 0.02 s step as Player.SetSpeed takes it.
		/// </summary>
		public float PlayerSpeed = 0.09f;
		public float VehicleSpeedScale = 1.0f;
	}

	public static DifficultyManager Instance;

	public List<DifficultyParam> DifficultyParams = new List<DifficultyParam>();
	public int DifficultyInt;

	void Awake()
	{
		Instance = this;
	}
}
