/*
 * Drives the player through running, flight, pickups, multipliers, the jet, car and head start,
 * hits and the helmet, death and respawn, vehicle roofs, missions and foot dust. Each test gets a
 * started scene, holds or releases the mouse, and steps frames. Checks read the player's position,
 * the active animation object, sound posts and the game's flags. Until steps at most seconds /
 * Scene.Dt frames and then asserts its condition, so a slow result fails instead of looping. Anim
 * relies on AnimId values matching indexes in AnimationObjList.
 */
using System;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;
using A = Player.AnimId;
using PT = PickUp.Type;

namespace Tests
{
	public class PlayerTests
	{
		/// <summary>
		/// Builds the scene, starts the game and runs one frame, so the player is already running
		/// when the test begins.
		/// </summary>
		static Scene Start(string utility = null)
		{
			Scene s = Host.NewScene(utility);
			s.Game.StartGame();
			s.Frame();
			return s;
		}

		static void Until(Scene s, Func<bool> done, float seconds = 10)
		{
			for (int i = 0; i < seconds / Scene.Dt && !done(); ++i)
				s.Frame();
			Assert.True(done());
		}

		/// <summary>
		/// Index of the first active animation object, read as an AnimId; -1 if none is active.
		/// </summary>
		static A Anim(Scene s) => (A)s.Player.AnimationObjList.FindIndex(o => o.activeSelf);
		/// <summary>
		/// True while the current animation's MeshRenderer is off, that is, in the hidden half of a
		/// blink.
		/// </summary>
		static bool Blinks(Scene s) => !s.Player.AnimationObjList[(int)Anim(s)].GetComponent<MeshRenderer>().enabled;
		static bool Posted(string name) => AkSoundEngine.Posted.Exists(e => e.Name == name);
		static float Y(Scene s) => s.Player.transform.position.y;
		static float X(Scene s) => s.Player.transform.position.x;
		/// <summary>
		/// Deploys an iron ball at x = 100, out of reach, only to get a collider to pass to
		/// HandleCollision.
		/// </summary>
		static Collider2D Ball(Scene s) => s.DeployObstacle(StaticObstacle.ID.IronBall, 100, 0).transform.FindChild("ball").GetComponent<Collider2D>();
		static Transform Roof(Vehichle v) => v.transform.FindChild("body").FindChild("roof");

		static float Mission(MissionID id)
		{
			// TryGetValue leaves 0 when the mission has no entry, so "no progress" reads as 0.
			MissionManager.Instance.Progress.TryGetValue(id, out float done);
			return done;
		}

		static Vehichle OnSlowJeepRoof(Scene s)
		{
			// A jeep ahead at 12, deployed slow, lets the player fly 0.6 s, drop and land on its
			// roof.
			Vehichle jeep = s.DeployVehicle(Vehichle.Type.Type1, 12);
			jeep.Deploy(1, 1);
			s.Mouse(true);
			s.Run(0.6f);
			s.Mouse(false);
			Until(s, () => s.Player.TouchingGround());
			// The roof is 1 above the jeep's -4.
			Assert.Equal(-3f, Y(s));
			return jeep;
		}

		[Fact]
		public void Runs_FliesToTheCeiling_FallsBackToTheGround()
		{
			Scene s = Start();
			float x = X(s);
			s.Run(1);
			// Running speed is 4.5 a second, and the game's Distance follows the player's x.
			Assert.Equal(4.5, X(s) - x, 0.01);
			Assert.Equal(X(s), s.Game.Distance, 3);
			s.Mouse(true);
			s.Run(1.5f);
			// MaxY: the camera's 5, less the head-top offset 1.4 and 0.2.
			Assert.Equal(3.4f, Y(s), 3);
			Assert.Equal(A.Fly, Anim(s));
			Assert.True(Posted("Loop_Raju_Fly"));
			Transform shadow = s.Player.PlayerShadowT;
			// In flight the shadow sits 2.2 behind him and shrinks to 0 at the ceiling; on the
			// ground its scale is back to 1.
			Assert.Equal(X(s) - 2.2f, shadow.position.x, 3);
			Assert.Equal(0, shadow.localScale.x, 3);
			s.Mouse(false);
			s.Run(2);
			Assert.Equal(Scene.GroundY, Y(s), 3);
			Assert.Equal(A.Run, Anim(s));
			Assert.Equal(1, shadow.localScale.x, 3);
		}

