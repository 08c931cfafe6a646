using UnityEngine;
using System.Collections;

/// <summary>
/// Drops debris on a slant beam: once the beam is on screen, rocks fall on it from above the view.
/// </summary>
public class StaticObstacleGenerator : MonoBehaviour
{
	public static StaticObstacleGenerator Instance;

	public int NumDebris = 3;
	public float DebrisInterval = 0.5f;

	void Awake()
	{
		Instance = this;
	}

	public IEnumerator StartDebrisFall(StaticObstacle beam)
	{
		MainCameraScript mainCameraScript = Camera.main.GetComponent<MainCameraScript>();
		Transform beamT = beam.transform;
		while (beamT.position.x > mainCameraScript.MaxX)
			yield return null;

		float topY = 0.0f;
		for (int i = 0; i < NumDebris; ++i)
		{
			GameObject rock = StaticObstacle.DeployObstacle(beamT.position.x + Random.Range(-1.0f, 1.0f), mainCameraScript.MaxY + 1.0f, StaticObstacle.ID.Rock, ref topY);
			rock.GetComponent<Rock>().Deploy();
			yield return new WaitForSeconds(DebrisInterval);
		}
	}
}
