/*
 * Exercises obstacles, their jet-hit breakage, rocks, wood-plank joints, the parallax background,
 * the FPS readout, trail smoke and light fading, each against a fresh scene from Host.NewScene.
 * Tests advance time with Run and Frame and read results from transforms, physics bodies and the
 * sound posts counted by Host.Posts. Several tests clean an obstacle and deploy the same ID again.
 * Assert.Same then shows the pooled object comes back, and the following asserts check that it was
 * reset.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ID = StaticObstacle.ID;

namespace Tests
{
	public class ObstacleAndBackgroundTests
	{
		/// <summary>
		/// Grants the Helmet utility through saved data when asked, and starts the game unless
		/// start is false. Tests of rocks, colours, smoke and fading pass start: false.
		/// </summary>
		static Scene New(bool start = true, bool helmet = false)
		{
			Scene s = Host.NewScene(helmet ? "Helmet" : null);
			if (start)
				s.Game.StartGame();
			return s;
		}


		/// <summary>
		/// Copies the direct children into an array once, so later checks still reach them after
		/// they deactivate.
		/// </summary>
		static Transform[] Kids(Component c) => c.transform.Cast<Transform>().ToArray();
		/// <summary>
		/// Gives x relative to the camera, so scrolling is measured on screen: a layer that goes
		/// back 1 a second loses 1 here each second, whatever the camera does.
		/// </summary>
		static float OnScreen(Transform t) => t.position.x - Camera.main.transform.position.x;

		[Fact]
		public void Deploy_DownSitsOnTheBottom_WarnsButNotForRocks_CleansOffScreen()
		{
			Scene s = New();
			// Starting at 0 shows that the call writes top, rather than the value being left over.
			float top = 0.0f;
			Transform bin = StaticObstacle.DeployObstacle(-10.0f, 3.0f, ID.Bin, ref top).transform;
			// The screen bottom -5 plus 0.3.
			Assert.Equal(-4.7f, bin.position.y, 3);
			Assert.Equal(bin.position.y, top, 3);
			Transform wood = StaticObstacle.DeployObstacle(-10.0f, 3.0f, ID.SlantDownWood, ref top).transform;
			Assert.Equal(9999.0f, top);
			// Reset so that the rock's 9999 is shown to come from its own deploy and not from the
			// wood's.
			top = 0.0f;
			StaticObstacle.DeployObstacle(-10.0f, 3.0f, ID.Rock, ref top);
			Assert.Equal(9999.0f, top);
			Assert.Equal(new[] { bin, wood }, s.Game.WarningTargets);
			// Cleaned once the camera passes x = 10, 20 ahead of the bin.
			s.Run(1.0f);
			Assert.True(bin.gameObject.activeSelf);
			s.Run(1.0f);
			Assert.False(bin.gameObject.activeSelf);
		}

		[Fact]
		public void Deploy_BeamRefreshesJointsAndDropsRocksOnScreen_WreckBallSwings()
		{
			Scene s = New();
			GameObject beam = s.DeployObstacle(ID.SlantUpBeam, 20.0f, 0.0f).gameObject;
			HingeJoint2D hj = beam.transform.FindChild("beam").GetComponent<HingeJoint2D>();
			// Scrambles both anchors before cleaning, so the asserts after redeploy prove that
			// deploying sets them again: (0, 2.52) and (0, -0.6).
			hj.anchor = hj.connectedAnchor = Vector2.one;
			beam.GetComponent<ObjectCleaner>().Clean();
			Assert.Same(beam, s.DeployObstacle(ID.SlantUpBeam, 20.0f, 0.0f).gameObject);
			Assert.Equal(new Vector2(0.0f, 2.52f), hj.anchor);
			Assert.Equal(new Vector2(0.0f, -0.6f), hj.connectedAnchor);
			// The beam comes on screen at about 1.4 s; then a rock every 0.5 s.
			s.Run(1.2f);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<Rock>());
			s.Run(1.3f);
			// First rock at about 1.4 s, then about 1.9 and 2.4 s: none by 1.2 s and three by 2.5
			// s.
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<Rock>().Length);

			StaticObstacle ball = s.DeployObstacle(ID.WreckBall, 30.0f, 2.0f);
			// The ball's body starts 1 right and 1 up from the deploy point: (30, 2) gives (31,
			// 3).
			Assert.Equal(new Vector3(31.0f, 3.0f, 0.0f), ball.RB.transform.position);
			Assert.Equal(1, Host.Posts("Loop_pulleydanglin", ball));
		}

		[Fact]
		public void JetHit_HelmetRunIntoBin_CrashKnocksFansCleansOnce_RedeployResets()
		{
			Scene s = New(helmet: true);
			StaticObstacle bin = s.DeployObstacle(ID.Bin, 8.0f, 0.0f);
			const string crash = "Garbage_Hoardings_Crash";
			// Up to 150 frames of 0.02 s, that is 3 s, for the helmeted player to run into the bin
			// at 8.
			for (int i = 0; i < 150 && Host.Posts(crash, bin) == 0; ++i)
				s.Frame();
			Rigidbody2D body = bin.RB;
			Assert.False(body.isKinematic);
			// The crash frees the bin's body and throws it forward at 30.
			Assert.Equal(30.0f, body.velocity.x, 3);
			Transform[] fragments = Kids(bin.FragmentGroupT);
			for (int i = 0; i < fragments.Length; ++i)
			{
				Vector2 v = fragments[i].GetComponent<Rigidbody2D>().velocity;
				Assert.True(fragments[i].gameObject.activeSelf);
				Assert.InRange(v.magnitude, 10.0f, 30.0f);
				// Three fragments over -45..45 degrees.
				Assert.Equal(-45.0 + 30.0 * i, Math.Atan2(v.y, v.x) * 180.0 / Math.PI, 2);
			}
			// A second hit on a broken bin posts no second crash sound.
			bin.HandleJetHit(body.gameObject);
			Assert.Equal(1, Host.Posts(crash, bin));
			// The bin is cleaned between 1.9 and 2.1 s after breaking.
			s.Run(1.9f);
			Assert.True(bin.gameObject.activeSelf);
			s.Run(0.2f);
			Assert.False(bin.gameObject.activeSelf);

			// Redeploying hides the fragments, makes the body kinematic again and puts it back at
			// local (0, 0.5, 0), so a new hit crashes and posts again.
			Assert.Same(bin, s.DeployObstacle(ID.Bin, 40.0f, 0.0f));
			Assert.All(fragments, f => Assert.False(f.gameObject.activeSelf));
			Assert.True(body.isKinematic);
			Assert.Equal(new Vector3(0.0f, 0.5f, 0.0f), body.transform.localPosition);
			bin.HandleJetHit(body.gameObject);
			Assert.Equal(2, Host.Posts(crash, bin));
		}

		[Fact]
		public void JetHit_IronBallWithoutBody_BreaksWithoutThrowing()
		{
			Scene s = New(helmet: true);
			StaticObstacle ball = s.DeployObstacle(ID.IronBall, 8.0f, -4.2f);
			// He meets it at 1.6 s; reading BodyT unchecked there throws.
			s.Run(2.0f);
			// Confirms that the player ran into the ball, not only that a direct call broke it.
			Assert.Equal("IronBall(Clone)", s.Player.LastColliderName);
			Assert.False(ball.gameObject.activeSelf);
			// Every fragment is thrown forward faster than 5.
			Assert.All(Kids(ball.FragmentGroupT), f => Assert.True(f.GetComponent<Rigidbody2D>().velocity.x > 5.0f));
		}

		[Theory]
		[InlineData(ID.WreckBall, "crane")]
		[InlineData(ID.SlantUpBeam, "beam")]
		public void JetHit_HangingBody_FreesTheLinkAndTellsTheHangingBeam(ID id, string part)
		{
			Scene s = New();
			// For the wreck ball the hit body is "crane", for the slanted beam it is "beam". Both
			// hang from a child named "link".
			StaticObstacle so = s.DeployObstacle(id, 20.0f, 2.0f);
			GameObject link = so.transform.FindChild("link").gameObject;
			Transform body = so.transform.FindChild(part);
			float y = body.position.y;
			// The hit turns off the link's hinge, records the link as the HangingBeam's
			// BrokenObject and posts PulleyCrash. The body then drops more than 1 within 0.5 s.
			so.HandleJetHit(body.gameObject);
			Assert.False(link.GetComponent<HingeJoint2D>().enabled);
			Assert.Same(link, so.GetComponent<HangingBeam>().BrokenObject);
			Assert.Equal(1, Host.Posts("PulleyCrash", so));
			s.Run(0.5f);
			Assert.True(body.position.y < y - 1.0f);

			// The next break, through the link itself, destroys the piece that broke off before.
			so.GetComponent<ObjectCleaner>().Clean();
			s.DeployObstacle(id, 20.0f, 2.0f).HandleJetHit(link);
			// Unity's == reports a destroyed object as null, so this shows the old link was
			// destroyed.
			Assert.True(link == null);
			Assert.Same(so.transform.FindChild("hook").gameObject, so.GetComponent<HangingBeam>().BrokenObject);
		}

		[Theory]
		[InlineData(ID.TrafficCone, "PlasticoneCrash")]
		[InlineData(ID.Reel, "BarrelCrash")]
		public void JetHit_CrashSoundByID_ConeIsKnockedAway_ReelHides(ID id, string crash)
		{
			Scene s = New();
			StaticObstacle so = s.DeployObstacle(id, 20.0f, 0.0f);
			// The cone's body turns dynamic and stays visible. The reel's body stays kinematic and
			// its sprite is hidden.
			so.HandleJetHit(so.RB.gameObject);
			Assert.Equal(1, Host.Posts(crash, so));
			Assert.Equal(id == ID.TrafficCone, !so.RB.isKinematic);
			Assert.Equal(id == ID.TrafficCone, so.RB.GetComponent<SpriteRenderer>().enabled);
			s.Run(2.1f);
			// After 2.1 s the knocked cone's obstacle has been cleaned; the reel's is still
			// active.
			Assert.Equal(id == ID.Reel, so.gameObject.activeSelf);
		}

		[Fact]
		public void JetHit_BoardBreaks_TrafficLightFalls()
		{
			Scene s = New();
			StaticObstacle board = s.DeployObstacle(ID.DistanceBoard, 20.0f, 0.0f);
			GameObject whole = board.transform.FindChild("board").gameObject, broken = board.transform.FindChild("board_broken").gameObject;
			// Breaking hides the whole board and shows the broken one. Redeploying after a clean
			// swaps them back.
			board.HandleJetHit(whole);
			Assert.True(!whole.activeSelf && broken.activeSelf);
			Assert.Equal(1, Host.Posts("Garbage_Hoardings_Crash", board));
			board.GetComponent<ObjectCleaner>().Clean();
			s.DeployObstacle(ID.DistanceBoard, 20.0f, 0.0f);
			Assert.True(whole.activeSelf && !broken.activeSelf);

			StaticObstacle light = s.DeployObstacle(ID.TrafficLight, 20.0f, 0.0f);
			// The light's own body is knocked forward at 30, while the TrafficLight's MainRB stays
			// kinematic.
			light.HandleJetHit(light.RB.gameObject);
			Assert.False(light.RB.isKinematic);
			Assert.Equal(30.0f, light.RB.velocity.x, 3);
			Assert.True(light.GetComponent<TrafficLight>().MainRB.isKinematic);
		}

		[Fact]
		public void Rock_VisibleTrigger_RollsOnTheBeam_LandsBlinksEightTimes_IsCleaned()
		{
			// No game start: the beam at 8 is already on screen and drops its rock at once.
			Scene s = New(start: false);
			s.DeployObstacle(ID.SlantUpBeam, 8.0f, 0.0f);
			Rock rock = UnityEngine.Object.FindObjectsOfType<Rock>().Single();
			SpriteRenderer sr = rock.GetComponent<SpriteRenderer>();
			// The rock starts as a visible trigger.
			Assert.True(rock.GetComponent<Collider2D>().isTrigger && sr.enabled);
			int blinks = 0;
			// Counts visible-to-hidden switches over at most 200 frames, until the rock
			// deactivates. Exactly 8 must occur before it is cleaned.
			for (int i = 0; i < 200 && rock.gameObject.activeSelf; ++i)
			{
				bool shown = sr.enabled;
				s.Frame();
				if (shown && !sr.enabled)
					++blinks;
			}
			Assert.False(rock.gameObject.activeSelf);
			Assert.Equal(8, blinks);
			// The first three sounds on the rock, in order: the roll loop starts, stops, and the
			// fall plays.
			string[] sounds = AkSoundEngine.Posted.Where(e => e.Object == rock.gameObject).Select(e => e.Name).Take(3).ToArray();
			Assert.Equal(new[] { "Loop_MetalBallRoll", "Stop_Loop_MetalBallRoll", "RockFall" }, sounds);
		}

		[Theory]
		[InlineData(-0.1f, 1, 0.0f)]
		[InlineData(0.4f, 1, 0.2f)]
		[InlineData(-0.1f, 2, -0.05f)]
		public void WoodPlank_AnchorsFromMidTop_SnapsOnlyALoneNearCentreJoint(float x, int joints, float anchorX)
		{
			New(start: false);
			GameObject plank = new GameObject("plank"), link = new GameObject("link");
			// Distances are in the plank's scale: 0.1 away is 0.05.
			plank.transform.localScale = new Vector3(2.0f, 1.0f, 1.0f);
			// The plank needs a MidTop child; it is left at the plank's origin.
			new GameObject("MidTop").transform.parent = plank.transform;
			Rigidbody2D rb = link.AddComponent<Rigidbody2D>();
			WoodPlank wp = plank.AddComponent<WoodPlank>();
			// Adding the same joint twice gives the two-joint case.
			for (int i = 0; i < joints; ++i)
				wp.AddHingeJoint(new Vector3(x, 0.0f), link, false);
			wp.Process();
			HingeJoint2D hj = plank.GetComponent<HingeJoint2D>();
			Assert.Equal(anchorX, hj.anchor.x, 4);
			Assert.Equal(0.3f, hj.anchor.y);
			Assert.Equal(new Vector2(0.0f, 0.2f), hj.connectedAnchor);
			Assert.Same(rb, hj.connectedBody);
		}

		[Fact]
		public void Parallax_BuildsLayersThatScrollBackSlowerThanTheRoad_Wraps_HidesOnTheBeach_Freezes()
		{
			Scene s = New();
			// One frame lets the parallax build its layers: the city at y -0.25, then the hills at
			// 1.35.
			s.Frame();
			ParallaxLayer city = s.Parallax.Layers[0], hills = s.Parallax.Layers[1];
			Assert.Equal(2, s.Parallax.Layers.Count);
			Assert.Equal(new[] { -0.25f, 1.35f }, new[] { city.transform.position.y, hills.transform.position.y });
			Transform[] segs = Kids(city);
			Assert.Equal(6, segs.Length);
			// Each of the six city segments starts with its cloud hidden.
			Assert.All(segs, t => Assert.False(t.FindChild("img_cloud").gameObject.activeSelf));

			s.Run(5.0f);
			float[] xs = segs.Select(t => t.position.x).OrderBy(x => x).ToArray();
			// After 5 s no segment has fallen more than 16 behind the camera, because passed
			// segments are moved to the front.
			Assert.True(xs[0] >= Camera.main.transform.position.x - 16.0f);
			// Laid 8 - 0.1 apart; a wrapped one 8 - 0.015 after the front one.
			for (int i = 1; i < xs.Length; ++i)
				Assert.InRange(xs[i] - xs[i - 1], 7.89f, 7.99f);

			// On screen the layers go back 0.5 and 1.0 a second, the road 4.5.
			Transform front = Kids(hills).OrderBy(t => t.position.x).Last();
			float x0 = OnScreen(front);
			s.Run(1.0f);
			Assert.Equal(x0 - 1.0f, OnScreen(front), 3);
			x0 = OnScreen(front);
			// Frozen, the layer keeps its screen position; unfrozen, it goes back 0.5 in the next
			// 0.5 s.
			hills.Freeze();
			s.Run(0.5f);
			Assert.Equal(x0, OnScreen(front), 3);
			hills.UnFreeze();
			s.Run(0.5f);
			Assert.Equal(x0 - 0.5f, OnScreen(front), 3);

			// A city segment wraps every 16 s on screen.
			s.Parallax.IsBeachOn = true;
			// At 0.5 a second, 8 apart, a wrap comes every 16 s, so 96 s is six wraps, one per
			// segment. With the beach on, each city segment is hidden as it wraps; the hills stay
			// shown.
			s.Run(96.0f);
			Assert.All(segs, t => Assert.False(t.gameObject.activeSelf));
			Assert.All(Kids(hills), t => Assert.True(t.gameObject.activeSelf));
		}

		[Fact]
		public void Parallax_ColoursStepEvery20s_LampsGoOffAndComeBackAtStep5_AdSpotsTakeTheSprite()
		{
			Scene s = New(start: false);
			// Each colour step lasts 20 s. At 10.02 s red is halfway through its first step: 1.0
			// to 0.4 gives 0.7.
			s.Run(10.02f);
			SpriteRenderer[] imgs = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "img").ToArray();
			// Halfway from 1.0 to 0.4 (red), then a fifth from 0.4 to 0.1.
			Assert.All(imgs, r => Assert.Equal(0.7f, r.color.r, 2));
			Assert.All(UnityEngine.Object.FindObjectsOfType<StreetLamp>(), l => Assert.True(l.GetComponent<SpriteRenderer>().enabled));
			s.Run(14.0f);
			// At 24.02 s, 4 of 20 s into step 2: 0.4 - 0.2 × 0.3 = 0.34. The lamps are off by
			// then.
			Assert.All(imgs, r => Assert.Equal(0.34f, r.color.r, 2));
			Assert.All(UnityEngine.Object.FindObjectsOfType<StreetLamp>(), l => Assert.False(l.GetComponent<SpriteRenderer>().enabled));
			// Step 5 starts at 100 s: lamps on, the lights fade in over 3 s.
			s.Run(79.5f);
			Assert.All(UnityEngine.Object.FindObjectsOfType<StreetLamp>(), l => Assert.True(l.GetComponent<SpriteRenderer>().enabled));
			Assert.All(UnityEngine.Object.FindObjectsOfType<LightFader>(), f => Assert.InRange(f.GetComponent<SpriteRenderer>().color.a, 0.95f, 1.0f));

			Sprite ad = new Sprite();
			ParallaxLayer city = s.Parallax.Layers[0];
			// Every city segment's "adspot" child takes the given sprite.
			city.SetAdSpotSprites(ad);
			Assert.All(Kids(city), t => Assert.Same(ad, t.FindChild("adspot").GetComponent<SpriteRenderer>().sprite));
		}

		[Fact]
		public void Fps_ShowsTheFrameRate_AtTheCameraLowerRight()
		{
			Scene s = New();
			// 2.5 s of 0.02 s frames is 50 a second; 49..51 allows for rounding.
			s.Run(2.5f);
			Assert.StartsWith("FPS : ", s.FpsText.text);
			// 0.02 s frames.
			Assert.InRange(int.Parse(s.FpsText.text.Substring(6)), 49, 51);
			Vector3 p = s.FpsText.transform.position;
			// Half the view width at half-height 5 and 1280 × 720 is 5 × 1280 / 720 ≈ 8.89. The
			// text sits 0.5 inside the right edge and at -4.5, 0.5 above the bottom.
			Assert.Equal(Camera.main.transform.position.x + 5.0f * 1280 / 720 - 0.5f, p.x, 3);
			Assert.Equal(-4.5f, p.y, 3);
		}

		[Theory]
		[InlineData(true, 0.44f, 0.56f)]
		[InlineData(false, 0.12f, 0.22f)]
		public void TrailSmoke_ShrinksAndGoesBackToItsPool(bool footDust, float alive, float gone)
		{
			Scene s = New(start: false);
			// Takes an inactive pooled smoke; deactivating returns it to the pool.
			TrailSmoke smoke = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.TrailSmoke).GetComponent<TrailSmoke>();
			Vector3 at = new Vector3(3.0f, 1.0f);
			smoke.Deploy(at, 0.4f, footDust);
			// Foot dust: 0.4 shrinking 0.8 a second; else 0.4-0.6 near it, shrinking 3 a second.
			Assert.InRange((smoke.transform.position - at).magnitude, 0.0f, footDust ? 0.0f : 0.2f);
			Assert.InRange(smoke.transform.localScale.x, 0.4f, footDust ? 0.4f : 0.6f);
			s.Run(alive);
			Assert.True(smoke.gameObject.activeSelf);
			s.Run(gone - alive);
			Assert.False(smoke.gameObject.activeSelf);
		}

		[Fact]
		public void LightFader_FadesAlphaOnly()
		{
			Scene s = New(start: false);
			// After the parallax's own 3 s fade.
			s.Run(3.1f);
			LightFader fader = UnityEngine.Object.FindObjectsOfType<LightFader>()[0];
			SpriteRenderer sr = fader.GetComponent<SpriteRenderer>();
			Assert.Equal(0.0f, sr.color.a);
			// The fader reaches 0.5 halfway through 1 s and about 1 by the end. Red stays 1, so
			// only alpha changes.
			fader.StartCoroutine(fader.FadeInTo(1.0f, 1.0f));
			s.Run(0.5f);
			Assert.Equal(0.5f, sr.color.a, 1);
			s.Run(1.0f);
			Assert.InRange(sr.color.a, 0.95f, 1.0f);
			Assert.Equal(1.0f, sr.color.r);
		}
	}
}