		[Theory]
		[InlineData("hud")]
		[InlineData("paused")]
		[InlineData("over")]
		public void Flight_IsRefused_OverTheHud_WhilePaused_AfterGameOver(string mistake)
		{
			Scene s = Start();
			s.Mouse(true);
			if (mistake == "hud")
				Input.mousePosition = new Vector3(640, 700); // the top tenth of 720
			s.Game.IsGamePaused = mistake == "paused";
			if (mistake == "over")
				s.Game.NotifyGameOver();
			s.Run(0.5f);
			Assert.Equal(Scene.GroundY, Y(s));
			Assert.Equal(A.Run, Anim(s));
			Assert.False(Posted("Loop_Raju_Fly"));
		}

		[Fact]
		public void Flying_ShowsAVariantWithALaugh_EveryFiveToTenSeconds()
		{
			Scene s = Start();
			s.Mouse(true);
			// The first variant appears between 5 and 10 s of flight with a laugh, and lasts less
			// than 1.1 s.
			Until(s, () => Anim(s) >= A.FlyExcited && Anim(s) <= A.FlyWaving, 10.5f);
			Assert.InRange(Time.time, 5, 10.1);
			Assert.True(Posted("RajuLaugh"));
			s.Run(1.1f);
			Assert.Equal(A.Fly, Anim(s));
		}

		[Fact]
		public void Coin_WithinRadiusPlusPoint4_IsTakenByThePlayer_OneAwayIsLeft()
		{
			Scene s = Start();
			// The player's upper circle (radius 0.4) runs at GroundY + 1.3.
			Coin near = s.AddCoin(3, Scene.GroundY + 2.0f), far = s.AddCoin(5, Scene.GroundY + 2.3f);
			// The count goes up by the coin's value, 3, not by one.
			near.CoinValue = 3;
			s.Run(1.5f);
			Assert.False(near.gameObject.activeSelf);
			Assert.True(far.gameObject.activeSelf);
			Assert.Equal(3, s.Game.Coins);
			Assert.Contains(AkSoundEngine.Posted, e => e.Name == "Pickupcoin" && e.Object == s.Player.gameObject);
		}

		[Theory]
		[InlineData(PT.Jet)]
		[InlineData(PT.Car)]
		public void Coin_OneAway_IsTakenUnderJetOrCar(PT vehicle)
		{
			Scene s = Start();
			s.Player.SetPickUpPower(vehicle);
			// The same 1.0 gap as far above, now reached within 0.6 s.
			Coin far = s.AddCoin(8, Scene.GroundY + 2.3f);
			s.Run(0.6f);
			Assert.False(far.gameObject.activeSelf);
			Assert.Equal(1, s.Game.Coins);
		}

		[Fact]
		public void Ghost_TakesNoCoin_AndIsNotHit()
		{
			Scene s = Start();
			s.Player.MakeGhost();
			Coin coin = s.AddCoin(2, Scene.GroundY + 2.0f);
			// The ghost runs past the coin at 2 and the ball at 4 with nothing taken or hit.
			s.DeployObstacle(StaticObstacle.ID.IronBall, 4, Scene.GroundY + 1);
			// Past the coin, and before the dog, 2 behind, reaches it.
			s.Run(0.6f);
			Assert.True(coin.gameObject.activeSelf);
			s.Run(0.6f);
			Assert.False(s.Game.IsPlayerKnockedOut);
			Assert.Equal(A.Run, Anim(s));
		}

		[Fact]
		public void Multipliers_CancelEachOther_ARepeatRestartsTheTimer()
		{
			Scene s = Start();
			s.Player.SetPickUpPower(PT.ThreeX);
			s.Player.SetPickUpPower(PT.GenerickPickUpStart);
			s.Run(1);
			s.Player.SetPickUpPower(PT.TwoX);
			s.Run(1);
			s.Player.SetPickUpPower(PT.TwoX);
			s.Run(3.5f);
			// The ended list records each multiplier as it ends, in order. The TwoX set again at 2
			// s restarts its timer, so its own end comes only between 5.5 and 6.1 s.
			Assert.Equal(new[] { PT.TwoX, PT.ThreeX, PT.ThreeX, PT.GenerickPickUpStart }, s.Game.EndedPowerUps);
			s.Run(0.6f);
			Assert.Equal(PT.TwoX, s.Game.EndedPowerUps.Last());
		}

