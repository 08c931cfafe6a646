using UnityEngine;

/// <summary>
/// Follows the player along x, PlayerOffsetX ahead of him, and gives the edges of the view; a shake
/// jolts it up and down for a while.
/// </summary>
public class MainCameraScript : MonoBehaviour
{
	public float PlayerOffsetX = 5.0f;
	public float ShakeAmplitude = 0.2f;

	Transform MyTransform;
	Camera MyCamera;
	float BaseY;
	float ShakeTimer;

	public float MinY { get { return BaseY - MyCamera.orthographicSize; } }
	public float MaxY { get { return BaseY + MyCamera.orthographicSize; } }
	public float MaxX { get { return MyTransform.position.x + MyCamera.orthographicSize * MyCamera.aspect; } }

	void Awake()
	{
		MyTransform = transform;
		MyCamera = GetComponent<Camera>();
		BaseY = MyTransform.position.y;
	}

	void Update()
	{
		float y = BaseY;
		if (ShakeTimer > 0.0f)
		{
			ShakeTimer -= Time.deltaTime;
			y += Random.Range(-ShakeAmplitude, ShakeAmplitude);
		}
		MyTransform.position = new Vector3(GameManager.Instance.GetPlayerScript().transform.position.x + PlayerOffsetX, y, MyTransform.position.z);
	}

	public void ShakeCamera(float seconds)
	{
		ShakeTimer = seconds;
	}
}
