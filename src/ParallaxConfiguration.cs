/*
 * Holds inspector-editable values for a parallax setup: origin, per-layer height and depth steps,
 * scroll speeds and their increments, segment and split counts, scale, and per-layer lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParallaxConfiguration : MonoBehaviour
{
  public Vector3 Org = new Vector3(-18.0f, -0.25f, 30.0f);
  public float YIncr = 1.6f;
  public float ZIncr = 0.2f;
  public float ScrollSpeed = 0.5f;
  public float ScrollSpeedIncr = 0.5f;
  public int NumSegments = 6;
  public int NumSplits = 2;
  public float Scale = 2.0f;
  public List<float> BackScrollSpeedIncrList = new List<float>();
  public List<float> BreakProbability = new List<float>();
}