		[Fact]
		public void Jet_FliesOneLowerAtTwiceMaxSpeed_ThenTheDogReturnsAndHeBlinks()
		{
			Scene s = Start();
			s.Player.SetPickUpPower(PT.Jet);
			Assert.Equal(A.Jet, Anim(s));
			Assert.True(s.Player.JetShadowT.gameObject.activeSelf);
			Assert.False(s.Player.PlayerShadowT.gameObject.activeSelf);
			Assert.False(s.Dog.gameObject.activeSelf);
			s.Mouse(true);
			s.Run(2);
			float x = X(s);
			s.Run(1);
			// 21.6 a second is twice the maximum speed of 10.8. The height 2.4 is one below the
			// flight ceiling of 3.4.
			Assert.Equal(21.6, X(s) - x, 0.01);
			Assert.Equal(2.4, Y(s), 0.001);
			// The jet ends just after 3 s. Flight goes on, the dog comes back 2 behind, and he
			// blinks.
			Until(s, () => !s.Player.IsJetPowerOn, 1.1f);
			Assert.Equal(PT.Jet, s.Game.EndedPowerUps.Single());
			Assert.Equal(A.Fly, Anim(s));
			Assert.True(s.Player.PlayerShadowT.gameObject.activeSelf);
			Assert.True(s.Dog.gameObject.activeSelf);
			Assert.Equal(X(s) - 2, s.Dog.transform.position.x, 0.5);
			Assert.True(Blinks(s));
		}

		[Fact]
		public void Car_GroundsHimAndBlocksFlight_ThenRunAndBlink()
		{
			Scene s = Start();
			s.Mouse(true);
			s.Run(0.5f);
			s.Player.SetPickUpPower(PT.Car);
			Assert.Equal(A.Car, Anim(s));
			Assert.False(s.Dog.gameObject.activeSelf);
			s.Run(1);
			// The car pulls him down and holds him on the ground even with the mouse down.
			Assert.Equal(Scene.GroundY, Y(s));
			s.Mouse(false);
			Until(s, () => !s.Player.IsCarPowerOn, 3.1f);
			Assert.Equal(PT.Car, s.Game.EndedPowerUps.Single());
			Assert.Equal(A.Run, Anim(s));
			Assert.True(s.Dog.gameObject.activeSelf);
			Assert.True(Blinks(s));
			s.Mouse(true);
			s.Run(0.2f);
			// Once the car ends, flight works again.
			Assert.True(Y(s) > Scene.GroundY);
		}

		[Fact]
		public void HeadStart_SixTimesMaxSpeed_ThenRunBlinkAndTheDogHalfASecondLater()
		{
			Scene s = Start();
			s.Player.SetHeadStart(true);
			Assert.Equal(A.HeadStart, Anim(s));
			Assert.False(s.Dog.gameObject.activeSelf);
			Assert.True(s.Game.IsHeadStartOn);
			float x = X(s);
			s.Run(1);
			// 64.8 a second is six times the maximum speed of 10.8.
			Assert.Equal(64.8, X(s) - x, 0.01);
			s.Player.SetHeadStart(false);
			Assert.Equal(A.Run, Anim(s));
			Assert.False(s.Game.IsHeadStartOn);
			Assert.True(Blinks(s));
			float dogX = s.Dog.transform.position.x;
			s.Run(0.4f);
			// The dog stays put for 0.4 s after the head start ends, then is back 2 behind by 0.6
			// s.
			Assert.Equal(dogX, s.Dog.transform.position.x);
			s.Run(0.2f);
			Assert.Equal(X(s) - 2, s.Dog.transform.position.x, 0.1);
		}

