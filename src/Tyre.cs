/*
 * Spins the wheel about z each frame by 60 degrees per second per unit of speed from the vehicle
 * two parents up, only while enabled.
 */
using UnityEngine;
using System.Collections;

public class Tyre : MonoBehaviour {

	private Transform MyTransform;
	public Vehichle VScript;
	
	private void OnEnable()
	{
		if (MyTransform == null)
		{
			MyTransform = transform;
			VScript = transform.parent.parent.GetComponent<Vehichle>();
		}
		StartCoroutine(Rotate());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}
	
	IEnumerator Rotate()
	{
		while (true)
		{
			MyTransform.Rotate(0, 0, 60.0f * VScript.GetSpeed() * Time.deltaTime);
			yield return null;
		}
	}
}
