/*
 * Pushes the body left at a constant speed each physics step and clears velocity and rotation on
 * every enable.
 */
using UnityEngine;

public class Bike : MonoBehaviour {

	private Rigidbody2D RB;
	private Transform MyTransform;
	
	private void FixedUpdate()
	{
		float speed = -450.0f;
		// At a 0.02 s physics step, -450 gives -9 units per second.
		RB.velocity = new Vector2(speed * Time.deltaTime, RB.velocity.y);
	}	
	
	private void OnEnable()
	{	
		if (RB == null)
		{	
			RB = GetComponent<Rigidbody2D>();
			MyTransform = transform;
		}
		RB.velocity = Vector2.zero;
		MyTransform.localRotation = Quaternion.Euler(Vector3.zero);
	}

	public void HandleJetHit()
	{
	}
}
