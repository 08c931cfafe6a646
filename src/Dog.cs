/*
 * Drives a Spine-animated companion that runs with the player, chases and barks at tagged enemies
 * it touches, and collects coins that come within reach. When the coin utility is available, it
 * also jumps toward coins. Deploy places it behind the player and starts the ExecuteState
 * coroutine. Each frame, that coroutine picks a velocity from the current DogState, moves the
 * transform, lands jumps on the ground height captured in Awake, and checks the shared coin list
 * by distance. SetState applies each state's animation settings and entry actions. Triggers,
 * NotifyCoinRemoval, StandIdle and Revive change state from outside the loop. Awake must run
 * before Deploy because it caches the transform, animator and ground height.
 */
using UnityEngine;
using System.Collections;
using Spine;
using System;
using Spine.Unity;
using System.Collections.Generic;

public class Dog : MonoBehaviour
{
	public enum DogState
	{
		Run,
		Jump,
		Sit,
		Sniff,
		Bark,
		CatchUp,
		RunTowardsEnemy,
		Tired
	}
	
	private DogState State
	{
		get; set;
	}

	/// <summary>
	/// Gap in world units that Deploy leaves between the given player x and the dog's spawn x.
	/// </summary>
	private float DistanceBehindPlayer = 2f;
	
	private Transform MyTransform;
	private Transform MyCenterT;
	/// <summary>
	/// In most states this is added to the position once per frame. In Jump its y is scaled by
	/// deltaTime, while Gravity is still added once per frame.
	/// </summary>
	private Vector3 Velocity;
	private float XVel;
	private Player PlayerScript;
	private Transform PlayerT;
	public Transform ShadowT;
	private GameManager MyGameManager;
	
	[SpineAnimation]
	public string IdleAnimName;
	[SpineAnimation]
	public string RunAnimName;
	[SpineAnimation]
	public string JumpAnimName;
	[SpineAnimation]
	public string BarkAnimName;
	[SpineAnimation]
	public string SniffAnimName;
	[SpineAnimation]
	public string TiredAnimName;
	
	private SkeletonAnimation Anim;
	/// <summary>
	/// Horizontal offset to the player, measured on the first ExecuteState run only; CatchUp snaps
	/// the dog back to it.
	/// </summary>
	private float DxFromPlayer;
	private Transform EnemyT;
	private Vector3 Gravity;
	private float GravityFraction;
	/// <summary>
	/// Ground height taken from the starting position; landing, Deploy, StandIdle and
	/// RunTowardsEnemy all put the dog back on it.
	/// </summary>
	private float BaseY;
	public GameObject TrailObj;
	private float CoolDownTimer;
	/// <summary>
	/// True while NearestCoinT holds a chosen coin and the dog is waiting for it to come within
	/// jump range.
	/// </summary>
	private bool IsJumpLocked;
	
	/// <summary>
	/// Coins the dog may collect or aim at; read from Coin once in Awake.
	/// </summary>
	private static List<Transform> CoinCacheForDogColisionCheck;
	
	private void Awake()
	{
		MyTransform = transform;
		MyGameManager = GameManager.Instance;
		Anim = GetComponent<SkeletonAnimation>();
		Gravity = new Vector3(0f, -0.2f);
		BaseY = MyTransform.position.y;
		TrailObj.SetActive(false);
		CoinCacheForDogColisionCheck = Coin.CoinCacheForDogColisionCheck;
		MyCenterT = transform.FindChild("center");
		ResetCoolDownTimer();
		// CanCollectCoin is decided here, overriding its field initializer, and it also selects
		// the skin on the next line.
		CanCollectCoin = UtilityManager.Instance.UtilityAvailable(UtilityManager.Utility.Mobi);
		Anim.skeleton.SetSkin(CanCollectCoin ? "dog special powers" : "default");
		SetState(DogState.Run);
	}
	
