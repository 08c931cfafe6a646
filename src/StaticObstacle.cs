using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pooled obstacle that resets its body and debris on Deploy and breaks apart on the first jet hit.
/// </summary>
public class StaticObstacle : MonoBehaviour {

	public enum ID
	{
		TrafficLight, DistanceBoard, WreckBall, SlantUpBeam, SlantDownWood, IronBall, 
		Bin, Reel, TrafficCone, Rock
	}
	public enum Type
	{
		Up, Down, Full,
		None
	}                            //What type are we

	private struct FragmentData
	{
		public Transform T;
		public GameObject Obj;                   //cached variables
		public Rigidbody2D RB;
		public Vector3 LocalPos;
		public ObstaclePart PartScript;
		/// <summary>
		/// Caches the fragment's start pose and components so Deploy can put it back.
		/// </summary>
		public FragmentData(Transform t)
		{
			T = t;
			Obj = t.gameObject;                         //Basically a wrapper to each bit of debris that we are spawning
			RB = t.GetComponent<Rigidbody2D>();
			LocalPos = t.localPosition;
			PartScript = t.GetComponent<ObstaclePart>();
		}
	}

	//Height that player can hide below, cached data
	private float MinH = -1;
	//Height of obstacle from base (if mentioned)
	private float MaxH;
	
	//Actual numbers pertaining to the position of the roads
	private float ScreenTopY;
	private float ScreenBottomY;

	public ID MyID;
	public Type MyType;

	private Transform BodyT;
	private Vector3 BodyLocalPos;
	private Quaternion BodyLocalRotation;                 //The main body of the obstacle
	public Rigidbody2D RB;
	private SpriteRenderer BodySR;
	
	//Debris of the obstacle that flies on being hit, stored for easier refreshing
	public Transform FragmentGroupT;
	private List<FragmentData> FragmentDataList = new List<FragmentData>();
	
	//This is for reusing the obstacle, so that it cannot be hit twice and start a new combo in the process, kind of like disabling it, it disables its own collider
	private bool IsDestructed;

	/// <summary>
	/// Only the listed IDs have a body child; for IronBall, SlantDownWood and Rock BodyT stays
	/// null.
	/// </summary>
	private void Awake()
	{
		switch (MyID)
		{
			case ID.Bin:
				BodyT = transform.FindChild("bin"); 
				break;
			case ID.TrafficCone:
				BodyT = transform.FindChild("cone");
				break;
			case ID.SlantUpBeam:
				BodyT = transform.FindChild("beam");
				break;
			case ID.WreckBall:
				BodyT = transform.FindChild("crane");
				break;
			case ID.TrafficLight:
				BodyT = transform.FindChild("lights");
				break;
			case ID.DistanceBoard:
				BodyT = transform.FindChild("board");
				break;
			case ID.Reel:
				BodyT = transform.FindChild("reel");
				break;
		}
		if (BodyT)
		{
			BodySR = BodyT.GetComponent<SpriteRenderer>();
			BodyLocalPos = BodyT.localPosition;                   //Cache the position and the rotation
			BodyLocalRotation = BodyT.localRotation;
		}
		if (FragmentGroupT != null)
		{
			foreach (Transform t in FragmentGroupT)
			{                      //for each fragment cache its data and add it to our fragment list
				FragmentDataList.Add(new FragmentData(t));
			}
		}
	}

	/// <summary>
	/// IDs without a case map to PoolType.None.
	/// </summary>
	public static ObjectPool.PoolType GetPoolType(ID sOT)                 // maps the names of the obstacles to the obstacle
	{
		ObjectPool.PoolType type = ObjectPool.PoolType.None;
		switch(sOT)
		{
			case StaticObstacle.ID.TrafficLight:
				type = ObjectPool.PoolType.SO_TrafficLight;
				break;
			case StaticObstacle.ID.DistanceBoard:
				type = ObjectPool.PoolType.SO_DistanceBoard;
				break;
			case StaticObstacle.ID.WreckBall:
				type = ObjectPool.PoolType.SO_WreckBall;
				break;
			case StaticObstacle.ID.IronBall:
				type = ObjectPool.PoolType.SO_IronBall;
				break;
			case StaticObstacle.ID.SlantUpBeam:
				type = ObjectPool.PoolType.SO_SlantUpBeam;
				break;
			case StaticObstacle.ID.SlantDownWood:
				type = ObjectPool.PoolType.SO_SlantDownWood;
				break;
			case StaticObstacle.ID.Bin:
				type = ObjectPool.PoolType.SO_Bin;
				break;
			case StaticObstacle.ID.Reel:
				type = ObjectPool.PoolType.SO_Reel;
				break;
			case StaticObstacle.ID.TrafficCone:
				type = ObjectPool.PoolType.SO_TrafficCone;
				break;
			case StaticObstacle.ID.Rock:
				type = ObjectPool.PoolType.Rock;
				break;		
		}
		return type;
	}

