using UnityEngine;
using System.Collections.Generic;

public class ColorSetter : MonoBehaviour 
{
	//List of colors to call upon for this building, will be used so that each building looks diff
	public List<Color> ColorList = new List<Color>();
	
	private void Awake()
	{
		SetRandomColor();
	}

	/// <summary>
	/// ColorList must not be empty, and the parent needs a base_wreck child with a SpriteRenderer.
	/// </summary>
	public void SetRandomColor()
	{
		Color color = ColorList[Random.Range(0, ColorList.Count)];
		GetComponent<SpriteRenderer>().color = color;
		transform.parent.FindChild("base_wreck").GetComponent<SpriteRenderer>().color = color;
	}
}
