/*
 * Runs whole game scenes frame by frame through the host to check the dog companion, vehicles,
 * traffic lights and object pools. Each test builds a scene with Started, places coins, enemies,
 * obstacles or vehicles at world x positions, then advances time with Run or Frame. It then checks
 * positions, speeds, animation names, active flags, and the sound events counted per object
 * through Host.Posts. Small helpers read the player-to-dog gap, the dog's current animation, a
 * pool's root transform, and whether a named child is active.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DogAndTrafficTests
	{
		/// <summary>
		/// With mobi the scene is made under the name "Mobi", otherwise with null; the first test
		/// shows that this choice sets the dog's skin.
		/// </summary>
		static Scene Started(bool mobi = false)
		{
			Scene s = Host.NewScene(mobi ? "Mobi" : null);
			// One frame first, as in the start: the player's Start deploys the dog before the run.
			s.Frame();
			s.Game.StartGame();
			return s;
		}

		/// <summary>
		/// Positive when the player is ahead of the dog on x; several tests expect it to settle at
		/// 2.0.
		/// </summary>
		static float Gap(Scene s) => s.Player.transform.position.x - s.Dog.transform.position.x;
		static string DogAnim(Scene s) => s.Dog.GetComponent<SkeletonAnimation>().AnimationName;
		static Transform Pool(ObjectPool.PoolType type) => PoolManager.Instance.Pools.Find(p => p.Type == type).transform;
		/// <summary>
		/// Reads activeSelf, so a child counts as shown even when one of its parents is inactive.
		/// </summary>
		static bool Shown(Transform t, string child) => t.FindChild(child).gameObject.activeSelf;

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void Dog_TakesCoinsNearHim_JumpsForHighOnesOnlyWithMobi_AndLands(bool mobi)
		{
			Scene s = Started(mobi);
			// top starts at the dog's resting height and keeps the highest y seen, so a jump still
			// shows after the dog has landed.
			float baseY = s.Dog.transform.position.y, top = baseY;
			// At the dog's centre, out of the player's reach; then one 1.7 above the dog's centre.
			s.AddCoin(-1.0f, Scene.GroundY + 0.6f);
			s.AddCoin(6.0f, Scene.GroundY + 2.3f);
			for (int i = 0; i < 150; ++i)
			{
				s.Frame();
				top = Mathf.Max(top, s.Dog.transform.position.y);
			}
			Assert.Equal(mobi ? "dog special powers" : "default", s.Dog.GetComponent<SkeletonAnimation>().skeleton.Skin);
			// Without mobi only the low coin is taken. With mobi the high one is taken too, and
			// every coin counted must have posted Pickupcoin on the dog, so the player took none.
			Assert.Equal(mobi ? 2 : 1, s.Game.Coins);
			Assert.Equal(s.Game.Coins, Host.Posts("Pickupcoin", s.Dog));
			Assert.Equal(mobi, top > baseY + 0.5f);
			// Exact equality: the dog must land back on its starting height, not just near it.
			Assert.Equal(baseY, s.Dog.transform.position.y);
		}

		[Fact]
		public void Dog_LockedOnACoinThePlayerTakes_LetsGoWhenNoneIsAhead()
		{
			Scene s = Started(true);
			s.AddCoin(-3.0f, 2.0f);
			s.AddCoin(1.5f, Scene.GroundY + 0.6f);
			s.Run(1.0f);
			// Only one of the two coins is counted, and the dog is back at the usual 2.0 gap, to
			// one decimal, rather than still going after a coin.
			Assert.Equal(1, s.Game.Coins);
			Assert.Equal(2.0f, s.Player.transform.position.x - s.Dog.transform.position.x, 1);
		}

		[Theory]
		[InlineData(Enemy.Type.Type0)]
		[InlineData(Enemy.Type.Type3)]
		public void Dog_RunsToBarkAtAnEnemyOrBeetle_TiresWhileThePlayerIsDown_CatchesUpOnRespawn(Enemy.Type type)
		{
			Scene s = Started();
			Enemy cow = s.DeployEnemy(20.0f, type);
			s.Run(3.5f);
			float x = s.Dog.transform.position.x;
			Assert.Equal("bark", DogAnim(s));
			// At 3.5 s the dog is barking 7.5 to 8 units short of the enemy.
			Assert.InRange(cow.transform.position.x - x, 7.5f, 8.0f);
			// The player runs into the cow at 4.1 s; the dog tires 2 to 4 s later.
			s.Run(5.0f);
			Assert.True(s.Game.IsGameOver);
			Assert.Equal("tired", DogAnim(s));
			// Exact equality: the dog has not moved since 3.5 s, through the player's death and
			// its own tiring.
			Assert.Equal(x, s.Dog.transform.position.x);
			s.Player.ReSpawn();
			s.Run(1.1f);
			float px = s.Player.transform.position.x;
			x = s.Dog.transform.position.x;
			s.Run(0.2f);
			Assert.Equal("run", DogAnim(s));
			// Over the 0.2 s the dog covers twice the player's distance, to three decimals, so it
			// catches up at double the player's speed.
			Assert.Equal(2.0f * (s.Player.transform.position.x - px), s.Dog.transform.position.x - x, 3);
		}

		[Fact]
		public void Dog_HiddenInHeadStart_StaysPutWhenShownUntilDeployedHalfASecondLater()
		{
			Scene s = Started();
			s.Run(0.5f);
			s.Player.SetHeadStart(true);
			Assert.False(s.Dog.gameObject.activeSelf);
			s.Run(1.0f);
			s.Player.SetHeadStart(false);
			// x is read the moment head start ends; the dog must still hold it 0.46 s later, just
			// short of the half second.
			float x = s.Dog.transform.position.x;
			s.Run(0.46f);
			Assert.True(s.Dog.gameObject.activeSelf);
			Assert.Equal(x, s.Dog.transform.position.x);
			s.Run(0.1f);
			// By 0.56 s the dog has been placed exactly 2.0 behind the player and is running.
			Assert.Equal(2.0f, Gap(s), 3);
			Assert.Equal("run", DogAnim(s));
		}

		/// <summary>
		/// Places a traffic light at x, at a y of -3.5, and sets it to Stopped at once, so its
		/// timings count from the moment it is placed.
		/// </summary>
		static TrafficLight StoppedLight(Scene s, float x)
		{
			TrafficLight light = s.DeployObstacle(StaticObstacle.ID.TrafficLight, x, -3.5f).GetComponent<TrafficLight>();
			light.SetState(TrafficLight.State.Stopped);
			return light;
		}

		[Fact]
		public void Jeeps_DriveLeft_TheLightSlowsOrStopsThem_RunningReleasesThem_CleanedOffScreen()
		{
			Scene s = Started();
			s.Player.MakeGhost();
			StoppedLight(s, 25.0f);
			StoppedLight(s, 60.0f);
			// The first meets its light with the decelerator 6 ahead; the second's decelerator is past it.
			Vehichle jeep = s.DeployVehicle(Vehichle.Type.Type1, 40.0f), second = s.DeployVehicle(Vehichle.Type.Type1, 63.0f);
			Transform body = jeep.transform.FindChild("body"), tyre = body.FindChild("tyre");
			Color c = body.FindChild("overlay").GetComponent<SpriteRenderer>().color;
			Assert.Contains(c, jeep.ColorSetterScript.ColorList);
			Assert.Equal(c, body.FindChild("base_wreck").GetComponent<SpriteRenderer>().color);
			float x = jeep.transform.position.x, z = tyre.localRotation.eulerAngles.z;
			s.Run(0.5f);
			// 10 x 1.2 units a second; the tyre turns 60 degrees a unit.
			Assert.Equal(x - 6.0f, jeep.transform.position.x, 3);
			Assert.Equal(z + 360.0f, tyre.localRotation.eulerAngles.z, 1);
			Assert.Equal(1, Host.Posts("Loop_UtilityVehicle", jeep));
			Assert.Contains(Pool(ObjectPool.PoolType.TrailSmoke).Cast<Transform>(), t => t.gameObject.activeSelf);
			// The second jeep has come to rest after 0.3 to 0.7 units from its start at 63.
			Assert.Equal(0.0f, second.GetSpeed());
			Assert.InRange(second.transform.position.x, 62.3f, 62.7f);
			s.Run(0.5f);
			// At 1 s the first jeep is braking: it has speed left, but less than the 12 it started
			// with.
			Assert.InRange(jeep.GetSpeed(), 1.0f, 11.0f);
			s.Run(4.9f);
			x = jeep.transform.position.x;
			Assert.Equal(0.0f, jeep.GetSpeed());
			// Its stopper, 2.2 ahead, meets the light at 25 and the braking ends there.
			Assert.InRange(x, 27.3f, 27.7f);
			// Stopped 3 s and Ready 3 s from 0.02 s: Running at 6.02 s.
			s.Run(1.0f);
			// At 6.9 s of run time both jeeps have speed again, and the first has moved left of
			// where it stopped.
			Assert.True(jeep.GetSpeed() > 0.0f && jeep.transform.position.x < x);
			Assert.True(second.GetSpeed() > 0.0f);
			s.Run(4.0f);
			// Four more seconds take the first jeep off, deactivated with its loop stopped exactly
			// once.
			Assert.False(jeep.gameObject.activeSelf);
			Assert.Equal(1, Host.Posts("Stop_Loop_UtilityVehicle", jeep));
		}

		[Fact]
		public void Vehicle_QueuesBehindASlowerOne_AndHaltEasesTheQueueToRest()
		{
			Scene s = Started();
			Vehichle a = s.DeployVehicle(Vehichle.Type.Type1, 30.0f), b = s.DeployVehicle(Vehichle.Type.Type1, 40.0f);
			// Redeploys the front jeep at a speed drawn between 2 and 4, which the next assert
			// checks, so the jeep behind closes on it.
			a.Deploy(2.0f, 4.0f);
			float v = a.GetSpeed();
			Assert.InRange(v, 2.0f, 4.0f);
			s.Run(1.5f);
			Assert.Same(a, b.VehicleAhead);
			Assert.Same(b, a.VehicleBehind);
			// Exact equality: the follower takes the leader's speed as it is.
			Assert.Equal(v, b.GetSpeed());
			// Its stopper, 2.2 ahead, met the other's rear, 2.2 behind it: just behind the 4 wide jeep.
			Assert.InRange(b.transform.position.x - a.transform.position.x, 4.0f, 4.8f);
			a.Halt();
			s.Run(0.5f);
			// Halt eases rather than stops: half a second on, a is at 30 to 70 percent of its
			// speed.
			Assert.InRange(a.GetSpeed(), 0.3f * v, 0.7f * v);
			s.Run(0.6f);
			// 1.1 s after Halt both should be at rest, so the positions read now must not change
			// over the next half second.
			float ax = a.transform.position.x, bx = b.transform.position.x;
			s.Run(0.5f);
			Assert.Equal(0.0f, b.GetSpeed());
			Assert.Equal(ax, a.transform.position.x);
			Assert.Equal(bx, b.transform.position.x);
		}

		[Fact]
		public void Vehicles_OfEveryType_PostTheirEngineLoopByType()
		{
			Scene s = Started();
			// One entry per type below NumTypes; null means that type posts no event on its
			// object.
			string[] loops = { "Loop_Bike", "Loop_UtilityVehicle", "Loop_UtilityVehicle", "Loop_UtilityVehicle", "Loop_LargeVehicle", "Loop_LargeVehicle", null };
			for (Vehichle.Type t = Vehichle.Type.Type0; t < Vehichle.Type.NumTypes; ++t)
			{
				Vehichle v = s.DeployVehicle(t, 30.0f + 10.0f * (int)t);
				Assert.Equal(t, v.MyType);
				// SingleOrDefault throws if a vehicle posted more than one event, which also fails
				// the test.
				Assert.Equal(loops[(int)t], AkSoundEngine.Posted.Where(e => e.Object == v.gameObject).Select(e => e.Name).SingleOrDefault());
			}
		}

		[Fact]
		public void PlayerCar_WrecksAJeepOnce_AndSmashesAnimalsAndObstacles()
		{
			Scene s = Started();
			Vehichle jeep = s.DeployVehicle(Vehichle.Type.Type1, 14.0f);
			Enemy cow = s.DeployEnemy(18.0f);
			StaticObstacle bin = s.DeployObstacle(StaticObstacle.ID.Bin, 25.0f, 0.0f);
			s.Player.SetPickUpPower(PickUp.Type.Car);
			Transform body = jeep.transform.FindChild("body");
			// The car's colliders meet the jeep one after another from 0.32 s.
			s.Run(0.4f);
			// Exactly one crash and one loop stop, though several colliders meet the jeep, so a
			// wreck is handled once.
			Assert.Equal(1, Host.Posts("VehicleCrash", jeep));
			Assert.Equal(1, Host.Posts("Stop_Loop_UtilityVehicle", jeep));
			Assert.NotEqual(0.0f, Camera.main.transform.position.y);
			Assert.True(jeep.DustParticleObjRootT.FindChild("dust0").GetComponent<ParticleSystem>().isPlaying);
			// At 0.4 s the intact body is still shown; the swap to the wreck parts comes by 0.6 s.
			Assert.True(Shown(body, "base"));
			s.Run(0.2f);
			Assert.False(Shown(body, "base") || Shown(body, "overlay"));
			Assert.True(Shown(body, "base_wreck") && Shown(body, "overlay_wreck"));
			float x = jeep.transform.position.x;
			// The camera ends 30 past the wreck.
			s.Run(1.0f);
			// The wreck stays where it was hit instead of driving on.
			Assert.Equal(x, jeep.transform.position.x);
			Assert.True(jeep.gameObject.activeSelf);
			Assert.False(cow.gameObject.activeSelf);
			Assert.Equal(1, Host.Posts("Garbage_Hoardings_Crash", bin));
			s.Run(1.0f);
			Assert.False(jeep.gameObject.activeSelf);
		}

		[Fact]
		public void Jeep_SetGoingAtARandomSpeed_WreckedIsCleanedFortyBehindTheCamera()
		{
			Scene s = Started();
			s.Player.MakeGhost();
			// Takes an inactive jeep straight from its pool and deploys it by hand instead of
			// through the scene's DeployVehicle.
			Vehichle jeep = PoolManager.Instance.FindInActiveObjectOfType(Vehichle.GetPoolType(Vehichle.Type.Type1)).GetComponent<Vehichle>();
			jeep.transform.position = new Vector3(10.0f, -4.0f);
			jeep.Deploy(4.0f, 7.0f);
			jeep.HandleJetHit();
			s.Run(0.3f);
			Assert.True(Shown(jeep.transform.FindChild("body"), "base_wreck"));
			float x = jeep.transform.position.x;
			// Steps single frames until the camera is 39.8 past the wreck. The wreck must still be
			// active there and gone 0.1 s later, so cleanup falls at about 40.
			while (Camera.main.transform.position.x < x + 39.8f)
				s.Frame();
			Assert.True(jeep.gameObject.activeSelf);
			s.Run(0.1f);
			Assert.False(jeep.gameObject.activeSelf);
		}

		[Fact]
		public void Bike_HitIsKnockedUpOnce_AndCleanedTwoSecondsLater()
		{
			Scene s = Started();
			Vehichle bike = s.DeployVehicle(Vehichle.Type.Type0, 40.0f);
			s.Run(0.2f);
			bike.HandleJetHit();
			// A second hit in the same frame must post neither a second crash nor a second stop.
			bike.HandleJetHit();
			float y = bike.transform.position.y;
			s.Run(0.2f);
			Assert.False(bike.RB.isKinematic);
			Assert.True(bike.transform.position.y > y);
			Assert.Equal(1, Host.Posts("VehicleCrash", bike));
			Assert.Equal(1, Host.Posts("Stop_Loop_Bike", bike));
			// 1.9 s after the hit the bike is still there, and by 2.1 s it is gone, bracketing the
			// two seconds.
			s.Run(1.7f);
			Assert.True(bike.gameObject.activeSelf);
			s.Run(0.2f);
			Assert.False(bike.gameObject.activeSelf);
		}

		[Fact]
		public void AdSpots_ChangeReskinsEveryJeepOfThePool_InitStaticDataForgetsThem()
		{
			Scene s = Started();
			Vehichle.Type type = Vehichle.Type.Type1;
			// One jeep more than the pool starts with, so the pool must grow and the extra jeep
			// must be reached too.
			for (int i = 0; i <= Vehichle.NumInitObjects(type); ++i)
				s.DeployVehicle(type, 30.0f + 5.0f * i);
			Transform jeeps = Pool(Vehichle.GetPoolType(type));
			Assert.Equal(Vehichle.NumInitObjects(type) + 1, jeeps.childCount);
			Sprite ad = new Sprite();
			Vehichle.ChangeBikeAdSpotTexture(ad);
			// After InitStaticData the second sprite must reach no jeep: each still shows ad,
			// including the one added past the initial count.
			Vehichle.InitStaticData();
			Vehichle.ChangeBikeAdSpotTexture(new Sprite());
			foreach (Transform j in jeeps)
				Assert.Same(ad, j.FindChild("adspot").GetComponent<SpriteRenderer>().sprite);
		}

		[Fact]
		public void PoolMaps_GiveEachTypeItsPool_AndNoneOutsideTheTypes()
		{
			// Initial pool sizes by type, ending with 0 for NumTypes itself, which the loop also
			// checks and which maps to the None pool.
			int[] sizes = { 4, 3, 3, 3, 1, 1, 1, 0 };
			for (Vehichle.Type t = Vehichle.Type.Type0; t <= Vehichle.Type.NumTypes; ++t)
			{
				Assert.Equal(t == Vehichle.Type.NumTypes ? "None" : "Vehichle_" + t, Vehichle.GetPoolType(t).ToString());
				Assert.Equal(sizes[(int)t], Vehichle.NumInitObjects(t));
			}
			for (Enemy.Type t = Enemy.Type.Type0; t <= Enemy.Type.None; ++t)
			{
				Assert.Equal(t == Enemy.Type.None ? "None" : "EnemyPool_" + t, Enemy.GetPoolType(t).ToString());
				// Casting the enemy type's number to DynamicObstacle.Type must give the same pool,
				// so the two enums line up value by value up to None.
				Assert.Equal(Enemy.GetPoolType(t), DynamicObstacle.GetPoolTypeId((DynamicObstacle.Type)t));
			}
			foreach (StaticObstacle.ID id in System.Enum.GetValues(typeof(StaticObstacle.ID)))
				Assert.Equal(id == StaticObstacle.ID.Rock ? "Rock" : "SO_" + id, StaticObstacle.GetPoolType(id).ToString());
		}
	}
}
