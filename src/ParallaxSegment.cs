using UnityEngine;

/// <summary>
/// A piece of a parallax layer; a hidden one leaves a gap in the row.
/// </summary>
public class ParallaxSegment : MonoBehaviour
{
	public void TurnVisibility(bool isVisible)
	{
		gameObject.SetActive(isVisible);
	}
}
