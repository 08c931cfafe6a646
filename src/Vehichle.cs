/*
 * Drives a pooled road vehicle leftward along x, one step per frame from the Move coroutine, and
 * handles queueing, traffic stops and wrecking. Deploy or DeployAt resets its state and restarts
 * Move. Trigger components on its children call WarnCollisionAhead to link it to the vehicle in
 * front, after which Move copies that vehicle's speed, or StopAtTrafficSignal to zero the speed
 * until NotifyStart resumes it. Speed ramps run in Decelerate and Accelerate, whose flags double
 * as cancel switches. HandleJetHit wrecks the vehicle and passes it to its ObjectCleaner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Vehichle : MonoBehaviour
{
  private Transform MyTransform;
  private float W;
  private float H;
  private float _DefScale;
  private int _Lane;
  /// <summary>
  /// Set by Deploy and DeployAt and cleared in OnDisable; Decelerate, Accelerate and
  /// WarnCollisionAhead do nothing while it is false.
  /// </summary>
  private bool IsActive = false;
  /// <summary>
  /// Clearing either flag from outside stops the matching ramp at its next frame, leaving Speed
  /// where it was.
  /// </summary>
  private bool IsDecelerating = false;
  private bool IsAccelerating = false;
  private bool IsInitialized = false;
  private List<GameObject> DustParticleObjList = new List<GameObject>(); //for particle control

  public float Accel;
  public float DefaultSpeed = 10.0f;
  public float MaxSpeed;
  public Type MyType;

  private float Speed = 10.0f;
  private bool IsWrecked = false;
  private bool Halted = false;
  /// <summary>
  /// Filled on both vehicles by WarnCollisionAhead; NotifyStart, StopAtTrafficSignal and
  /// redeploying clear them.
  /// </summary>
  public Vehichle VehicleBehind;
  public Vehichle VehicleAhead;

  private GameObject BaseSprite;
  private GameObject OverlaySprite;
  private GameObject BaseWreckSprite;
  private GameObject OverlayWreckSprite;

  public ColorSetter ColorSetterScript;
  public Rigidbody2D RB;

  private Transform BodyT;
  private Vector3 BodyLocalPos;
  private Quaternion BodyLocalRotation;
  public Transform DustParticleObjRootT;
  private ObjectCleaner Cleaner;

  /// <summary>
  /// Static, so it gathers the ad-spot renderers of every Type1 instance and keeps them until
  /// InitStaticData empties it.
  /// </summary>
  private static List<SpriteRenderer> JeepAdSpotSRList = new List<SpriteRenderer>();

  public enum Type { Type0, Type1, Type2, Type3, Type4, Type5, Type6, NumTypes };

  public int Lane
  {
    set { _Lane = value; }
    get { return _Lane; }
  }

  public float Height
  {
    get { return H; }
  }

  public float DefScale
  {
    get { return _DefScale; }
  }

  public static void InitStaticData()
  {
    JeepAdSpotSRList.Clear();
  }

  void Init()
  {
    // Runs once, on the first OnEnable. The body's own SpriteRenderer is used if present, else the
    // one on body/base; its world bounds give W and H at the current scale.
    SpriteRenderer spr = this.transform.FindChild("body").GetComponent<SpriteRenderer>();
    if (spr == null)
    {
      spr = this.transform.FindChild("body").FindChild("base").GetComponent<SpriteRenderer>();
    }

    W = spr.bounds.size.x; H = spr.bounds.size.y;
    _DefScale = this.transform.localScale.x;
    MyTransform = this.transform;
    BodyT = this.transform.FindChild("body");
    if (BodyT)
    {
      BaseSprite = BodyT.FindChild("base").gameObject;
      // Every type but Type0 needs overlay, base_wreck and overlay_wreck children under body.
      if (MyType != Vehichle.Type.Type0)
      {
        OverlaySprite = BodyT.FindChild("overlay").gameObject;
        BaseWreckSprite = BodyT.FindChild("base_wreck").gameObject;
        OverlayWreckSprite = BodyT.FindChild("overlay_wreck").gameObject;
      }

      BodyLocalPos = BodyT.localPosition;
      BodyLocalRotation = BodyT.localRotation;
    }

    if (DustParticleObjRootT != null)
    {
      foreach (Transform child in DustParticleObjRootT)
      {
        DustParticleObjList.Add(child.gameObject);
      }
    }

    if (MyType == Vehichle.Type.Type1)
    {
      Transform trans = transform.FindChild("adspot");
      if (trans != null)
      {
        JeepAdSpotSRList.Add(trans.GetComponent<SpriteRenderer>());
      }
    }

    // Units per second squared, used by Accelerate and compared between neighbours in NotifyStart.
    Accel = Random.Range(2.0f, 5.0f);
    IsInitialized = true;
  }

  /// <summary>
  /// Runs until wrecked, or halted and eased to rest; while following, speed is copied from the
  /// vehicle ahead each frame so the queue moves as one.
  /// </summary>
  IEnumerator Move()
  {
    while (!IsWrecked && !Halted)
    {
      if (VehicleAhead)
      {
        Speed = VehicleAhead.Speed;
      }

      MyTransform.position -= new Vector3(Speed * Time.deltaTime, 0.0f, 0.0f);
      yield return null;
    }

    // Decelerate eases the speed to zero while this loop keeps moving the vehicle, so it glides to
    // rest; a wreck ends the glide.
    if (Halted)
    {
      StartCoroutine(Decelerate(0.0f));
      while (Speed > 0.0f && !IsWrecked)
      {
        MyTransform.position -= new Vector3(Speed * Time.deltaTime, 0.0f, 0.0f);
        yield return null;
      }
    }
    
    yield break;
  }

  public void Halt()
  {
    Halted = true;
  }

  public IEnumerator Decelerate(float tarSpeed)
  {
    if (IsActive && !IsDecelerating)
    {
      float t = 0.0f;
      float startSpeed = Speed;
      IsDecelerating = true;
      while (t < 3.0f && IsDecelerating)
      {
        // Mathf.Lerp clamps its fraction to [0,1] and t counts seconds, so speed reaches tarSpeed
        // after one second and holds until 3 seconds: from 10 toward 0 it is 5 at 0.5 s.
        Speed = Mathf.Lerp(startSpeed, tarSpeed, t);
        t += Time.deltaTime;
        yield return null;
      }

      if (t > 3.0f)
      {
        Speed = tarSpeed;
      }

      IsDecelerating = false;
    }
  }

  IEnumerator Accelerate()
  {
    if (IsActive && !IsAccelerating)
    {
      IsAccelerating = true;
      while (Speed < MaxSpeed && IsAccelerating)
      {
        // With Accel 3, going from 0 to a MaxSpeed of 9 takes 3 seconds.
        Speed = Mathf.Min(MaxSpeed, Speed + Accel * Time.deltaTime);
        yield return null;
      }

      IsAccelerating = false;
    }
  }

  public void WarnCollisionAhead(Vehichle vScript)
  {
    if (IsActive)
    {
      // Cancels any running ramp so it does not keep changing Speed.
      IsDecelerating = false; IsAccelerating = false;

      //sanity check; since BoxCollider2D position is updated during movement, this can hapen at times of steep slowdown
      if (vScript.transform.position.x > this.transform.position.x)
      {
        return;
      }
      else
      {
        // Vehicles move toward smaller x, so the one with smaller x is ahead; both ends of the
        // link are set.
        RegisterVehicleAhead(vScript);
        vScript.RegisterVehicleBehind(this);
      }
    }
  }

  public void NotifyStart()
  {
    // Drives off alone when nothing is ahead or the one ahead accelerates harder: ahead Accel 4
    // against own 3 unlinks, ahead 2 against 3 stays linked and matches speed.
    if (VehicleAhead == null || VehicleAhead.Accel > this.Accel)
    {
      if (VehicleAhead)
      {
        VehicleAhead.UnRegisterVehicleBehind();
        VehicleAhead = null;
      }
      StartCoroutine(Accelerate());
    }
    else
    {
      Speed = VehicleAhead.Speed;
    }
  }

  public float Width()
  {
    return W;
  }

  public float GetSpeed()
  {
    return Speed;
  }

  public void RegisterVehicleBehind(Vehichle v)
  {
    VehicleBehind = v;
  }

  public void UnRegisterVehicleBehind()
  {
    VehicleBehind = null;
  }

  public void RegisterVehicleAhead(Vehichle v)
  {
    VehicleAhead = v;
  }

  public void UnRegisterVehicleAhead()
  {
    VehicleAhead = null;
  }

  void OnEnable()
  {
    if (!IsInitialized)
    {
      Init();
    }
  }

  void OnDisable()
  {
    // Only a deployed vehicle has its sound stopped, and ramps and collision warnings are ignored
    // until it is redeployed.
    if (IsActive)
    {
      StopVehicleSound();
      IsActive = false;
    }

    foreach (GameObject obj in DustParticleObjList)
    {
      obj.GetComponent<ParticleSystem>().Stop();
    }
  }

  private void StopVehicleSound()
  {
    string eventName = string.Empty;
    switch (MyType)
    {
      case Type.Type0: eventName = "Stop_Loop_Bike"; break;
      case Type.Type1:
      case Type.Type2:
      case Type.Type3: eventName = "Stop_Loop_UtilityVehicle"; break;
      case Type.Type4:
      case Type.Type5: eventName = "Stop_Loop_LargeVehicle"; break;
    }

    WWisePlayer.Instance.PostSoundEvent(this, eventName);
  }

  public void Deploy(float minSpeed, float maxSpeed)
  {
    // MaxSpeed becomes the deploy speed, so Accelerate only restores it. Position, sprites, body
    // pose, rigidbody and loop sound stay as they are.
    Speed = Random.Range(minSpeed, maxSpeed);
    MaxSpeed = Speed;
    IsActive = true;
    IsWrecked = false; Halted = false;
    VehicleAhead = null; VehicleBehind = null;
    IsAccelerating = false; IsDecelerating = false;
    if (ColorSetterScript) { ColorSetterScript.SetRandomColor(); }
    foreach (GameObject obj in DustParticleObjList)
    {
      obj.GetComponent<ParticleSystem>().Stop();
    }
    // Keeps a single Move running and drops any ramp or wreck routine left from the previous use.
    StopAllCoroutines();
    StartCoroutine(Move());
    if (Cleaner == null) { Cleaner = GetComponent<ObjectCleaner>(); }
    Cleaner.InitiateAutoClean();
  }

  public void DeployAt(float x, float y)
  {
    transform.position = new Vector3(x, y);
    // DefaultSpeed 10 with a difficulty scale of 1.2 gives 12.
    Speed = DefaultSpeed * DifficultyManager.Instance.DifficultyParams[DifficultyManager.Instance.DifficultyInt].VehicleSpeedScale;
    IsActive = true;
    IsWrecked = false; Halted = false;
    VehicleAhead = null; VehicleBehind = null;
    IsAccelerating = false; IsDecelerating = false;
    if (ColorSetterScript) { ColorSetterScript.SetRandomColor(); }
    // Restores the intact sprites and body pose that a wreck or a physics hit may have changed.
    if (BaseSprite)
    {
      BaseSprite.gameObject.SetActive(true);
    }
    if (OverlaySprite)
    {
      OverlaySprite.gameObject.SetActive(true);
    }
    if (BaseWreckSprite)
    {
      BaseWreckSprite.gameObject.SetActive(false);
    }
    if (OverlayWreckSprite)
    {
      OverlayWreckSprite.gameObject.SetActive(false);
    }
    if (BodyT)
    {
      BodyT.localPosition = BodyLocalPos;
      BodyT.localRotation = BodyLocalRotation;
    }

    if (RB)
    {
      // Kinematic with zero velocity, so a previous toss no longer moves it.
      RB.isKinematic = true;
      RB.velocity = Vector2.zero;
    }

    StopAllCoroutines();
    StartCoroutine(Move());

    string eventName = string.Empty;
    switch (MyType)
    {
      case Type.Type0: eventName = "Loop_Bike"; break;
      case Type.Type1:
      case Type.Type2:
      case Type.Type3: eventName = "Loop_UtilityVehicle"; break;
      case Type.Type4:
      case Type.Type5: eventName = "Loop_LargeVehicle"; break;
    }

    WWisePlayer.Instance.PostSoundEvent(this, eventName);

    if (Cleaner == null) { Cleaner = GetComponent<ObjectCleaner>(); }
    // Explode raises this to 40 for a wreck.
    Cleaner.OffScreenCleanDx = 20.0f;
    Cleaner.InitiateAutoClean();
  }

  /// <summary>
  /// Ends any braking and drops the vehicle ahead, so neither overwrites the zero speed.
  /// </summary>
  public void StopAtTrafficSignal()
  {
    IsDecelerating = false;
    Speed = 0.0f;
    VehicleAhead = null;
  }

  /// <summary>
  /// NumTypes maps to PoolType.None.
  /// </summary>
  public static ObjectPool.PoolType GetPoolType(Vehichle.Type vT)
  {
    ObjectPool.PoolType ret;
    switch (vT)
    {
      case Vehichle.Type.Type0: ret = ObjectPool.PoolType.Vehichle_Type0; break;
      case Vehichle.Type.Type1: ret = ObjectPool.PoolType.Vehichle_Type1; break;
      case Vehichle.Type.Type2: ret = ObjectPool.PoolType.Vehichle_Type2; break;
      case Vehichle.Type.Type3: ret = ObjectPool.PoolType.Vehichle_Type3; break;
      case Vehichle.Type.Type4: ret = ObjectPool.PoolType.Vehichle_Type4; break;
      case Vehichle.Type.Type5: ret = ObjectPool.PoolType.Vehichle_Type5; break;
      case Vehichle.Type.Type6: ret = ObjectPool.PoolType.Vehichle_Type6; break;
      default: ret = ObjectPool.PoolType.None; break;
    }

    return ret;
  }

  /// <summary>
  /// NumTypes gives 0.
  /// </summary>
  public static int NumInitObjects(Vehichle.Type vT)
  {
    int ret;
    switch (vT)
    {
      case Vehichle.Type.Type0: ret = 4; break;
      case Vehichle.Type.Type1: ret = 3; break;
      case Vehichle.Type.Type2: ret = 3; break;
      case Vehichle.Type.Type3: ret = 3; break;
      case Vehichle.Type.Type4: ret = 1; break;
      case Vehichle.Type.Type5: ret = 1; break;
      case Vehichle.Type.Type6: ret = 1; break;
      default: ret = 0; break;
    }
    return ret;
  }

  public void HandleJetHit()
  {
    // Repeat hits do nothing; IsWrecked, set at the end, also ends the Move loop on its next
    // frame.
    if (IsWrecked)
    {
      return;
    }

    if (MyType == Type.Type0)
    {
      if (RB)
      {
        RB.isKinematic = false;
        // The impulse pushes right and slightly up, e.g. (30, 6) when the roll is 0.2; the bike is
        // cleaned two seconds later.
        RB.AddForce(30.0f * new Vector2(1.0f, Random.Range(0.15f, 0.3f)), ForceMode2D.Impulse);
        RB.AddTorque(5.0f, ForceMode2D.Impulse);
      }

      BaseSprite.GetComponent<ObstaclePart>().Deploy(5.0f);
      StopVehicleSound();
      WWisePlayer.Instance.PostSoundEvent(this, "VehicleCrash");
      StartCoroutine(CleanAfter(2.0f));
    }
    else
    {
      StartCoroutine(Explode());
    }

    IsWrecked = true; 
  }

  public IEnumerator Explode()
  {
    Camera.main.GetComponent<MainCameraScript>().ShakeCamera(0.5f);
    foreach (GameObject obj in DustParticleObjList)
    {
      obj.GetComponent<ParticleSystem>().Play();
    }

    StopVehicleSound();
    WWisePlayer.Instance.PostSoundEvent(this, "VehicleCrash");

    // Wreck sprites replace the intact ones 0.2 seconds after the blast effects start.
    yield return new WaitForSeconds(0.2f);
    if (BaseSprite && MyType != Type.Type0)
    {
      BaseSprite.gameObject.SetActive(false);
    }

    if (OverlaySprite)
    {
      OverlaySprite.gameObject.SetActive(false);
    }
    if (BaseWreckSprite)
    {
      BaseWreckSprite.gameObject.SetActive(true);
    }
    if (OverlayWreckSprite)
    {
      OverlayWreckSprite.gameObject.SetActive(true);
    }

    // Cleaner is set by Deploy or DeployAt, so one of them must have run first.
    Cleaner.OffScreenCleanDx = 40.0f;
  }

  IEnumerator CleanAfter(float delay)
  {
    yield return new WaitForSeconds(delay);
    GetComponent<ObjectCleaner>().Clean();
  }

  public static void ChangeBikeAdSpotTexture(Sprite spr)
  {
    // Changes every Type1 ad spot in the static list, across all instances.
    foreach (SpriteRenderer sr in JeepAdSpotSRList)
    {
      sr.sprite = spr;
    }
  }
}
