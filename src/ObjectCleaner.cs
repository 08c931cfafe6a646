using UnityEngine;
using System.Collections;

/// <summary>
/// Sends its object back to its pool, at once or once it is OffScreenCleanDx behind the camera.
/// </summary>
public class ObjectCleaner : MonoBehaviour
{
	public float OffScreenCleanDx = 20.0f;

	public void InitiateAutoClean()
	{
		StopCoroutine("AutoClean");
		StartCoroutine("AutoClean");
	}

	IEnumerator AutoClean()
	{
		Transform cameraT = Camera.main.transform;
		while (transform.position.x > cameraT.position.x - OffScreenCleanDx)
			yield return null;
		Clean();
	}

	public void Clean()
	{
		gameObject.SetActive(false);
	}
}
