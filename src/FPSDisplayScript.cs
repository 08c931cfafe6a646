/*
 * Shows frames per second in a TextMesh placed near a corner of the main camera's bounds,
 * recounting once per second of level time.
 */
using UnityEngine;

public class FPSDisplayScript : MonoBehaviour 
{
	private float timeA;
	private int fps;
	private int lastFPS;
	private TextMesh TextMeshObj;
	
	private void Start()
	{
		timeA = Time.timeSinceLevelLoad;
		TextMeshObj = GetComponent<TextMesh>();
		MainCameraScript mainCameraScript = Camera.main.GetComponent<MainCameraScript>();
		// Placed 0.5 units inside the camera's MaxX and MinY edges.
		transform.position = new Vector3(mainCameraScript.MaxX - 0.5f, mainCameraScript.MinY + 0.5f);
	}
	
	private void Update()
	
	{
		// Counts frames in a one-second window; the frame that closes the window is added by the
		// +1 before the count restarts. The display reads 0 until the first window closes.
		if (Time.timeSinceLevelLoad - timeA <= 1f)
		{
			fps++;
		}
		else
		{
			lastFPS = fps + 1;
			timeA = Time.timeSinceLevelLoad;
			fps = 0;
		}
		TextMeshObj.text = "FPS : " + lastFPS;
	}
}