	private void OnEnable()
	{
		// MinH starts at -1, so the heights and screen bounds are measured only on the first
		// enable.
		if (MinH < 0)
		{
			Transform min = transform.FindChild("minY");
			Transform max = transform.FindChild("maxY");
			if (min)
			{
				MinH = Mathf.Abs(min.position.y - transform.position.y);
			}
			if (max)
			{
				MaxH = Mathf.Abs(max.position.y - transform.position.y);
			}
			MainCameraScript MCS = Camera.main.GetComponent<MainCameraScript>();
			ScreenTopY = MCS.MaxY;
			ScreenBottomY = MCS.MinY;
		}
	}

	private void OnDisable()
	{
		if (RB)
		{
			RB.velocity = Vector2.zero;                               //So that it does not get some inertia on being reused
		}
		if (MyID == ID.WreckBall && WWisePlayer.Instance)
		{
			WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_pulleydanglin");
		}
	}

	public float MinHeight()
	{
		return MinH;
	}

	public float MaxHeight()
	{
		return MaxH;
	}

	/// <summary>
	/// Down obstacles ignore the given y and sit 0.3 above the screen bottom plus MinH. topY gets y
	/// for Down and 9999 otherwise.
	/// </summary>
	public void Deploy(float x, float y, ref float topY)
	{
		if (MyType == Type.Down)
		{
			y = ScreenBottomY + MinH + 0.3f;
		}
		transform.position = new Vector3(x, y);
		switch (MyID)
		{
			case ID.SlantUpBeam:
				BodyT.localPosition = BodyLocalPos;
				BodyT.localRotation = BodyLocalRotation;
				if (RB)
				{
					RB.velocity = Vector2.zero;
					RB.angularVelocity = 0.0f;
				}
				StartCoroutine(StaticObstacleGenerator.Instance.StartDebrisFall(this));

				BodyT.GetComponent<WoodPlank>().RefreshHingeJoints();
				break;
			case ID.WreckBall:
				// The wrecking ball starts offset by (1, 1) from its rest pose, presumably so it
				// swings.
				BodyT.localPosition = BodyLocalPos + new Vector3(1.0f, 1.0f);
				BodyT.localRotation = BodyLocalRotation;
				RB.velocity = Vector2.zero;
				WWisePlayer.Instance.PostSoundEvent(this, "Loop_pulleydanglin");
				break;

			case ID.TrafficLight:
			case ID.Bin:
			case ID.TrafficCone:
				BodyT.localPosition = BodyLocalPos;
				BodyT.localRotation = BodyLocalRotation;
				if (RB)
				{
					RB.isKinematic = true;
					RB.velocity = Vector2.zero;
				}
				break;
			case ID.DistanceBoard:
				BodyT.gameObject.SetActive(true);
				transform.FindChild("board_broken").gameObject.SetActive(false);
				break;
			case ID.Reel:
				BodySR.enabled = true;
				break;
		}
		if (MyType == Type.Down)
		{
			topY = y;					//Downwards things return their y position
		}
		else
		{
			topY = 9999f;              //Top things return something that high up
		}
		// Fragments are hidden and returned to their cached pose so a reused obstacle shows
		// intact.
		foreach (FragmentData info in FragmentDataList)              //Reset all the particles
		{
			info.Obj.SetActive(false);
			info.T.localPosition = info.LocalPos;
			info.T.localRotation = Quaternion.Euler(Vector3.zero);
			info.RB.velocity = Vector2.zero;
		}
		IsDestructed = false;
		GetComponent<ObjectCleaner>().InitiateAutoClean();     //init call cause the randomization code is there not here else it would not self destructed
	}

	/// <summary>
	/// Takes an inactive pooled object; every ID except Rock also gets a warning indicator.
	/// </summary>
	public static GameObject DeployObstacle(float x, float y, ID id, ref float topY) //Has a seperate method to do all this cause debrisgenerator needs it
	{
		GameObject obj = PoolManager.Instance.FindInActiveObjectOfType(GetPoolType(id));
		obj.GetComponent<StaticObstacle>().Deploy(x,y,ref topY);
		if (id != ID.Rock)
		{
			bool top = (obj.GetComponent<StaticObstacle>().MyType == Type.Up);
			GameManager.Instance.ShowWarningIndicator(obj.transform.position.y, obj.transform, top, true, null); //Rocks don't have warning indicators
		}
		return obj;
	}

