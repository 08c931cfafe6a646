using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A street lamp's light, on its SpriteRenderer; TurnLamps turns every lamp on or off.
/// </summary>
public class StreetLamp : MonoBehaviour
{
	static readonly List<StreetLamp> Lamps = new List<StreetLamp>();

	void Awake()
	{
		Lamps.Add(this);
	}

	void OnDestroy()
	{
		Lamps.Remove(this);
	}

	public static void TurnLamps(bool isOn)
	{
		foreach (StreetLamp lamp in Lamps)
			lamp.GetComponent<SpriteRenderer>().enabled = isOn;
	}
}
