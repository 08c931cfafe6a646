/*
 * Drives an endless-runner player as a state machine (Idle, Run, Fly, Fall, Hurt, HurtFall, Die,
 * ReSpawn). The Controller coroutine runs every frame: it reads mouse input to switch between Fly
 * and Fall, then calls ExecuteState with a horizontal step chosen by the active power.
 * ExecuteState applies thrust, gravity and damping, clamps height between BaseY and MaxY, collects
 * coins against per-animation circle lists built in Start, and places the shadow. Entering a state
 * picks one Spine animation object through SetAnimation, and Spine completion callbacks move Hurt
 * to HurtFall, Die to game over and ReSpawn back to Run. Power-ups run as named coroutines, and
 * trigger callbacks let the player stand on vehicle platforms by raising BaseY for a while.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Player: MonoBehaviour
{
	public enum PlayerState
	{
		Idle,
		Run,
		Fly,
		Fall,
		Hurt,
		HurtFall,
		Die,

        ReSpawn,
	}

	/// <summary>
	/// Values double as indexes into AnimationObjList and CircleCollInfoList, so their order must
	/// match the inspector list; None (15) equals NumAnim, the count of real animations, and marks
	/// that nothing is playing yet.
	/// </summary>
	public enum AnimId
	{
		Run,
		Fly,
		FlyExcited,
		FlyLookingAtDog,
		FlyWaving,
        TakeOff,
        Landing,
        SomerSault,
		Jet,
		Hurt,
		HurtFall,
		Die,
        Car,
        ReSpawn,
        HeadStart,

        None,
		NumAnim = None,
	}

    /// <summary>
    /// One coin-pickup circle: the world position of OrgT is the centre, and Rad is already
    /// converted to world units in Start.
    /// </summary>
    public struct ColliderCircleInfo
    {
        public Transform OrgT;
        public float Rad;

        public ColliderCircleInfo(Transform t, float r)
        {
            OrgT = t;
            Rad = r;
        }
    }

	/// <summary>
	/// Starts at the enum default Idle, so the first SetState(Run) in Start is not skipped by the
	/// same-state check.
	/// </summary>
	PlayerState State;

	bool IsGrounded;

	Transform	MyTransform;

	/// <summary>
	/// The initial values here are replaced by LoadValuesFromPreferences when Start runs.
	/// </summary>
	float		MaxXSpeed	= 0.2f;
	float		TimeToReachMaxSpeed	= 30.0f;

	float		StartXSpeed;

	float		UpThrust;
	float		AirResistance;
	float		Gravity;

	/// <summary>
	/// Only the y component is changed by states (thrust or gravity); x is carried through
	/// unchanged.
	/// </summary>
	public Vector3		Accel		= new Vector3( 0.1f, 0 );
	Vector3		Velocity	= Vector3.zero;

	/// <summary>
	/// Ground height captured in Start, so ExitPlatform can restore BaseY after a vehicle platform
	/// has raised it.
	/// </summary>
	float		ScreenBaseY;
	float		BaseY		= -4.72f;

	/// <summary>
	/// Highest y the transform may reach, computed in Start from the camera limit; lowered by one
	/// unit while the jet is on.
	/// </summary>
	float		MaxY;

	[HideInInspector]
	public bool IsJetPowerOn;
	public bool IsCarPowerOn;
	public bool IsHeadStartOn;
	bool		IsHelmetOn;

	public string LastColliderName = string.Empty;

	float		PickUpTimer;

	/// <summary>
	/// One list per AnimId, filled in Start, holding the circles that collect coins while that
	/// animation object is shown.
	/// </summary>
	List<List<ColliderCircleInfo>> CircleCollInfoList	= new List<List<ColliderCircleInfo>>();
	List<string> SkelAnimNameList						= new List<string>();

	public GameObject	Dog;
	Dog				DogScript;

	bool			IsSpriteBlinkOn;
	public MeshRenderer		PlayerSpriteRenderer;
	public MeshRenderer		CapeSpriteRenderer;
    public Transform		PlayerShadowT;
    public Transform		JetShadowT;
    Transform               ShadowT;
	/// <summary>
	/// Integer copy of CurrAnimId, used to pick the active list in CircleCollInfoList during coin
	/// checks.
	/// </summary>
	int				ActiveObjectId;
    /// <summary>
    /// Static list reference taken from Coin in Start; the coin test reads it every frame.
    /// </summary>
    static  List<Transform>	CoinCacheForPlayerColisionCheck;

	float			PlayerScale;

    [HideInInspector]
    public bool    IsDeathDisabled;

    /// <summary>
    /// Indexed by AnimId; null entries are skipped when animations are switched or renderers are
    /// enabled.
    /// </summary>
    public List<GameObject> AnimationObjList = new List<GameObject>();

    AnimId CurrAnimId = AnimId.None;

    GameManager        MyGameManager;

    [HideInInspector]
    public bool FlyPaused;

	public bool IsMoving
	{
		get
		{
			return State == PlayerState.Fly ||
					State == PlayerState.Fall ||
					State == PlayerState.Run;
		}
	}

	public float Speed
	{
		get
		{
			return Velocity.x;
		}
	}

    /// <summary>
    /// Head start gives 0.216 / 0.02 × 6 = 64.8, jet or car 21.6; otherwise it returns the raw
    /// value last given to SetSpeed.
    /// </summary>
    public float AbsSpeed
    {
        get
        {
            if(IsHeadStartOn)
                return MaxXSpeed / 0.02f * 6.0f;

            if (IsJetPowerOn || IsCarPowerOn)
                return MaxXSpeed / 0.02f * 2.0f;

            return xVel;
        }
    }

    [HideInInspector]
    public bool CountFlyTime;
    [HideInInspector]
    public float FlyTime;

    /// <summary>
    /// Set only by MakeGhost and never cleared here; while set, coins are not collected and
    /// HandleCollision returns at once.
    /// </summary>
    bool IsPlayerGhost;

    void Start()
    {
        // Cached first because GroundPlayer and every later step use MyTransform.
        MyTransform = transform;
        MyGameManager = GameManager.Instance;

        GroundPlayer();

        LoadValuesFromPreferences();

        Velocity = new Vector3(StartXSpeed, 0);
        // Subtracts the head's height above the pivot plus a 0.2 margin, so the top of the head
        // stays below the camera's MaxY.
        MaxY = Camera.main.GetComponent<MainCameraScript>().MaxY - (MyTransform.FindChild("FlyHeadTop").position.y - MyTransform.position.y) - 0.2f;

        // Creates every per-animation list before filling, so list i always belongs to AnimId i
        // even where an object is null.
        for(int i = 0; i < (int)AnimId.NumAnim; ++i)
        {
            CircleCollInfoList.Add(new List<ColliderCircleInfo>());
        }

        for(int i = 0; i < AnimationObjList.Count; ++i)
        {
            if(AnimationObjList[i] == null)
                continue;

            {
                var skelAnim = AnimationObjList[i].GetComponent<Spine.Unity.SkeletonAnimation>();

                // Each object is switched on while its Spine handlers are attached and its
                // colliders read, and switched off again at the end of the pass, so that only
                // SetAnimation shows an object.
                AnimationObjList[i].SetActive(true);

                // Resets the skeleton whenever a track starts, so bones posed by the previous
                // animation do not carry over.
                skelAnim.state.Start += (a, b) => {
                    skelAnim.skeleton.SetToSetupPose();
                };
                
                // Completion events drive the state changes in SkelanimEndCBFunc (Hurt to
                // HurtFall, Die to game over, ReSpawn to Run).
                skelAnim.state.Complete += SkelanimEndCBFunc;
            }

            // World radius is collider radius × object x scale × player x scale; for example 0.5 ×
            // 0.4 × 2 gives 0.4. Only x scales are used.
            float scaleRatio = AnimationObjList[i].transform.localScale.x * transform.localScale.x;

            foreach (Transform t in AnimationObjList[i].transform)
            {
                // Only a direct child that has its own child named "o" contributes a circle, and
                // that child must carry a CircleCollider2D.
                Transform tCollider = t.FindChild("o");
                
                if(tCollider != null)
                    CircleCollInfoList[i].Add(new ColliderCircleInfo(tCollider, tCollider.GetComponent<CircleCollider2D>().radius * scaleRatio));
            }

            AnimationObjList[i].SetActive(false);
        }

        {
            // The player starts with the normal shadow; SetJetPower swaps ShadowT to the jet
            // shadow and back.
            JetShadowT.gameObject.SetActive(false);
            PlayerShadowT.gameObject.SetActive(true);
            ShadowT = PlayerShadowT;
        }

        // Taken after GroundPlayer, so it holds the screen floor rather than any platform height.
        ScreenBaseY = BaseY;

		// Leaving the default Idle state starts the footstep loop and shows the Run object.
		SetState(PlayerState.Run);

		// These three coroutines run for the whole life of the object.
		StartCoroutine(Controller());
		StartCoroutine(MixAnimation());
		StartCoroutine(FootDustGenerator());

		// Assigning the list shares the same object with Coin, so coins added to or removed from
		// Coin's cache are seen here.
		CoinCacheForPlayerColisionCheck = Coin.CoinCacheForPlayerColisionCheck;

        DogScript = Dog.GetComponent<Dog>();        

        DogScript.Deploy(MyTransform.position.x);

        // Chooses the helmet skin at start if that utility is available; HandleCollision removes
        // it on the first hit.
        SetHelmetForAllAnimations(UtilityManager.Instance.UtilityAvailable(UtilityManager.Utility.Helmet));
    }

	/// <summary>
	/// Sets fixed tuning constants; nothing is read from storage here. Flying nets UpThrust −
	/// Gravity = 0.409 upward, falling −0.346.
	/// </summary>
	public void LoadValuesFromPreferences()
	{
        AirResistance =0.759f;
        StartXSpeed = 0.09f;
        MaxXSpeed = 0.216f;
        TimeToReachMaxSpeed = 120.0f;
        UpThrust = 0.755f;
        Gravity = 0.346f;
    }

	public void StartRun()
	{
		SetState(PlayerState.Run);
	}

	/// <summary>
	/// Requesting the current state returns at once, so the Controller may ask for Fly every frame
	/// while the button is held. ExitState runs for the old state before the new one is set up, and
	/// State is assigned last, so the cases still see the old state.
	/// </summary>
	void SetState(PlayerState state)
	{
		if(state == State)
			return;

		PlayerState PrevState = State;

		ExitState();

		switch(state)
		{
		case PlayerState.Idle:
			SetAnimation(AnimId.Run);
			break;

		case PlayerState.Run:
			// Footstep and fly loops are left alone while a power is active, because those modes
			// play their own loop sounds.
			if(PrevState != PlayerState.Run && !IsJetPowerOn && !IsCarPowerOn && !IsHeadStartOn)
			{
				WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Raju_Fly");
				WWisePlayer.Instance.PostSoundEvent(this, "Loop_Footsteps");
			}
			SetAnimation(AnimId.Run);

			// Landing drops any vertical speed so running stays flat.
			Velocity = new Vector3(Velocity.x, 0);
			break;

		case PlayerState.Fly:
			// Going from Fall back to Fly does not restart the fly loop, because Fall never
			// stopped it (ExitState only stops footsteps).
			if(PrevState != PlayerState.Fly && PrevState != PlayerState.Fall && !IsJetPowerOn && !IsHeadStartOn)
			{
				WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Footsteps");
				WWisePlayer.Instance.PostSoundEvent(this, "Loop_Raju_Fly");
				WWisePlayer.Instance.PostSoundEvent(this, "Flyrobe");
			}
			SetAnimation(AnimId.Fly);
			Accel = new Vector3(Accel.x, UpThrust - Gravity);
			break;

		// Fall keeps the current Fly animation and only swaps thrust for gravity.
		case PlayerState.Fall:
			Accel = new Vector3(Accel.x, -Gravity);
			break;

		// ExecuteState freezes the player in Hurt; the end of the Hurt animation moves on to
		// HurtFall.
		case PlayerState.Hurt:
			SetAnimation(AnimId.Hurt);
			MyGameManager.NotifyPlayerKnockedOut();

			WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Footsteps");
			WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Raju_Fly");
			WWisePlayer.Instance.PostSoundEvent(this, "Rajucollision");

			StartCoroutine(Dog.GetComponent<Dog>().StandIdle());
			break;

		case PlayerState.HurtFall:
			Accel = new Vector3(Accel.x, -Gravity);
			SetAnimation(AnimId.HurtFall);
			break;

		case PlayerState.Die:
                // Dying on a vehicle platform parents the player to it so the body rides along,
                // and halts the Vehicle found two levels above the platform.
                if(TopWalkObjectT != null)
                {
                    MyTransform.parent = TopWalkObjectT;
                    if(TopWalkObjectT.parent != null && TopWalkObjectT.parent.parent != null)
                    {
                        var walkObjHolder = TopWalkObjectT.parent.parent.GetComponent<Vehichle>();

                        if(walkObjHolder != null)
                            walkObjHolder.Halt();
                    }
                }

			SetAnimation(AnimId.Die);
			break;

        case PlayerState.ReSpawn:
                // Detaches from any platform the player died on before the respawn animation
                // plays.
                MyTransform.parent = null;
            
                SetAnimation(AnimId.ReSpawn);

                #region wwise_call

                WWisePlayer.Instance.PostSoundEvent(this, "Whooshes");

                #endregion

                Settings.Instance.UpdateLifetimeRespawnCount();
            break;
		}

		State = state;
	}

	void ExitState()
	{
		switch(State)
		{
		case PlayerState.Run:
			{
				WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Footsteps");
			}
			break;
		}
	}

	/// <summary>
	/// xVel is already a per-frame displacement. Run keeps y at zero; the airborne and hurt states
	/// integrate vertical speed and handle landing. All states except Idle then move the transform,
	/// collect coins and update the shadow.
	/// </summary>
	void ExecuteState(float xVel)
	{
		if(GameManager.Instance.IsGamePaused)
			return;

		switch(State)
		{
		case PlayerState.Run:
			Velocity = new Vector3(xVel, 0);
			break;

		case PlayerState.Fly:
		case PlayerState.Fall:
		case PlayerState.Hurt:
		case PlayerState.HurtFall:
		case PlayerState.Die:
			if(State == PlayerState.HurtFall || State == PlayerState.Hurt)
				xVel = 0;

			float accelY = Accel.y;
			// Damping proportional to vertical speed makes it settle where Accel.y equals
			// Velocity.y × AirResistance, e.g. 0.409 / 0.759 ≈ 0.54 units per frame while flying
			// and −0.456 while falling.
			accelY -= Velocity.y * AirResistance;
			if(State == PlayerState.Hurt || State == PlayerState.Die)
			{
				Velocity = Vector3.zero;
			}
			else
			{
				Velocity = new Vector3(xVel, Velocity.y + accelY * Time.deltaTime);
			}

			// Landing is checked only while descending; HurtFall ends in Die, while Fly and Fall
			// return to Run. Hurt and Die have zero velocity and never take this branch.
			if(Velocity.y < 0)
			{
				if(MyTransform.position.y <= BaseY)
				{
					MyTransform.position = new Vector3(MyTransform.position.x, BaseY);
					if(State == PlayerState.HurtFall)
					{
						SetState(PlayerState.Die);
					}
					else
					{
						SetState(PlayerState.Run);
					}
				}
			}
			float maxY = IsJetPowerOn ? MaxY - 1 : MaxY;
			// The Mathf.Min clamp below sets y exactly to the ceiling, so this exact comparison
			// stops upward speed from building up there; a zero deltaTime also clears it.
			if(((MyTransform.position.y == maxY) && Velocity.y > 0) || (Time.deltaTime == 0.0f))
			{
				Velocity.y = 0;
			}

            if(CountFlyTime)
            {
                FlyTime += Time.deltaTime;
            }
                 
			break;
		}

		// Idle is never moved.
		if(State != PlayerState.Idle)
		{
			float maxY = IsJetPowerOn ? MaxY - 1 : MaxY;

			MyTransform.position = new Vector3(MyTransform.position.x + Velocity.x, Mathf.Min(maxY, MyTransform.position.y + Velocity.y));
			MyGameManager.NotifDistanceIncrement(Velocity.x);

            // Every circle of the active animation is tested against every cached coin.
            if(!IsPlayerGhost && CoinCacheForPlayerColisionCheck != null && CoinCacheForPlayerColisionCheck.Count > 0)
            {
                Vector3 cPos;

                foreach(var circInfo in CircleCollInfoList[ActiveObjectId])
                {
                    cPos = circInfo.OrgT.position;
                    
                    // The pickup radius is widened by 0.4, and by a further 1.5× under jet or car:
                    // a 0.5 circle becomes 0.9, then 1.35. Squared distances avoid a square root.
                    float rad = circInfo.Rad + 0.4f;

                    if (IsJetPowerOn || IsCarPowerOn)
                        rad *= 1.5f;

                    // Iterating from the end keeps indexes valid if returning a coin to the pool
                    // removes it from the shared cache.
                    for (int i = CoinCacheForPlayerColisionCheck.Count - 1; i >= 0; --i)
                    {
                        Transform t = CoinCacheForPlayerColisionCheck[i];
                        Vector3 p = t.position;
                        
                        if((p - cPos).sqrMagnitude < rad * rad)
                        {
                            Coin c = t.GetComponent<Coin>();
                            MyGameManager.NotifCoinCollect(c.Value());
                            c.ReturnCoinToPool();

                            DogScript.NotifyCoinRemoval(c.CoinTransform);

                            WWisePlayer.Instance.PostSoundEvent(this, "Pickupcoin"); 
                        }
                    }
                }
            }
		}

		// Height fraction times two shifts the shadow left: at MaxY it sits 2.2 units behind the
		// player, at the floor 0.2. BaseY may be a platform height here.
		float percentage	= (MyTransform.position.y - BaseY) / (MaxY - BaseY) * 2;
        ShadowT.position	= new Vector3(MyTransform.position.x - percentage - 0.2f, ShadowT.position.y);

		// Shadow scale runs from 1 on the floor to 0 at MaxY; the jet shadow is also stretched
		// 3.88× in x.
		percentage			= 1.0f - (MyTransform.position.y - BaseY) / (MaxY - BaseY);

        if(ShadowT == JetShadowT)
        	ShadowT.localScale	= new Vector3(3.88f * percentage, percentage);
        else
            ShadowT.localScale	= new Vector3(percentage, percentage);
	}

	/// <summary>
	/// Idles until the game starts, then loops once per frame. Holding the button over the game
	/// area flies unless a somersault is showing; releasing it over the game area switches Fly to
	/// Fall. No input is taken in Hurt, HurtFall, Die or ReSpawn.
	/// </summary>
	IEnumerator	Controller()
	{
        while(!MyGameManager.IsGameStarted)
            yield return null;

		while(true)
		{
			if(!MyGameManager.IsGamePaused && !MyGameManager.IsGameOver)
			{
                if(State != PlayerState.Hurt && State != PlayerState.HurtFall && State != PlayerState.Die && State != PlayerState.ReSpawn)
                {
                    if(!FlyPaused && Input.GetMouseButton(0) && MyGameManager.IsMouseOnGameArea())
                    {
                        if(CurrAnimId != AnimId.SomerSault)
                        {
                            SetState(PlayerState.Fly);
                        }
                    }
                    else if(Input.GetMouseButtonUp(0) && MyGameManager.IsMouseOnGameArea())
                    {
                        if(State == PlayerState.Fly)
                            SetState(PlayerState.Fall);
                    }
                }
			}

            // Dividing by 0.02 treats speeds as steps per 0.02-second frame: at 50 fps the value
            // passes unchanged, at 25 fps it doubles. Head start gives 1.296 units per 0.02-second
            // frame, jet or car 0.432.
            if(IsHeadStartOn)
            {
                ExecuteState(MaxXSpeed / 0.02f * 6.0f * Time.deltaTime);
            }
            else if(IsJetPowerOn || IsCarPowerOn)
            {
                ExecuteState(MaxXSpeed / 0.02f * 2.0f * Time.deltaTime);
            }
			else
            {
                // ExecuteState is still called while paused, but it returns at once in that case.
                ExecuteState(xVel / 0.02f * Time.deltaTime);
            }

			yield return null;
		}
	}

    /// <summary>
    /// Zero until SetSpeed is called, so without a caller the player does not move forward in
    /// normal mode.
    /// </summary>
    float xVel = 0;
    public void SetSpeed(float speed)
    {
        xVel = speed;
    }

	void GroundPlayer()
	{
		MyTransform.position = new Vector3(MyTransform.position.x, BaseY);
	}

	void HandleScreenTouchEnd()
	{
	}

	/// <summary>
	/// Each power is a named coroutine that is stopped and restarted, so picking a power again
	/// restarts its timer. TwoX and ThreeX cancel each other and report the other's end; unlisted
	/// types are ignored, and the result is always true.
	/// </summary>
	public bool SetPickUpPower(PickUp.Type type)
	{
		switch(type)
		{
		case PickUp.Type.TwoX:
			StopCoroutine("ThreeXPower");
			GameManager.Instance.NotifyPowerDeactivation(PickUp.Type.ThreeX);

			StopCoroutine("TwoXPower");
			StartCoroutine("TwoXPower");
			break;

		case PickUp.Type.ThreeX:
			StopCoroutine("TwoXPower");
			GameManager.Instance.NotifyPowerDeactivation(PickUp.Type.TwoX);

			StopCoroutine("ThreeXPower");
			StartCoroutine("ThreeXPower");
			break;

		case PickUp.Type.GenerickPickUpStart:
			StopCoroutine("MagnetPower");
			StartCoroutine("MagnetPower");
			break;

		case PickUp.Type.Jet:
			StopCoroutine("JetPower");
			StartCoroutine("JetPower");
			break;

        case PickUp.Type.Car:
            StopCoroutine("CarPower");
            StartCoroutine("CarPower");
            break;

		default:
			break;
		}

        return true;
	}

    /// <summary>
    /// True for the requested animation itself, or for Fly while any of the three fly variants is
    /// playing.
    /// </summary>
    bool IsSubAnimPlaying(AnimId animId)
    {
        if(animId == CurrAnimId)
            return true;

        bool bIsSubAnim = false;

        switch(animId)
        {
            case AnimId.Fly:
                bIsSubAnim = (CurrAnimId == AnimId.FlyExcited || CurrAnimId == AnimId.FlyLookingAtDog || CurrAnimId == AnimId.FlyWaving);
            break;
        }

        return bIsSubAnim;
    }

	void SetAnimation(AnimId animId)
	{
        // While a power is active only its own animation is accepted, so state changes keep the
        // jet, car or head-start visuals.
        if((IsJetPowerOn && animId != AnimId.Jet)
           || (IsCarPowerOn && animId != AnimId.Car)
           || (IsHeadStartOn && animId != AnimId.HeadStart))
            return;

		ExitAnimation();
        switch(animId)
		{
            case AnimId.Fly:
                // Sets Coin's static half-width for the player; animations not listed leave the
                // previous value in place.
                Coin.PlayerColliderWBy2 = 1.5f;
                break;

            case AnimId.Jet:
            case AnimId.Car:
                Coin.PlayerColliderWBy2 = 2.0f;
                break;

            case AnimId.Run:
                Coin.PlayerColliderWBy2 = 1.5f;
                break;
		}

		// Hides the previous object; the range check skips the initial None, which has no list
		// entry.
		if((int)CurrAnimId >= 0 && (int)CurrAnimId < (int)AnimId.None)
		{
			if(AnimationObjList[(int)CurrAnimId] != null)
				AnimationObjList[(int)CurrAnimId].SetActive(false);
		}

		CurrAnimId = animId;
		ActiveObjectId = (int)CurrAnimId;

		if(AnimationObjList[(int)CurrAnimId] != null)
		{
			AnimationObjList[(int)CurrAnimId].SetActive(true);

			Spine.Unity.SkeletonAnimation anim = AnimationObjList[(int)CurrAnimId].GetComponent<Spine.Unity.SkeletonAnimation>();

			// Falls back to the skeleton's first animation when the component has no animation
			// name set.
			string animName = anim.AnimationName == null ? anim.Skeleton.Data.Animations.Items[0].Name : anim.AnimationName;

			anim.state.SetAnimation(0, animName , anim.loop);

			// Resetting to setup pose stops bones from the previous animation leaking into the
			// first frame.
			anim.Skeleton.SetToSetupPose();
		}

        // While blinking, points the blink renderers at the object that is now active, so the
        // blink carries on across the switch.
        if(IsSpriteBlinkOn)
        {
            foreach(GameObject aObj in AnimationObjList)
            {
                if(aObj && aObj.activeSelf)
                {
                    PlayerSpriteRenderer = aObj.GetComponent<MeshRenderer>();
                    Transform tCape = aObj.transform.FindChild("Cape");
                    if(tCape)
                    {
                        CapeSpriteRenderer = tCape.GetComponent<MeshRenderer>();
                    }

                    break;
                }
            }
        }
	}

	void ExitAnimation()
	{
	}

	/// <summary>
	/// Every 5–10 seconds, if exactly Fly is showing, plays a variant: Random.Range(0, 9) yields
	/// 0–8, so waving, excited and looking-at-dog each get three values. The variant ends through
	/// SkelanimEndCBFunc, which restores Fly.
	/// </summary>
	IEnumerator MixAnimation()
	{
		while(true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(5.0f, 10.0f));

			switch(CurrAnimId)
			{
			case AnimId.Fly:
				int randNum = UnityEngine.Random.Range(0, 9);

				if(randNum < 3)
					SetAnimation(AnimId.FlyWaving);
				else if(randNum < 6)
					SetAnimation(AnimId.FlyExcited);
				else
					SetAnimation(AnimId.FlyLookingAtDog);

				WWisePlayer.Instance.PostSoundEvent(this, "RajuLaugh");
				break;

			case AnimId.Run:
                break;
			}
		}
	}

    void SkelanimEndCBFunc(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Only completions with loopCount of 1 or less are handled, so a looping animation reacts
        // at most on its first cycle.
        if(CurrAnimId == AnimId.None || loopCount > 1)
            return;

		bool restoreAnim = false;

        switch(CurrAnimId)
        {
            // Apply for subanimation that doesn't want to loop.
            case AnimId.FlyExcited:
            case AnimId.FlyLookingAtDog:
            case AnimId.FlyWaving:
            case AnimId.TakeOff:
            case AnimId.Landing:
            case AnimId.SomerSault:
                // One-shot variants go back to the base animation of the current state below.
                restoreAnim = true;
            break;
		    case AnimId.Hurt:
			    // Moves to HurtFall, which applies gravity; reaching the floor in ExecuteState
			    // then triggers Die.
			    SetState(PlayerState.HurtFall);
			    break;

            case AnimId.Die:
			    MyGameManager.NotifyGameOver();
			    break;

            case AnimId.ReSpawn:
                // The blink that follows a respawn also makes HandleCollision ignore hits and
                // blocks platform landing until it ends.
                BlinkPlayer();
                MyGameManager.NotifyPlayerRespawn();
                SetState(PlayerState.Run);
                Dog.GetComponent<Dog>().Revive();
                break;

            default:
            break;
        }

        if(restoreAnim)
        {
            // States other than Run, Fly and Fall keep whatever is showing.
            switch(State)
			{
			case PlayerState.Run:
				SetAnimation(AnimId.Run);
				break;

			case PlayerState.Fly:
            case PlayerState.Fall:
				SetAnimation(AnimId.Fly);
				break;

			default:
				break;
			}
        }
    }

	/// <summary>
	/// Blinks 40 times at 0.05 s off and 0.05 s on, about 4 seconds in all. IsSpriteBlinkOn stays
	/// set until the end, and every renderer is re-enabled afterwards in case the active object
	/// changed meanwhile.
	/// </summary>
	IEnumerator BlinkSprite()
	{	
        IsSpriteBlinkOn = true;

        foreach(GameObject aObj in AnimationObjList)
        {
            if(aObj && aObj.activeSelf)
            {
                PlayerSpriteRenderer = aObj.GetComponent<MeshRenderer>();
                Transform tCape = aObj.transform.FindChild("Cape");
                if(tCape)
                {
                    CapeSpriteRenderer = tCape.GetComponent<MeshRenderer>();
                }

                break;
            }
        }

		for(int i = 0; i < 40; ++i)
		{
			if(PlayerSpriteRenderer)
				PlayerSpriteRenderer.enabled = false;
			if(CapeSpriteRenderer)
				CapeSpriteRenderer.enabled = false;

			yield return new WaitForSeconds(0.05f);

			if(PlayerSpriteRenderer)
				PlayerSpriteRenderer.enabled = true;
			if(CapeSpriteRenderer)
				CapeSpriteRenderer.enabled = true;

			yield return new WaitForSeconds(0.05f);	
		}

		EnableAllSpriteRenderers();

		IsSpriteBlinkOn = false;
	}

	/// <summary>
	/// Each non-null entry must carry a MeshRenderer; cape renderers are optional.
	/// </summary>
	void EnableAllSpriteRenderers()
	{
		foreach(GameObject aObj in AnimationObjList)
		{
			if(aObj != null)
			{
				aObj.GetComponent<MeshRenderer>().enabled = true;
                Transform tCape = aObj.transform.FindChild("Cape");
                if(tCape)
                {
                    MeshRenderer mRenderer = tCape.GetComponent<MeshRenderer>();
                    if(mRenderer)
                    {
                        mRenderer.enabled = true;
                    }
                }
			}
		}
	}

	IEnumerator MagnetPower()
	{
		// The duration is read when the coroutine starts; a restart from SetPickUpPower reads it
		// again.
		yield return new WaitForSeconds(GameManager.Instance.PowerUpDuration);
		GameManager.Instance.NotifyPowerDeactivation(PickUp.Type.GenerickPickUpStart);
	}

	IEnumerator TwoXPower()
	{
		yield return new WaitForSeconds(GameManager.Instance.PowerUpDuration);
		GameManager.Instance.NotifyPowerDeactivation(PickUp.Type.TwoX);
	}

	IEnumerator ThreeXPower()
	{
		yield return new WaitForSeconds(GameManager.Instance.PowerUpDuration);
		GameManager.Instance.NotifyPowerDeactivation(PickUp.Type.ThreeX);
	}

    IEnumerator JetPower()
    {
		// Renderers are re-enabled and the blink flag cleared before the switch to the jet object.
		EnableAllSpriteRenderers();
		IsSpriteBlinkOn = false;

        // If JetPower was restarted while the jet was on, this returns early in SetJetPower and
        // only the timer starts over.
        SetJetPower(true);       

        yield return new WaitForSeconds(GameManager.Instance.PowerUpDuration);

        SetJetPower(false);
        GameManager.Instance.NotifyPowerDeactivation(PickUp.Type.Jet);

        // Restores the base animation only after SetJetPower(false), because SetAnimation refuses
        // non-jet animations while the jet is on.
        switch(State)
		{
		case PlayerState.Run:
                SetAnimation(AnimId.Run);
			break;

		case PlayerState.Fly:
        case PlayerState.Fall:
                SetAnimation(AnimId.Fly);
			break;

		default:
			break;
		}

        // Blink to signal the power up's ending.
        BlinkPlayer();
    }

    IEnumerator CarPower()
    {
        // The car needs the ground: the player is snapped to the floor and set to Run first.
        MyTransform.position = new Vector3(MyTransform.position.x, BaseY);
        SetState(PlayerState.Run);

        // Blocks the hold-to-fly input for the whole car duration.
        FlyPaused = true;
        EnableAllSpriteRenderers();

        IsSpriteBlinkOn = false;

        SetCarPower(true);

        yield return new WaitForSeconds(GameManager.Instance.PowerUpDuration);

        SetCarPower(false);
        GameManager.Instance.NotifyPowerDeactivation(PickUp.Type.Car);

        FlyPaused = false;
        SetAnimation(AnimId.Run);

        // Blink to signal the power up's ending.
        BlinkPlayer();
    }

    void BlinkPlayer()
    {
        StartCoroutine(BlinkSprite());
    }

    public void MakeGhost()
    {
        IsPlayerGhost = true;
    }

    /// <summary>
    /// Turning it on shows the head-start object, hides the dog and stops both loops. Turning it
    /// off shows the dog again, redeploys it half a second later, restarts the loop and animation
    /// for the current state, and blinks.
    /// </summary>
    public void SetHeadStart(bool isOn)
    {
        IsHeadStartOn = isOn;

        if(isOn)
        {
            SetAnimation(AnimId.HeadStart);
            Dog.SetActive(false);

            WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Raju_Fly");
            WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Footsteps");
        }
        else
        {
            Dog.SetActive(true);
            // Invoked by name; ActivateDog redeploys the dog at the player's x.
            Invoke("ActivateDog", 0.5f);

            switch(State)
            {
            case PlayerState.Run:
                WWisePlayer.Instance.PostSoundEvent(this, "Loop_Footsteps");
                break;
            case PlayerState.Fly:
            case PlayerState.Fall:
                WWisePlayer.Instance.PostSoundEvent(this, "Loop_Raju_Fly");
                break;
            default:
                break;
            }

            switch(State)
            {
            case PlayerState.Run:
                SetAnimation(AnimId.Run);
                break;

            case PlayerState.Fly:
            case PlayerState.Fall:
                SetAnimation(AnimId.Fly);
                break;

            default:
                break;
            }

            BlinkPlayer();
        }

        MyGameManager.NotifyHeadStart(isOn);
    }

    void ActivateDog()
    {
        Dog.GetComponent<Dog>().Deploy(MyTransform.position.x);
    }

	void SetJetPower(bool isJetOn)
	{
        // Does nothing if the jet is already in the requested state, so repeated calls post no
        // sounds twice.
        if((IsJetPowerOn && isJetOn) || (!IsJetPowerOn && !isJetOn))
			return;

		IsJetPowerOn = isJetOn;

		if(isJetOn)
		{
            JetShadowT.gameObject.SetActive(true);
            PlayerShadowT.gameObject.SetActive(false);
            ShadowT = JetShadowT;
			Dog.SetActive(false);
			// Called after IsJetPowerOn is set, so SetAnimation accepts the Jet object.
			SetAnimation(AnimId.Jet);

            WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Raju_Fly");
            WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Footsteps");
            WWisePlayer.Instance.PostSoundEvent(this, "Loop_Airplane");
            WWisePlayer.Instance.PostSoundEvent(this, "Vehicle_Appear"); 
		}
		else
		{
            JetShadowT.gameObject.SetActive(false);
            PlayerShadowT.gameObject.SetActive(true);
            ShadowT = PlayerShadowT;
			Dog.SetActive(true);
            Dog.GetComponent<Dog>().Deploy(MyTransform.position.x);
			
            WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Airplane");
            WWisePlayer.Instance.PostSoundEvent(this, "Vehicle_Disappear");

            switch(State)
            {
            case PlayerState.Run:
                WWisePlayer.Instance.PostSoundEvent(this, "Loop_Footsteps");
                break;
            case PlayerState.Fly:
            case PlayerState.Fall:
                WWisePlayer.Instance.PostSoundEvent(this, "Loop_Raju_Fly");
                break;
            default:
                break;
            }
		}
	}

    /// <summary>
    /// Same early return as SetJetPower. Turning on hides the player shadow but leaves ShadowT
    /// pointing at it.
    /// </summary>
    void SetCarPower(bool isCarPowerOn)
    {
        if((IsCarPowerOn && isCarPowerOn) || (!IsCarPowerOn && !isCarPowerOn))
            return;

        IsCarPowerOn = isCarPowerOn;

        if(IsCarPowerOn)
        {
            PlayerShadowT.gameObject.SetActive(false);
            Dog.SetActive(false);
            // Called after IsCarPowerOn is set, so SetAnimation accepts the Car object.
            SetAnimation(AnimId.Car);

            WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Raju_Fly");
            WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_Footsteps");
            WWisePlayer.Instance.PostSoundEvent(this, "Loop_RajuCar");
            WWisePlayer.Instance.PostSoundEvent(this, "Vehicle_Appear");
        }
        else
        {
            PlayerShadowT.gameObject.SetActive(true);
            ShadowT = PlayerShadowT;
            Dog.SetActive(true);
            Dog.GetComponent<Dog>().Deploy(MyTransform.position.x);

            WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_RajuCar");
            WWisePlayer.Instance.PostSoundEvent(this, "Vehicle_Disappear");

            switch(State)
            {
            case PlayerState.Run:
                WWisePlayer.Instance.PostSoundEvent(this, "Loop_Footsteps");
                break;
            case PlayerState.Fly:
            case PlayerState.Fall:
                WWisePlayer.Instance.PostSoundEvent(this, "Loop_Raju_Fly");
                break;
            default:
                break;
            }
        }
    }

	public void Pause()
	{
	}

    public void ReSpawn()
    {
        SetState(PlayerState.ReSpawn);
    }

	public void Resume()
	{
	}

    /// <summary>
    /// The platform the player stands on, or null. PlatformStayTimer counts down in PlatformStay
    /// and is refilled by OnTriggerStay2D.
    /// </summary>
    Transform   TopWalkObjectT = null;
    float       PlatformStayTimer;
	void OnTriggerEnter2D(Collider2D collider) 
	{	
        // Landing on a vehicle platform is refused while any power or blink is active, or if
        // already on a platform, and only happens while flying or falling.
        if(collider.tag == "VehicleWalkPlatorm" && !IsHeadStartOn && !IsJetPowerOn && !IsCarPowerOn && !IsSpriteBlinkOn && TopWalkObjectT == null)
        {
            if(State == PlayerState.Fly || State == PlayerState.Fall)
            {
                SetState(PlayerState.Run);
                
                // Raising BaseY to the platform's y makes the normal landing and ground checks
                // treat the platform as the floor.
                BaseY = collider.gameObject.transform.position.y;
                MyTransform.position = new Vector3(MyTransform.position.x, BaseY);
                
                TopWalkObjectT = collider.gameObject.transform;
                PlatformStayTimer = 0.1f;

                // Restarted by name so only one countdown runs.
                StopCoroutine("PlatformStay");
                StartCoroutine("PlatformStay");
            }
        }
	}
    void OnTriggerExit2D(Collider2D collider)
    {
        if(collider.tag == "VehicleWalkPlatorm")
        {
                ExitPlatform();
        }
    }
    /// <summary>
    /// Restores the screen floor. Passing through Fly first shows the Fly object and starts its
    /// sounds, since Fall alone sets no animation; Fall then applies gravity. Clearing
    /// TopWalkObjectT makes later calls do nothing.
    /// </summary>
    void ExitPlatform()
    {
        if(TopWalkObjectT != null)
        {
            BaseY = ScreenBaseY;
            SetState(PlayerState.Fly);
            SetState(PlayerState.Fall);
            
            TopWalkObjectT = null;
        }
    }
    void OnTriggerStay2D(Collider2D collider)
    {
        if(collider.tag == "VehicleWalkPlatorm")
        {
            PlatformStayTimer = 0.1f;
        }
    }
    /// <summary>
    /// Exits the platform once no stay events have refilled the 0.1-second timer.
    /// </summary>
    IEnumerator PlatformStay()
    {
        while(PlatformStayTimer > 0.0f)
        {
            PlatformStayTimer -= Time.deltaTime;
            yield return null;
        }

        ExitPlatform();
    }

    /// <summary>
    /// Ignored while blinking or ghosted. Normally a hit either removes the helmet (blink, obstacle
    /// broken) or hurts the player (obstacle kept); during head start obstacles are broken without
    /// harm. Under jet or car, or while paused, enemies are moved off screen and beetles disabled.
    /// </summary>
    public void HandleCollision(Collider2D collider)
	{
        if(IsSpriteBlinkOn || IsPlayerGhost)
            return;

		if(!IsJetPowerOn && !IsCarPowerOn && !MyGameManager.IsGamePaused)
		{
			if(State != PlayerState.Hurt && State != PlayerState.HurtFall &&
                State != PlayerState.Die && State != PlayerState.ReSpawn)
			{
				bool isCollided = true;

				if(!IsHeadStartOn)
				{
                    if(IsHelmetOn)
                    {
                        // The helmet is used up: the skin is removed and the base animation
                        // reapplied, and the blink then gives a short period of immunity.
                        SetHelmetForAllAnimations(false);
                        switch(State)
		                {
		                    case PlayerState.Run:
                                SetAnimation(AnimId.Run);
			                break;
    
		                    case PlayerState.Fly:
		                    case PlayerState.Fall:
                                SetAnimation(AnimId.Fly);
			                break;
    
		                    default:
			                break;
		                }

                        isCollided = true;
                        BlinkPlayer();
                    }
                    else
                    {
					    SetState(PlayerState.Hurt);
                        // A real hurt leaves the obstacle intact, so none of the HandleJetHit
                        // calls below run.
                        isCollided = false;
                    }
				}
				else
				{
					isCollided = true;
				}

                // The name reported for analytics is taken from the parent or grandparent,
                // depending on the collider tag.
                string lastColliderName = collider.name;

                if(collider.tag == "Vehicle")
				{
					if(collider.transform.parent != null)
                        lastColliderName = collider.transform.parent.name;
					
					if(isCollided && collider.transform.parent != null)
                    {
                        Vehichle vehicle = collider.transform.parent.GetComponent<Vehichle>();
                        if(vehicle != null)
                            vehicle.HandleJetHit();
                    }
				}
                else if(collider.tag == "Obstacle" || collider.tag == "ChainLink")
                {
                    if(collider.name.Contains("Rock"))
                        lastColliderName = "Rock";
                    else if(collider.transform.parent != null)
						lastColliderName = collider.transform.parent.name;

					if(isCollided && collider.transform.parent != null)
                    {
                        StaticObstacle obstacle = collider.transform.parent.GetComponent<StaticObstacle>();
                        if(obstacle != null)
                            obstacle.HandleJetHit(collider.gameObject);
                    }
                }
                else if(collider.tag == "Enemy")
				{
                    // An enemy collider named "o" sits on a grandchild of the enemy root, so the
                    // name is taken from two levels up.
                    if(collider.name == "o")
                    {
                        if(collider.transform.parent != null && collider.transform.parent.parent != null)
                            lastColliderName = collider.transform.parent.parent.name;
                    }
                    else if(collider.transform.parent != null)
						lastColliderName = collider.transform.parent.name;

					if(isCollided)
					{
						Animal animal = null;

						if(collider.transform.parent != null)
						{
							animal = collider.transform.parent.GetComponent<Animal>();
							if(animal == null && collider.transform.parent.parent != null)
							{
								animal = collider.transform.parent.parent.GetComponent<Animal>();
							}
						}

						if(animal != null)
							animal.HandleJetHit();
					}
				}

				LastColliderName = lastColliderName;

				FlurryController.Instance.PostEvent(FlurryController.EventID.PlayerHit, "Obstacle type", lastColliderName, false);

				{
					// Billboard hits count for the mission whether the player was hurt or
					// protected.
					if(collider.transform.parent != null)
					{
						StaticObstacle obstacle = collider.transform.parent.GetComponent<StaticObstacle>();

						if(obstacle != null && obstacle.MyID == StaticObstacle.ID.DistanceBoard)
						{
							MissionManager.Instance.UpdateMissionStatus(MissionID.CollideWithXBillBoards, 1.0f);
						}
					}
				}
			}
		}
		else
		{
            if (collider.tag == "Enemy")
            {
				// Moves the enemy's parent to x −100, out of view, instead of destroying it.
				collider.transform.parent.position = new Vector3(-100.0f, collider.transform.parent.position.y);
				AudioFXManager.Instance.Play(AudioFXId.ObstacleBreak);
			}
			else if(collider.tag == "Beetle")
			{
				collider.transform.parent.gameObject.SetActive(false);
				AudioFXManager.Instance.Play(AudioFXId.ObstacleBreak);
			}
		}
	}

    /// <summary>
    /// Counts a sneaked spider only while plainly running or flying, with no power active.
    /// </summary>
    public void NotifySpiderSneak()
	{
        if(!IsHeadStartOn && !IsJetPowerOn && !IsCarPowerOn)
        {
            if(State == PlayerState.Run || State == PlayerState.Fly || State == PlayerState.Fall)
            {
                MissionManager.Instance.UpdateMissionStatus(MissionID.Sneak3Spiders, 1.0f);
            }
        }
	}

    public bool TouchingGround()
    {
        // Exact equality holds because landing, GroundPlayer and platform landing all assign BaseY
        // directly.
        return MyTransform.position.y == BaseY;
    }

    public bool IsHurtOrFallingOrDead()
    {
        return State == PlayerState.Hurt || State == PlayerState.HurtFall || State == PlayerState.Die;
    }

    public bool IsRunningOrFlying()
    {
        return State == PlayerState.Run || State == PlayerState.Fly || State == PlayerState.Fall;
    }

    /// <summary>
    /// Every half second while plainly running, takes a free smoke object from the pool and places
    /// it just ahead of the player's feet.
    /// </summary>
    IEnumerator FootDustGenerator()
    {
        while(true)
        {
            if(State == PlayerState.Run && !IsJetPowerOn && !IsCarPowerOn && !IsHeadStartOn)
            {
                TrailSmoke fragmentSmoke = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.FragmentSmoke).GetComponent<TrailSmoke>();
                fragmentSmoke.Deploy(MyTransform.position + new Vector3(0.5f, 0.1f, -0.1f), 0.5f, true);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Only the listed animations get a skin change; the loop index is used as the AnimId.
    /// IsHelmetOn is updated after the skins.
    /// </summary>
    void SetHelmetForAllAnimations(bool isOn)
    {
        for(int i = 0; i < AnimationObjList.Count; ++i)
        {
            switch((AnimId)i)
		    {
                case AnimId.Run:
                case AnimId.Fly:
                case AnimId.FlyExcited:
                case AnimId.FlyLookingAtDog:
                case AnimId.FlyWaving:
                case AnimId.HeadStart:
                    Spine.Unity.SkeletonAnimation skelAnim = AnimationObjList[i].GetComponent<Spine.Unity.SkeletonAnimation>();
                    skelAnim.skeleton.SetSkin( isOn ? "helmet" : "default");
                break;
            }
        }

        IsHelmetOn = isOn;
    }

	/// <summary>
	/// Stops all sounds posted on this object, if the sound player instance still exists.
	/// </summary>
	void OnDestroy()
    {
        if(WWisePlayer.Instance)
        {
            AkSoundEngine.StopAll(gameObject);
        }
    }
}