	private IEnumerator ExecuteState()
	{
		// Player lookup waits for the first run, so DxFromPlayer is measured after Deploy has
		// placed the dog; later runs keep the first value.
		if (PlayerScript == null)
		{
			PlayerScript = GameManager.Instance.GetPlayerScript();
			PlayerT = PlayerScript.transform;
			DxFromPlayer = PlayerT.position.x - MyTransform.position.x;
		}
		
		
		// Nothing moves until the game starts; after that, pausing freezes only the movement part
		// of each frame.
		while (!MyGameManager.IsGameStarted)
		{
			yield return null;
		}
		
		Vector3 jumpV = Vector3.zero;
		
		while (true)
		{
			if (!MyGameManager.IsGamePaused)
			{
				switch (State)
				{
				case DogState.Run:
					Velocity = new Vector3(PlayerScript.Speed, 0f);
					
					// Coin hunting works in stages: count down a short random cooldown, lock onto
					// the nearest coin ahead, then check each frame whether it is close enough to
					// jump.
					if(CanCollectCoin)
					{
						if(IsJumpLocked)
						{
							AttemptJumping();
						}
						else
						{
							if(CoolDownTimer > 0f)
							{
								CoolDownTimer -= Time.deltaTime;
							}
							else
							{
								TryLockingJump();
							}
						}
					}
					
					break;
				case DogState.CatchUp:
					// Once the gap to the player falls under DxFromPlayer plus two frames of
					// Speed, the dog snaps to the exact offset. Example: offset 2, speed 0.1; a
					// gap of 2.15 is under 2.2, so it snaps and returns to Run.
					if (PlayerT.position.x - MyTransform.position.x < DxFromPlayer + (PlayerScript.Speed * 2f))
					{
						MyTransform.position = new Vector3(PlayerT.position.x - DxFromPlayer, MyTransform.position.y);
						SetState(DogState.Run);
					}
					Velocity = new Vector3(PlayerScript.Speed * 2f, 0f);
					break;
				case DogState.RunTowardsEnemy:
					Velocity = new Vector3(PlayerScript.Speed * 2f, 0f);
					// Switch to barking once the enemy is less than 8 units ahead.
					if (EnemyT.position.x - MyTransform.position.x < 8f)
					{
						SetState(DogState.Bark);
					}
					break;
				case DogState.Bark:
					Velocity = Vector3.zero;
					if (EnemyT != null)
					{
						// Flip to face an enemy behind the dog; the sign check keeps it from
						// flipping again on later frames, and Revive restores the positive scale.
						if (EnemyT.position.x < MyTransform.position.x)
						{
							if (MyTransform.localScale.x > 0f)
							{
								MyTransform.localScale = new Vector3(-MyTransform.localScale.x, MyTransform.localScale.y, MyTransform.localScale.z);
							}
						}
					}
					break;
				case DogState.Sniff:
				case DogState.Tired:
					Velocity = Vector3.zero;
					break;
				case DogState.Jump:
					// The y step comes from velocity times deltaTime, then gravity is added per
					// frame; x is replaced by Speed so the dog keeps pace during the jump.
					jumpV = Velocity * Time.deltaTime;
					Velocity += Gravity;
					jumpV.x = PlayerScript.Speed;
					break;
				}
				
				
				if (State == DogState.Jump)
				{
					MyTransform.position = new Vector3(MyTransform.position.x + jumpV.x, MyTransform.position.y + jumpV.y, MyTransform.position.z);
				}
				else
				{
					MyTransform.position = new Vector3(MyTransform.position.x + Velocity.x, MyTransform.position.y + Velocity.y, MyTransform.position.z);
				}
				// The shadow follows only x, so it stays on the ground while the dog is in the
				// air.
				ShadowT.position = new Vector3(MyTransform.position.x, ShadowT.position.y, ShadowT.position.z);
				// Landing is checked only while falling, so a jump starting at BaseY does not end
				// on its first frame.
				if (State == DogState.Jump && Velocity.y < 0f)
				{
					if (MyTransform.position.y <= BaseY)
					{
						MyTransform.position = new Vector3(MyTransform.position.x, BaseY, MyTransform.position.z);
						ResetCoolDownTimer();
						TrailObj.SetActive(false);
						SetState(DogState.Run);
					}
				}
			}
			
			//coin trigger. trigger actually gets disabled in swimming mode so do the distance check directly
			if (!MyGameManager.IsPlayerJetOrCarPowerOn() &&
			    CoinCacheForDogColisionCheck != null && CoinCacheForDogColisionCheck.Count > 0)
			{
				// Collection radius in world units, compared squared against sqrMagnitude around
				// the center child. This check does not depend on CanCollectCoin.
				const float CRad = 1.5f;
				
				// Walking from the end keeps the unvisited indices valid if returning a coin to
				// its pool removes it from this list.
				for (int i = CoinCacheForDogColisionCheck.Count - 1; i >= 0; i--)
				{
					Transform t = CoinCacheForDogColisionCheck[i];
					Vector3 coinPos = t.position;
					
					if ((coinPos - MyCenterT.position).sqrMagnitude < CRad * CRad)
					{
						Coin coinScript = t.GetComponent<Coin>();
						
						MyGameManager.NotifCoinCollect(coinScript.Value());
						coinScript.ReturnCoinToPool();
						WWisePlayer.Instance.PostSoundEvent(this, "Pickupcoin");
					}
				}
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Stores the state and runs its entry actions. Animated states set loop, clip and time scale;
	/// Jump keeps the current clip, aims at the centre of the cached coins and shows the trail.
	/// </summary>
	private void SetState(DogState state)
	{
		State = state;
		switch (State)
		{
		case DogState.Run:
			Anim.loop = true;
			Anim.AnimationName = RunAnimName;
			Anim.timeScale = 2f;
			break;
		case DogState.Bark:
			Anim.loop = true;
			Anim.AnimationName = BarkAnimName;
			Anim.timeScale = 1f;
			StartCoroutine(Bark());
			break;
		case DogState.CatchUp:
			Anim.loop = true;
			Anim.AnimationName = RunAnimName;
			Anim.timeScale = 4f;
			break;
		case DogState.RunTowardsEnemy:
			// Starting a chase cancels any jump: the dog drops to the ground and the trail is
			// hidden.
			MyTransform.position = new Vector3(MyTransform.position.x, BaseY, MyTransform.position.z);
			TrailObj.SetActive(false);
			Anim.loop = true;
			Anim.AnimationName = RunAnimName;
			Anim.timeScale = 4f;
			break;
		case DogState.Sniff:
			Anim.loop = true;
			Anim.AnimationName = SniffAnimName;
			Anim.timeScale = 4f;
			break;
		case DogState.Tired:
			Anim.loop = true;
			Anim.AnimationName = TiredAnimName;
			Anim.timeScale = 1f;
			break;
		case DogState.Jump:
			CalculateJumpVelocityVector(Coin.FindCenterOfMassOfDogCoinCache());
			TrailObj.SetActive(true);
			break;
		}
	}
	
	private void OnDisable()
	{
		// This also ends ExecuteState; Deploy has to be called to start the loop again.
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Puts the dog on the ground DistanceBehindPlayer behind the given x, sets Run and starts the
	/// per-frame loop.
	/// </summary>
	public void Deploy(float playerXPos)
	{
		TrailObj.SetActive(false);
		MyTransform.position = new Vector3(playerXPos - DistanceBehindPlayer, BaseY, MyTransform.position.z);
		SetState(DogState.Run);
		StartCoroutine(ExecuteState());
	}
	
	private IEnumerator Bark()
	{
		yield return new WaitForSeconds(3f);
	}
	
	/// <summary>
	/// Coroutine for the caller to start: the dog stands on the ground barking for a random 2 to 4
	/// seconds, then turns Tired.
	/// </summary>
	public IEnumerator StandIdle()
	{
		MyTransform.position = new Vector3(MyTransform.position.x, BaseY, MyTransform.position.z);
		SetState(DogState.Bark);
		yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));
		SetState(DogState.Tired);
	}
	
	/// <summary>
	/// Faces right again, undoing any flip from barking, and sprints at double speed to rejoin the
	/// player through CatchUp.
	/// </summary>
	public void Revive()
	{
		MyTransform.localScale = new Vector3(Mathf.Abs(MyTransform.localScale.x), MyTransform.localScale.y, MyTransform.localScale.z);
		SetState(DogState.CatchUp);
	}

	public bool CanCollectCoin = false;

	private void ResetCoolDownTimer()
	{
		// Random 0.01 to 0.05 s delay before the next coin search, counted down in the Run state.
		CoolDownTimer = UnityEngine.Random.Range (0.01f, 0.05f);
	}

	private Transform NearestCoinT;

	/// <summary>
	/// Locks only when a coin ahead of the dog's x is found; otherwise Run calls this again next
	/// frame, since the cooldown is already spent.
	/// </summary>
	private void TryLockingJump()
	{
		if(CoinCacheForDogColisionCheck.Count > 0)
		{
			NearestCoinT = Coin.FindNearestCoinInDogCoinCacheAheadOf(MyTransform.position.x);

			if(NearestCoinT != null)
			{
				IsJumpLocked = true;

			}
		}
	}

	/// <summary>
	/// Called when a coin goes away. If that coin was the locked target, the dog picks a new target
	/// at once.
	/// </summary>
	public void NotifyCoinRemoval(Transform coinT)
	{
		if(IsJumpLocked && NearestCoinT == coinT) //Looks like this coin is removed while trying to go for it
		{
			IsJumpLocked = false;
			TryLockingJump();
		}
	}

	/// <summary>
	/// Jumps once the target is less than 2 units ahead, or already passed. An empty cache clears
	/// the target and restarts the cooldown.
	/// </summary>
	private void AttemptJumping()
	{
		if (IsJumpLocked)
		{
			if(CoinCacheForDogColisionCheck.Count == 0)
			{
				NearestCoinT = null;
				IsJumpLocked = false;
				ResetCoolDownTimer();
				return;
			}



			if(NearestCoinT.position.x < MyTransform.position.x + 2f)
			{
				SetState(DogState.Jump);
				IsJumpLocked = false;
			}
		}
	}
	
	/// <summary>
	/// Builds a velocity whose x is AbsSpeed per 0.02 s and whose y follows the slope to endP;
	/// targets steeper than 45° use a 45° slope. Example: diff (4, 2) with AbsSpeed 0.1 gives x 5
	/// and y 0.5 × 5 = 2.5.
	/// </summary>
	public void CalculateJumpVelocityVector(Vector3 endP)
	{
		Vector3 diff = endP - MyTransform.position;
		if (diff.y > diff.x)
		{
			diff = new Vector3(1f, 1f);
		}
		//set the x velocity based on duration
		diff.y = diff.y / diff.x * PlayerScript.AbsSpeed / 0.02f;
		diff.x = PlayerScript.AbsSpeed / 0.02f;
		diff.z = 0f;
		
		Velocity = diff;
		
		Debug.Log("Jump velocity " + Velocity);
	}
	
	/// <summary>
	/// Only Enemy- or Beetle-tagged colliders start a chase, and the last one entered becomes the
	/// target.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag == "Enemy" || collider.tag == "Beetle")
		{
			EnemyT = collider.transform;
			SetState(DogState.RunTowardsEnemy);
		}
	}
}
