/*
 * Builds in code a whole scene of the game's classes with blank art: managers, pooled prefabs kept
 * under an inactive root, the player with one child per animation, the dog, the ground and the
 * parallax layers. Build resets the engine, the random seed and the sound log before building, so
 * two builds with the same seed start alike. Frame runs one engine frame and then a HostPhysics
 * step. New contacts between any part of the player and a collider with a hazard tag go on to
 * Player.HandleCollision. BuildWorld keeps an order: the camera comes before the parallax, which
 * hangs under Camera.main, and the managers come before the player, which needs Game.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The host's part: builds in code the scene that the engine's editor would hold, of the game's
/// real classes with blank art, and runs its frames with the physics messages and the mouse. The
/// start and the tests both run through it.
/// </summary>
public class Scene
{
	/// <summary>
	/// The fixed frame time. DifficultyParam.PlayerSpeed is a distance per 0.02 s step, so it fits
	/// this value.
	/// </summary>
	public const float Dt = 0.02f;
	/// <summary>
	/// The y of the player's root, where the player starts and where DeployEnemy puts the enemies.
	/// </summary>
	public const float GroundY = -4.72f;

	public GameManager Game;
	public Player Player;
	public Dog Dog;
	public ParallaxManager Parallax;
	public TextMesh FpsText;
	/// <summary>
	/// It keeps the set of touching pairs from one step to the next, so each scene needs its own
	/// for the enter, stay and exit messages to be right.
	/// </summary>
	readonly HostPhysics Physics = new HostPhysics();
	Transform PrefabRoot;

	/// <summary>
	/// Frame looks up each collider's tag in this list; other tags, such as "TrafficLight" on the
	/// light's pole, are not passed on as hits.
	/// </summary>
	static readonly string[] Hazards = { "Obstacle", "ChainLink", "Vehicle", "Enemy", "Beetle" };

	/// <summary>
	/// A new scene, its scripts awake; the game is not started. Saved data stays as it is.
	/// </summary>
	public static Scene Build(int seed = 7)
	{
		// Saved prefs are not reset, so values such as the lifetime respawn count carry across
		// builds.
		Engine.Reset();
		UnityEngine.Random.InitState(seed);
		AkSoundEngine.Posted.Clear();
		Vehichle.InitStaticData();
		Scene scene = new Scene();
		scene.BuildWorld();
		return scene;
	}

	/// <summary>
	/// One frame of the engine, then the physics step; a hazard that meets a collider of the player
	/// is handed to Player.HandleCollision, as the player's own collider would.
	/// </summary>
	public void Frame()
	{
		Engine.Frame(Dt);
		HashSet<Collider2D> met = new HashSet<Collider2D>();
		// Step returns only the pairs that met in this step, so a hazard is passed on once when a
		// contact starts, not on every frame it lasts.
		foreach (KeyValuePair<Collider2D, Collider2D> pair in Physics.Step(Dt))
		{
			// The pair's order depends on the object order, so both sides are tested; when both
			// are player parts, the Value is taken and then has no hazard tag.
			Collider2D other = IsPlayerPart(pair.Key) ? pair.Value : IsPlayerPart(pair.Value) ? pair.Key : null;
			// met stops a second call when several player parts, such as the feet box and a bone
			// circle, reach the same hazard in one step.
			if (other != null && System.Array.IndexOf(Hazards, other.tag) >= 0 && met.Add(other))
				Player.HandleCollision(other);
		}
	}

	/// <summary>
	/// Walks up the parents until it reaches the player's transform; this is true for the root and
	/// for every child, including the animation objects and their bones.
	/// </summary>
	bool IsPlayerPart(Collider2D c)
	{
		Transform t = c.transform;
		while (t != null && t != Player.transform)
			t = t.parent;
		return t != null;
	}

	public void Run(float seconds)
	{
		// The 0.001 takes up float error, and the Max makes at least one frame. Run(1.0): 50 -
		// 0.001 gives 50 frames. Run(0.03): 1.499 gives 2 frames. Run(0) gives 1 frame.
		for (int i = 0; i < Mathf.Max(1.0f, seconds / Dt - 0.001f); ++i)
			Frame();
	}

	/// <summary>
	/// Holds or lets go of the mouse over the middle of the screen.
	/// </summary>
	public void Mouse(bool down)
	{
		// Half the screen height lies below the HUD strip at the top (0.9 of the height), so
		// GameManager.IsMouseOnGameArea holds for this point.
		Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
		Input.SetMouseButton(0, down);
	}

	public Coin AddCoin(float x, float y)
	{
		// Coins are not pooled; ReturnCoinToPool only turns this object off.
		GameObject go = Obj("Coin", null, x, y);
		Art(go, 0.5f, 0.5f);
		return go.AddComponent<Coin>();
	}

	public Vehichle DeployVehicle(Vehichle.Type type, float x)
	{
		// Takes an inactive instance from the type's pool and puts it at a fixed y of -4.0.
		Vehichle v = PoolManager.Instance.FindInActiveObjectOfType(Vehichle.GetPoolType(type)).GetComponent<Vehichle>();
		v.DeployAt(x, -4.0f);
		return v;
	}

	public StaticObstacle DeployObstacle(StaticObstacle.ID id, float x, float y)
	{
		// DeployObstacle fills topY by ref; its value is not used here.
		float topY = 0.0f;
		return StaticObstacle.DeployObstacle(x, y, id, ref topY).GetComponent<StaticObstacle>();
	}

	public Enemy DeployEnemy(float x, Enemy.Type type = Enemy.Type.Type0)
	{
		Enemy enemy = PoolManager.Instance.FindInActiveObjectOfType(Enemy.GetPoolType(type)).GetComponent<Enemy>();
		// Only the root is placed; Animal puts the hazard body 0.8 above it.
		enemy.transform.position = new Vector3(x, GroundY);
		return enemy;
	}

	void BuildWorld()
	{
		PrefabRoot = Obj("Prefabs", null).transform;
		// Everything under the inactive root, whether prefabs or segments, stays out of play;
		// scripts run and colliders count only on the copies.
		PrefabRoot.gameObject.SetActive(false);

		// The "MainCamera" tag lets Camera.main find this camera, which GameManager and
		// BuildParallax use.
		GameObject cam = Obj("Main Camera", null, 5.0f, 0.0f, "MainCamera");
		cam.transform.position = new Vector3(5.0f, 0.0f, -10.0f);
		cam.AddComponent<Camera>();
		cam.AddComponent<MainCameraScript>();
		GameObject fps = Obj("FPS", cam.transform);
		FpsText = fps.AddComponent<TextMesh>();
		fps.AddComponent<FPSDisplayScript>();

		GameObject managers = Obj("Managers", null);
		Game = managers.AddComponent<GameManager>();
		// Power-ups last 4 here, not the default 10, so one ends well within a short run.
		Game.PowerUpDuration = 4.0f;
		managers.AddComponent<WWisePlayer>();
		managers.AddComponent<UtilityManager>();
		managers.AddComponent<Settings>();
		DifficultyManager difficulty = managers.AddComponent<DifficultyManager>();
		// The only level, index 0, which StartGame reads while DifficultyInt keeps its default of
		// 0: 0.09 per 0.02 s frame is 4.5 units per second.
		difficulty.DifficultyParams.Add(new DifficultyManager.DifficultyParam { PlayerSpeed = 0.09f, VehicleSpeedScale = 1.2f });
		managers.AddComponent<MissionManager>();
		managers.AddComponent<AudioFXManager>();
		managers.AddComponent<FlurryController>();
		managers.AddComponent<StaticObstacleGenerator>();

		BuildPools();
		BuildPlayerAndDog();

		// The solid box has no body, so it never meets a collider that also has no body; it is
		// 100000 wide and centred on x 0.
		GameObject ground = Obj("BasePlatform", null, 0.0f, GroundY - 0.8f);
		Box(ground, 100000.0f, 1.0f, false);

		BuildParallax();
	}

	void BuildPools()
	{
		GameObject poolsObj = Obj("Pools", null);
		// The pools object stays inactive while its pools are added and is turned on only when all
		// are listed, so PoolManager wakes with the full list.
		poolsObj.SetActive(false);
		PoolManager pools = poolsObj.AddComponent<PoolManager>();
		Pool(pools, ObjectPool.PoolType.TrailSmoke, Smoke("TrailSmoke"), 10);
		Pool(pools, ObjectPool.PoolType.FragmentSmoke, Smoke("FragmentSmoke"), 4);
		// The bike is built apart; the loop after it covers every type from Type1 up to, but not
		// including, NumTypes.
		Pool(pools, Vehichle.GetPoolType(Vehichle.Type.Type0), Bike(), Vehichle.NumInitObjects(Vehichle.Type.Type0));
		for (Vehichle.Type type = Vehichle.Type.Type1; type < Vehichle.Type.NumTypes; ++type)
			Pool(pools, Vehichle.GetPoolType(type), Jeep(type), Vehichle.NumInitObjects(type));
		// One pool with a single object for every obstacle id.
		foreach (StaticObstacle.ID id in System.Enum.GetValues(typeof(StaticObstacle.ID)))
			Pool(pools, StaticObstacle.GetPoolType(id), Obstacle(id), 1);
		// Enemy types run from Type0 up to, but not including, None.
		for (Enemy.Type type = Enemy.Type.Type0; type < Enemy.Type.None; ++type)
			Pool(pools, Enemy.GetPoolType(type), Animal(type), 1);
		poolsObj.SetActive(true);
	}

	void Pool(PoolManager pools, ObjectPool.PoolType type, GameObject prefab, int count)
	{
		ObjectPool pool = Obj(type + "Pool", pools.transform).AddComponent<ObjectPool>();
		pool.Type = type;
		pool.Prefab = prefab;
		pool.NumInitObjects = count;
		pools.Pools.Add(pool);
	}

	GameObject Smoke(string name)
	{
		GameObject go = Obj(name, PrefabRoot);
		Art(go, 1.0f, 1.0f);
		go.AddComponent<TrailSmoke>();
		return go;
	}

	/// <summary>
	/// Every vehicle but the bike is built like the jeep (Type1).
	/// </summary>
	GameObject Jeep(Vehichle.Type type)
	{
		// Type1 takes the name "Jeep"; the other types take their enum name.
		GameObject go = Vehicle(type == Vehichle.Type.Type1 ? "Jeep" : type.ToString(), type, 4.0f);
		Vehichle v = go.GetComponent<Vehichle>();
		Transform body = go.transform.FindChild("body");
		foreach (string part in new[] { "overlay", "base_wreck", "overlay_wreck" })
			Art(Obj(part, body), 4.0f, 2.0f);
		v.ColorSetterScript = body.FindChild("overlay").gameObject.AddComponent<ColorSetter>();
		v.ColorSetterScript.ColorList.AddRange(new[] { new Color(0.8f, 0.1f, 0.1f), new Color(0.1f, 0.3f, 0.8f) });
		Art(Obj("adspot", go.transform, 0.0f, 0.2f), 1.0f, 0.5f);
		// A trigger box on top of the body, one unit above it, with the tag used for walking on
		// vehicles.
		Box(Obj("roof", body, 0.0f, 1.0f, "VehicleWalkPlatorm"), 3.6f, 1.0f, true);
		foreach (float x in new[] { -1.3f, 1.3f })
		{
			GameObject tyre = Obj("tyre", body, x, -1.0f);
			tyre.AddComponent<Tyre>();
			// Of the two tyres at -1.3 and +1.3, only the one at +1.3 gets a smoke generator.
			if (x > 0.0f)
				tyre.AddComponent<TyreSmokeGenerator>();
		}
		// The stopper at the front meets the "VStopper" at the rear of the vehicle ahead.
		Box(Obj("stopper", go.transform, -2.2f, 0.0f), 0.4f, 1.0f, true).gameObject.AddComponent<VehichleStopper>();
		Box(Obj("rear", go.transform, 2.2f, 0.0f, "VStopper"), 0.4f, 1.0f, true);
		// The decelerator sits 6 units from the root, past the stopper at -2.2, on the same side.
		Box(Obj("decelerator", go.transform, -6.0f, 0.0f), 1.0f, 1.0f, true).gameObject.AddComponent<VehichleDecelerator>();
		GameObject dust = Obj("dust", go.transform);
		v.DustParticleObjRootT = dust.transform;
		Obj("dust0", dust.transform).AddComponent<ParticleSystem>();
		return go;
	}

	GameObject Bike()
	{
		GameObject go = Vehicle("Bike", Vehichle.Type.Type0, 2.0f);
		go.AddComponent<Bike>();
		// Vehicle made body/base; the bike turns it into a solid 2×1 box with an ObstaclePart.
		Transform baseT = go.transform.FindChild("body").FindChild("base");
		baseT.gameObject.AddComponent<ObstaclePart>();
		Box(baseT.gameObject, 2.0f, 1.0f, false);
		return go;
	}

	/// <summary>
	/// What every vehicle has: body/base, the "Vehicle" hull the player meets, a kinematic body and
	/// a cleaner.
	/// </summary>
	GameObject Vehicle(string name, Vehichle.Type type, float width)
	{
		GameObject go = Obj(name, PrefabRoot);
		Vehichle v = go.AddComponent<Vehichle>();
		v.MyType = type;
		v.MaxSpeed = 12.0f;
		// A kinematic body, so HostPhysics leaves it where it is and the Vehichle script moves it.
		v.RB = Body(go, true);
		go.AddComponent<ObjectCleaner>();
		Art(Obj("base", Obj("body", go.transform).transform), width, 2.0f);
		// The hull is 0.2 narrower than the base art and is tagged "Vehicle", one of the hazard
		// tags.
		Box(Obj("hull", go.transform, 0.0f, 0.0f, "Vehicle"), width - 0.2f, 1.6f, true);
		return go;
	}

	GameObject Obstacle(StaticObstacle.ID id)
	{
		GameObject go = Obj(id.ToString(), PrefabRoot);
		StaticObstacle so = go.AddComponent<StaticObstacle>();
		so.MyID = id;
		go.AddComponent<ObjectCleaner>();
		switch (id)
		{
			case StaticObstacle.ID.TrafficLight:
				go.tag = "TrafficLight";
				TrafficLight light = go.AddComponent<TrafficLight>();
				light.MainRB = Body(go, true);
				Box(go, 0.5f, 3.0f, true);
				// The breakable lights sit 2.5 above the pole, on a body of their own.
				so.RB = BodyPart(go, "lights", 0.0f, 2.5f, 0.6f, 2.0f).GetComponent<Rigidbody2D>();
				break;
			case StaticObstacle.ID.Bin:
			case StaticObstacle.ID.TrafficCone:
			case StaticObstacle.ID.Reel:
				so.MyType = StaticObstacle.Type.Down;
				// An empty marker at the root's own position.
				Obj("minY", go.transform);
				// TrafficCone uses the name "cone"; the other two use their id in lower case, such
				// as "bin".
				so.RB = BodyPart(go, id == StaticObstacle.ID.TrafficCone ? "cone" : id.ToString().ToLowerInvariant(), 0.0f, 0.5f, 1.0f, 1.0f).GetComponent<Rigidbody2D>();
				Fragments(so, 3);
				break;
			case StaticObstacle.ID.DistanceBoard:
				so.MyType = StaticObstacle.Type.Down;
				Obj("minY", go.transform);
				// Only the whole board has a collider; board_broken has art alone.
				Box(Art(Obj("board", go.transform, 0.0f, 1.0f, "Obstacle"), 1.5f, 2.0f).gameObject, 1.5f, 2.0f, true);
				Art(Obj("board_broken", go.transform, 0.0f, 0.5f), 1.5f, 1.0f);
				break;
			case StaticObstacle.ID.SlantUpBeam:
			case StaticObstacle.ID.WreckBall:
				so.MyType = StaticObstacle.Type.Up;
				go.AddComponent<HangingBeam>();
				Body(go, true);
				// The body hangs from a link, the link from a fixed hook; both hang by their hinges.
				Rigidbody2D hook = Body(Obj("hook", go.transform, 0.0f, 2.0f), true);
				GameObject link = Obj("link", go.transform, 0.0f, 1.5f, "ChainLink");
				// The link is dynamic but is held: HostPhysics.IsHeld follows its enabled hinge to
				// the kinematic hook, so gravity does not move it.
				Body(link, false);
				link.AddComponent<HingeJoint2D>().connectedBody = hook;
				Box(link, 0.3f, 1.0f, true);
				bool isBeam = id == StaticObstacle.ID.SlantUpBeam;
				GameObject body = BodyPart(go, isBeam ? "beam" : "crane", 0.0f, 0.0f, isBeam ? 5.0f : 1.5f, isBeam ? 0.5f : 1.5f);
				// BodyPart makes a kinematic trigger; this body is made solid and dynamic instead,
				// so it stays up only while a hinge holds it.
				body.GetComponent<BoxCollider2D>().isTrigger = false;
				so.RB = body.GetComponent<Rigidbody2D>();
				so.RB.isKinematic = false;
				if (isBeam)
				{
					// 0.25 above the centre is the top edge of the 0.5 high beam.
					Obj("MidTop", body.transform, 0.0f, 0.25f);
					WoodPlank plank = body.AddComponent<WoodPlank>();
					plank.AddHingeJoint(link.transform.position, link, true);
					plank.Process();
					Fragments(so, 2);
				}
				else
				{
					go.AddComponent<WreckBall>();
					// IsHeld goes from the crane's hinge to the link and then to the kinematic
					// hook, so the crane does not fall.
					body.AddComponent<HingeJoint2D>().connectedBody = link.GetComponent<Rigidbody2D>();
				}
				break;
			case StaticObstacle.ID.SlantDownWood:
			case StaticObstacle.ID.IronBall:
				so.MyType = StaticObstacle.Type.Full;
				Box(Art(Obj(id == StaticObstacle.ID.IronBall ? "ball" : "wood", go.transform, 0.0f, 0.0f, "Obstacle"), 1.0f, 1.0f).gameObject, 1.0f, 1.0f, true);
				Fragments(so, 4);
				break;
			case StaticObstacle.ID.Rock:
				so.MyType = StaticObstacle.Type.Full;
				go.tag = "Obstacle";
				// A dynamic body on the root, so HostPhysics makes the rock fall; the 0.4 radius
				// fits the 0.8 art.
				so.RB = Body(go, false);
				Art(go, 0.8f, 0.8f);
				go.AddComponent<CircleCollider2D>().radius = 0.4f;
				go.AddComponent<ObstaclePart>();
				go.AddComponent<Rock>();
				break;
		}
		return go;
	}

	/// <summary>
	/// A breakable body: art, an "Obstacle" collider, a kinematic body and an ObstaclePart.
	/// </summary>
	static GameObject BodyPart(GameObject parent, string name, float x, float y, float w, float h)
	{
		GameObject go = Obj(name, parent.transform, x, y, "Obstacle");
		Art(go, w, h);
		// A trigger box on a kinematic body; a caller may change either one afterwards, as the
		// hanging case does.
		Box(go, w, h, true);
		Body(go, true);
		go.AddComponent<ObstaclePart>();
		return go;
	}

	/// <summary>
	/// Each fragment is a solid 0.3 box on its own dynamic body, so it falls once its copy is in
	/// play.
	/// </summary>
	static void Fragments(StaticObstacle so, int count)
	{
		so.FragmentGroupT = Obj("fragments", so.transform).transform;
		for (int i = 0; i < count; ++i)
		{
			GameObject f = Obj("fragment" + i, so.FragmentGroupT);
			Art(f, 0.3f, 0.3f);
			Box(f, 0.3f, 0.3f, false);
			Body(f, false);
			f.AddComponent<ObstaclePart>();
		}
	}

	/// <summary>
	/// Every enemy is built like the cow (Type0); Type3 is a beetle, its collider tagged "Beetle".
	/// </summary>
	GameObject Animal(Enemy.Type type)
	{
		bool beetle = type == Enemy.Type.Type3;
		GameObject go = Obj(type == Enemy.Type.Type0 ? "Cow" : beetle ? "Beetle" : type.ToString(), PrefabRoot);
		Body(go, true);
		go.AddComponent<Enemy>().EnemyType = type;
		// The body child sits 0.8 up and takes the tag "Beetle" or "Enemy"; both are hazard tags.
		Box(Art(Obj("body", go.transform, 0.0f, 0.8f, beetle ? "Beetle" : "Enemy"), 2.0f, 1.5f).gameObject, 2.0f, 1.5f, true);
		return go;
	}

	void BuildPlayerAndDog()
	{
		GameObject playerObj = Obj("Player", null, 0.0f, GroundY);
		// The player stays inactive while it is built and is turned on last, so Player wakes only
		// when all its children and the dog exist.
		playerObj.SetActive(false);
		Body(playerObj, true);
		// A 0.8×0.6 trigger raised by 0.3, so its bottom edge is at the root's y.
		Box(Obj("feet", playerObj.transform, 0.0f, 0.3f), 0.8f, 0.6f, true);
		Obj("FlyHeadTop", playerObj.transform, 0.0f, 1.4f);
		Player = playerObj.AddComponent<Player>();
		for (Player.AnimId id = Player.AnimId.Run; id < Player.AnimId.NumAnim; ++id)
		{
			// Looping animations get a 0.6 duration, the rest 1.0.
			bool loops = id == Player.AnimId.Run || id == Player.AnimId.Fly || id == Player.AnimId.Jet || id == Player.AnimId.Car || id == Player.AnimId.HurtFall || id == Player.AnimId.HeadStart;
			GameObject anim = Obj("raju_" + id, playerObj.transform);
			// HostPhysics scales radii by lossyScale.x, so the bone circles of radius 0.8 count as
			// 0.4, and the car's 6×3 box counts as 3×1.5.
			anim.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			// A body of its own, so the player's object hears only its feet.
			Body(anim, true);
			SkeletonAnimation skel = anim.AddComponent<SkeletonAnimation>();
			skel.skeletonData = SkeletonOf(id.ToString().ToLowerInvariant(), loops ? 0.6f : 1.0f);
			skel.loop = loops;
			anim.AddComponent<MeshRenderer>();
			Obj("Cape", anim.transform).AddComponent<MeshRenderer>();
			foreach (float y in new[] { 1.2f, 2.6f })
				Circle(Obj("o", Obj("bone", anim.transform, 0.0f, y).transform), 0.8f, true);
			if (id == Player.AnimId.Car)
			{
				Box(anim, 6.0f, 3.0f, true);
				anim.AddComponent<PlayerCar>();
			}
			Player.AnimationObjList.Add(anim);
		}
		Player.PlayerShadowT = Obj("PlayerShadow", null, 0.0f, GroundY - 0.2f).transform;
		Player.JetShadowT = Obj("JetShadow", null, 0.0f, GroundY - 0.2f).transform;

		GameObject dogObj = Obj("Dog", null, -2.0f, GroundY + 0.1f);
		dogObj.SetActive(false);
		Body(dogObj, true);
		SkeletonAnimation dogSkel = dogObj.AddComponent<SkeletonAnimation>();
		dogSkel.skeletonData = SkeletonOf("idle", 1.0f, "run", 0.5f, "jump", 0.6f, "bark", 0.8f, "sniff", 1.0f, "tired", 1.2f);
		// A trigger circle of radius 10 on the dog's own body, so it meets anything within ten
		// units of the dog.
		Circle(dogObj, 10.0f, true);
		Obj("center", dogObj.transform, 0.3f, 0.5f);
		Dog = dogObj.AddComponent<Dog>();
		Dog.IdleAnimName = "idle";
		Dog.RunAnimName = "run";
		Dog.JumpAnimName = "jump";
		Dog.BarkAnimName = "bark";
		Dog.SniffAnimName = "sniff";
		Dog.TiredAnimName = "tired";
		Dog.TrailObj = Obj("trail", dogObj.transform);
		Dog.ShadowT = Obj("DogShadow", null, -2.0f, GroundY - 0.2f).transform;

		Player.Dog = dogObj;
		Game.PlayerObj = playerObj;
		// The dog is turned on before the player, so it is awake when Player wakes.
		dogObj.SetActive(true);
		playerObj.SetActive(true);
	}

	void BuildParallax()
	{
		// Under the camera: the layers scroll back against the view, which follows the player.
		GameObject go = Obj("Parallax", Camera.main.transform);
		// Kept inactive until the colours and the layer prefabs are set up.
		go.SetActive(false);
		ParallaxConfiguration config = go.AddComponent<ParallaxConfiguration>();
		config.BreakProbability.AddRange(new[] { 0.3f, 0.0f });
		Parallax = go.AddComponent<ParallaxManager>();
		// Day to night and back: seven colours, so the cycle reaches its step 5 (lights and lamps on).
		Color day = new Color(1.0f, 0.9f, 0.7f), dusk = new Color(0.4f, 0.3f, 0.6f), night = new Color(0.1f, 0.1f, 0.3f);
		Parallax.ColorList.AddRange(new[] { day, dusk, night, new Color(0.05f, 0.05f, 0.2f), night, dusk, day });

		GameObject city = Obj("City", PrefabRoot);
		city.AddComponent<ParallaxSegment>();
		Art(Obj("img", city.transform), 8.0f, 6.0f);
		Art(Obj("lights", city.transform), 8.0f, 6.0f).gameObject.AddComponent<LightFader>();
		Art(Obj("lamp", city.transform, 2.0f, -2.0f), 0.5f, 0.5f).gameObject.AddComponent<StreetLamp>();
		Art(Obj("adspot", city.transform, -2.0f, 1.0f), 2.0f, 1.0f);
		Art(Obj("img_cloud", city.transform, 0.0f, 4.0f), 3.0f, 1.0f);
		GameObject hills = Obj("Hills", PrefabRoot);
		hills.AddComponent<ParallaxSegment>();
		Art(Obj("img", hills.transform), 10.0f, 4.0f);
		foreach (GameObject segment in new[] { city, hills })
			Parallax.LayerPrefabList.Add(new ParallaxManager.LayerPrefabs { PrefabList = new List<GameObject> { segment } });
		go.SetActive(true);
	}

	/// <summary>
	/// The arguments alternate a name and a float duration. A duration given as an int fails the
	/// (float) unboxing cast, and an odd count runs past the end of the array.
	/// </summary>
	static SkeletonData SkeletonOf(params object[] namesAndDurations)
	{
		SkeletonData data = new SkeletonData();
		for (int i = 0; i < namesAndDurations.Length; i += 2)
			data.Animations.Add(new Spine.Animation((string)namesAndDurations[i], (float)namesAndDurations[i + 1]));
		return data;
	}

	static GameObject Obj(string name, Transform parent, float x = 0.0f, float y = 0.0f, string tag = "Untagged")
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.parent = parent;
		// The parent is set first, so x and y are local to it; with no parent they are world
		// coordinates.
		go.transform.localPosition = new Vector3(x, y);
		return go;
	}

	/// <summary>
	/// Blank art of the given size.
	/// </summary>
	static SpriteRenderer Art(GameObject go, float w, float h)
	{
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		// The bounds are a w×h box centred on the object.
		sr.bounds = new Bounds(Vector3.zero, new Vector3(w, h));
		sr.sprite = new Sprite { name = go.name };
		return sr;
	}

	static BoxCollider2D Box(GameObject go, float w, float h, bool isTrigger)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		box.isTrigger = isTrigger;
		return box;
	}

	static CircleCollider2D Circle(GameObject go, float r, bool isTrigger)
	{
		CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
		circle.radius = r;
		circle.isTrigger = isTrigger;
		return circle;
	}

	static Rigidbody2D Body(GameObject go, bool isKinematic)
	{
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		// HostPhysics leaves kinematic bodies where they are; dynamic ones fall unless enabled
		// hinges tie them to a held body or to the world.
		rb.isKinematic = isKinematic;
		return rb;
	}
}