		[Fact]
		public void Hit_HurtsInTheAir_HeFallsAndDies_ThenGameOver()
		{
			Scene s = Start();
			s.Mouse(true);
			StaticObstacle ball = s.DeployObstacle(StaticObstacle.ID.IronBall, 8, 4);
			Until(s, () => s.Game.IsPlayerKnockedOut);
			Assert.Equal(A.Hurt, Anim(s));
			Assert.Equal("IronBall(Clone)", s.Player.LastColliderName);
			Assert.True(Posted("Rajucollision"));
			Assert.Equal("bark", s.Dog.GetComponent<SkeletonAnimation>().AnimationName);
			Vector3 at = s.Player.transform.position;
			s.Run(0.9f);
			// Hurt, he hangs still for at least 0.9 s and only starts falling by 1.2 s.
			Assert.Equal(at, s.Player.transform.position);
			Assert.True(ball.gameObject.activeSelf);
			s.Run(0.3f);
			Assert.Equal(A.HurtFall, Anim(s));
			Assert.True(Y(s) < at.y);
			Until(s, () => Anim(s) == A.Die, 3);
			// Dying does not end the game at once; IsGameOver comes within 1.1 s after the die
			// animation shows.
			Assert.False(s.Game.IsGameOver);
			s.Run(1.1f);
			Assert.True(s.Game.IsGameOver);
		}

		[Fact]
		public void Helmet_TakesOneHit_TheObstacleBreaks_ThenHitsHurt()
		{
			Scene s = Start("Helmet");
			Spine.Skeleton skel = s.Player.AnimationObjList[0].GetComponent<SkeletonAnimation>().skeleton;
			// The helmet shows as the skeleton's skin. The hit that breaks the board removes it
			// without a knockout, and he blinks.
			Assert.Equal("helmet", skel.Skin);
			StaticObstacle board = s.DeployObstacle(StaticObstacle.ID.DistanceBoard, 6, 0);
			Until(s, () => Posted("Garbage_Hoardings_Crash"), 2);
			Assert.False(s.Game.IsPlayerKnockedOut);
			Assert.Equal("default", skel.Skin);
			Assert.True(board.transform.FindChild("board_broken").gameObject.activeSelf);
			Assert.True(Blinks(s));
			s.Run(5);
			// After the blinking, the next hit knocks him out.
			s.Player.HandleCollision(Ball(s));
			Assert.True(s.Game.IsPlayerKnockedOut);
		}

		[Fact]
		public void HeadStart_BoardVehicleAndAnimalTakeTheHit_TheBoardCounts()
		{
			Scene s = Start();
			s.Player.SetHeadStart(true);
			s.DeployObstacle(StaticObstacle.ID.DistanceBoard, 15, 0);
			Enemy cow = s.DeployEnemy(25);
			s.DeployVehicle(Vehichle.Type.Type1, 40);
			// At 64.8 a second he covers about 45 in 0.7 s, passing the board at 15, the cow at 25
			// and the jeep at 40. Only the board counts toward the billboard mission.
			s.Run(0.7f);
			Assert.False(s.Game.IsPlayerKnockedOut);
			Assert.True(Posted("Garbage_Hoardings_Crash"));
			Assert.Equal(1, Mission(MissionID.CollideWithXBillBoards));
			Assert.False(cow.gameObject.activeSelf);
			Assert.True(Posted("VehicleCrash"));
		}

		[Fact]
		public void UnderJet_EnemiesAreSentAway_BeetlesDisabled()
		{
			Scene s = Start();
			s.Player.SetPickUpPower(PT.Jet);
			Enemy cow = s.DeployEnemy(10), beetle = s.DeployEnemy(14, Enemy.Type.Type3);
			s.Run(0.6f);
			// Under the jet a cow is moved to x = -100 with a break sound, while a Type3 enemy is
			// deactivated.
			Assert.Equal(-100, cow.transform.position.x);
			Assert.True(Posted("ObstacleBreak"));
			Assert.False(beetle.gameObject.activeSelf);
			Assert.False(s.Game.IsPlayerKnockedOut);
		}

		[Fact]
		public void Respawn_AfterDeath_RunsAgain_ImmuneWhileBlinking()
		{
			Scene s = Start();
			Collider2D ball = Ball(s);
			s.Player.HandleCollision(ball);
			Until(s, () => s.Game.IsGameOver);
			s.Player.ReSpawn();
			Assert.Equal(A.ReSpawn, Anim(s));
			Assert.True(Posted("Whooshes"));
			// Respawning raises the saved lifetime count from 0, since NewScene cleared saved
			// data.
			Assert.Equal(1, PlayerPrefs.GetInt("LifetimeRespawnCount"));
			Until(s, () => !s.Game.IsGameOver, 1.1f);
			Assert.False(s.Game.IsPlayerKnockedOut);
			Assert.Equal(A.Run, Anim(s));
			// 3.9 s into the 4.8 s immunity a hit is ignored; 1 s later it knocks him out.
			s.Run(3.9f);
			Assert.Equal(X(s) - 2, s.Dog.transform.position.x, 0.5);
			s.Player.HandleCollision(ball);
			Assert.False(s.Game.IsPlayerKnockedOut);
			// 80 waits of 0.05 s take three 0.02 s frames each: 4.8 s.
			s.Run(1);
			s.Player.HandleCollision(ball);
			Assert.True(s.Game.IsPlayerKnockedOut);
		}

