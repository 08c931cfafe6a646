using UnityEngine;
using System.Collections;

/// <summary>
/// A piece of an obstacle that is set going: a new falling rock, a flying fragment, a broken body
/// or a knocked bike. Its collider is a trigger for the given seconds, so the piece passes through
/// what it meets while it leaves, and then solid, so it lands.
/// </summary>
public class ObstaclePart : MonoBehaviour
{
	public void Deploy(float seconds)
	{
		StopAllCoroutines();
		StartCoroutine(OffCollider(seconds));
	}

	IEnumerator OffCollider(float seconds)
	{
		Collider2D partCollider = GetComponent<Collider2D>();
		partCollider.isTrigger = true;
		yield return new WaitForSeconds(seconds);
		partCollider.isTrigger = false;
	}
}
