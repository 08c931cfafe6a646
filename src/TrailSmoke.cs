using UnityEngine;

/// <summary>
/// Smoke puff that shrinks at ScaleDecr per second and goes back to the pool at zero scale.
/// </summary>
public class TrailSmoke : PoolableObject {

	private SpriteRenderer MySR;
	private float ScaleDecr = 3.0f;
	
	public void Deploy(Vector3 pos, float scaleFac, bool playerFootDust = false)
	{
		float offset = 0.5f * scaleFac;
		float scale = Random.Range(1.0f, 1.5f) * scaleFac;
		if (playerFootDust)
		{
			MyTransform.position = pos; //For rubber trail smoke (the effect when you slide)
			MyTransform.localScale = new Vector3(scaleFac, scaleFac);
			// Foot dust shrinks slower, 0.8 against 3 per second, e.g. a 1.2 scale lasts 1.5s.
			ScaleDecr = 0.8f;
		}
		else
		{
			MyTransform.position = pos + Random.insideUnitSphere * offset;
			MyTransform.localScale = new Vector3(scale, scale);
			ScaleDecr = 3.0f;
		}
		MyTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(0.0f, 360.0f))); //Just for effect so that all the puffs don't look the same
	}
	
	private void Update()
	{
		float scale = MyTransform.localScale.x;
		// Clamped at zero so the exact equality test below is reached.
		scale = Mathf.Max(0, scale - ScaleDecr * Time.deltaTime);
		MyTransform.localScale = new Vector3(scale, scale);
		if (scale == 0)
		{
			ReturnToPool();
		}
	}
}
