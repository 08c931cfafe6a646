/*
 * Drops pooled smoke puffs at this object's position every 0.05 to 0.1 seconds, forever. Tyre
 * smoke starts itself on enable once the game has started, while jet smoke waits for an outside
 * Deploy call.
 */
using System.Collections;
using UnityEngine;

public class TyreSmokeGenerator : MonoBehaviour
{
	private Transform MyTransform;

	public bool IsJetSmoke;



	private void OnEnable()
	{
		if (!IsJetSmoke)
		{
			if (GameManager.Instance.IsGameStarted)
			{
				Deploy();
			}
		}
	}

	public void Deploy()
	{
		if (MyTransform == null)
		{
			MyTransform = transform;
		}
		// This stops any trail already running, so calling Deploy again restarts it instead of
		// running two at once.
		StopAllCoroutines();
		StartCoroutine(CreateSmokeTrail());
	}

	private IEnumerator CreateSmokeTrail()
	{
		while (true)
		{
			GameObject smoke = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.TrailSmoke);
			TrailSmoke smokeScript = smoke.GetComponent<TrailSmoke>();
			// Jet smoke passes 2 and tyre smoke passes 1.
			smokeScript.Deploy(MyTransform.position, IsJetSmoke ? 2f : 1f, false);
			yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
		}
	}
}