	/// <summary>
	/// IsDestructed makes only the first hit count until the next Deploy.
	/// </summary>
	public void HandleJetHit(GameObject obj)
	{
		if (IsDestructed)
		{
			return;
		}
		IsDestructed = true;
		switch (MyID)
		{
			case ID.TrafficLight:
			case ID.DistanceBoard:
			case ID.Bin:
				WWisePlayer.Instance.PostSoundEvent(this, "Garbage_Hoardings_Crash");
				break;
			case ID.TrafficCone:
				WWisePlayer.Instance.PostSoundEvent(this, "PlasticoneCrash");
				break;
			case ID.WreckBall:
				WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_pulleydanglin");
				WWisePlayer.Instance.PostSoundEvent(this, "PulleyCrash");
				break;
			case ID.Reel:
				WWisePlayer.Instance.PostSoundEvent(this, "BarrelCrash");
					break;
			case ID.SlantUpBeam:
				WWisePlayer.Instance.PostSoundEvent(this, "PulleyCrash");
				break;
		}
		switch (MyID)
		{
			case ID.Bin:
			case ID.TrafficCone:
				if (RB)
				{
					RB.isKinematic = false;
					RB.AddForce(30.0f * new Vector2(1.0f, Random.Range(0.25f, 0.5f)), ForceMode2D.Impulse);
					RB.AddTorque(5.0f, ForceMode2D.Impulse);
				}
				StartCoroutine(CleanAfter(2.0f));
				break;
			case ID.TrafficLight:
				if (obj.name == "lights")
				{
					if (RB)
					{
						RB.isKinematic = false;
						RB.AddForce(30.0f * new Vector2(1.0f, Random.Range(0.0f, 0.1f)), ForceMode2D.Impulse);
						RB.AddTorque(5.0f, ForceMode2D.Impulse);
					}
				}
				else
				{
					// Hitting anything but the lights child knocks over the whole light through
					// its own body.
					Rigidbody2D RB = GetComponent<TrafficLight>().MainRB;                             //This is the traffic light itself
					if (RB)
					{
						RB.isKinematic = false;
						RB.AddForce(30.0f * new Vector2(1.0f, Random.Range(0.0f, 0.1f)), ForceMode2D.Impulse);
						RB.AddTorque(5.0f, ForceMode2D.Impulse);
					}
				}
				StartCoroutine(CleanAfter(2.0f));
				break;
			case ID.WreckBall:
			case ID.SlantUpBeam:
				if (obj)
				{
					HingeJoint2D HJ2D = obj.GetComponent<HingeJoint2D>();             //Physics
					if (HJ2D && HJ2D.connectedBody && HJ2D.connectedBody.GetComponent<HingeJoint2D>())
					{
						HJ2D.connectedBody.GetComponent<HingeJoint2D>().enabled = false;
					}
					if (obj.transform.parent)
					{
						// Assumes HJ2D and its connected body exist whenever the hit object has a
						// parent.
						obj.transform.parent.GetComponent<HangingBeam>().BrokenObject = HJ2D.connectedBody.gameObject;        //Set in hanging beam what theyre colliding with...used to destroy on the next break
					}
					if (MyID == ID.SlantUpBeam)
					{
						RB.AddForce(new Vector2(1000.0f, -1000.0f), ForceMode2D.Impulse);
					}
					else if (obj.name == "crane")
					{
						RB.AddForce(new Vector2(200.0f, -200.0f), ForceMode2D.Impulse);
					}
				}
				break;
			case ID.DistanceBoard:
				BodyT.gameObject.SetActive(false);
				transform.FindChild("board_broken").gameObject.SetActive(true);

				break;
			case ID.Reel:
				BodySR.enabled = false;
				break;
			default:
				GetComponent<ObjectCleaner>().Clean();
				break;
		}
		ObstaclePart part = BodyT ? BodyT.GetComponent<ObstaclePart>() : null;
		if (part)
		{
			part.Deploy(5.0f);
		}
		float minAngle;
		float maxAngle;
		if (MyID == ID.Reel)
		{
			// For the reel the fragments fan over a wider, mostly upward range than the default
			// ±45 degrees.
			minAngle = -0.174532940f;
			maxAngle = 1.39626350f;
		}
		else
		{
			minAngle = -Mathf.PI / 4.0f;
			maxAngle = Mathf.PI / 4.0f;
		}
		// Spreads fragments evenly from minAngle, e.g. 4 fragments over ±45 degrees gives steps of
		// 22.5 degrees.
		float deltaAngle = (maxAngle - minAngle) / FragmentDataList.Count;
		float ca, sa;
		float angle = minAngle;
		foreach(FragmentData info in FragmentDataList)
		{
			ca = Mathf.Cos(angle);
			sa = Mathf.Sin(angle);
			angle += deltaAngle;
			info.Obj.SetActive(true);
			info.RB.AddForce(UnityEngine.Random.Range(10.0f, 30.0f) * new Vector2(ca, sa), ForceMode2D.Impulse);
			info.RB.AddTorque(UnityEngine.Random.Range(1.0f, 4.0f), ForceMode2D.Impulse);
			info.PartScript.Deploy(1.0f);
		}
	}

	IEnumerator CleanAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		GetComponent<ObjectCleaner>().Clean();
	}
}