		[Fact]
		public void Platform_HeRunsOnTheRoof_OffItsEndHeFallsToTheFloor()
		{
			Scene s = Start();
			Transform jeep = OnSlowJeepRoof(s).transform;
			Assert.Equal(A.Run, Anim(s));
			s.Run(0.3f);
			Assert.Equal(-3f, Y(s));
			Until(s, () => Y(s) < -3f, 1);
			// The feet (half width 0.4) just past the roof's half width 1.8, at 5.5 a second.
			Assert.InRange(X(s) - jeep.position.x, 2.2, 2.45);
			s.Run(1);
			Assert.Equal(Scene.GroundY, Y(s));
		}

		[Fact]
		public void Platform_LeftATenthAfterTheLastStay_NotBoardedWhileRunning()
		{
			Scene s = Start();
			Collider2D roof = Roof(s.DeployVehicle(Vehichle.Type.Type1, 60)).GetComponent<Collider2D>();
			// A roof touched while running on the ground does not lift him onto it.
			s.Player.gameObject.SendMessage("OnTriggerEnter2D", roof);
			Assert.Equal(Scene.GroundY, Y(s));
			s.Mouse(true);
			s.Run(0.5f);
			s.Mouse(false);
			s.Player.gameObject.SendMessage("OnTriggerEnter2D", roof);
			Assert.Equal(-3f, Y(s));
			// No stay message follows the enter, so he keeps the roof for one tenth: still at -3
			// after 0.06 s, falling by 0.12 s.
			s.Run(0.06f);
			Assert.Equal(-3f, Y(s));
			s.Run(0.06f);
			Assert.True(Y(s) < -3f);
		}

		[Fact]
		public void DyingOnAPlatform_ParentsTheBodyToIt_AndHaltsTheVehicle()
		{
			Scene s = Start();
			Vehichle jeep = OnSlowJeepRoof(s);
			s.Player.HandleCollision(Ball(s));
			Until(s, () => Anim(s) == A.Die, 1.1f);
			// Dying on the roof parents his body to the roof, and the jeep stops within 1.1 s.
			Assert.Same(Roof(jeep), s.Player.transform.parent);
			s.Run(1.1f);
			Assert.Equal(0, jeep.GetSpeed());
		}

		[Theory]
		[InlineData(null, 1)]
		[InlineData("jet", 0)]
		[InlineData("hurt", 0)]
		public void SpiderSneak_CountsOnlyOnFootAndMoving(string state, int counted)
		{
			Scene s = Start();
			if (state == "jet")
				s.Player.SetPickUpPower(PT.Jet);
			if (state == "hurt")
				s.Player.HandleCollision(Ball(s));
			// Counts only when he is on foot and moving: not under the jet, not hurt.
			s.Player.NotifySpiderSneak();
			Assert.Equal(counted, Mission(MissionID.Sneak3Spiders));
		}

		[Fact]
		public void FootDust_EveryHalfSecondWhileRunning_NoneInFlight()
		{
			Scene s = Start();
			Transform pool = PoolManager.Instance.Pools.Find(p => p.Type == ObjectPool.PoolType.FragmentSmoke).transform;
			Vector3[] Dust() => pool.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.position).ToArray();
			// The first dust puff appears 0.5 ahead of his feet, 0.1 above the ground, at z -0.1.
			Assert.Equal(new Vector3(X(s) + 0.5f, Scene.GroundY + 0.1f, -0.1f), Dust().Single());
			s.Run(0.5f);
			// Half a second at 4.5 a second.
			Assert.Equal(2.25, Dust()[1].x - Dust()[0].x, 0.1);
			s.Mouse(true);
			s.Run(1);
			Assert.Empty(Dust());
		}
	}
}
