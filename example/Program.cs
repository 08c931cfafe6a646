/*
 * Runs 40 s of game time in the scene that Scene builds, then prints a summary. Each pass of the
 * loop first applies the script: the game starts at 0.5 s, the mouse is held in fixed spans, a jet
 * is given once, and a respawn is asked one second after game over. It then runs one frame and
 * compares each watched value with the copy kept from the last frame. Only changes are printed, so
 * the log shows what the scripts did.
 */
using System;
using System.Collections.Generic;
using SydaTec;
using UnityEngine;

/// <summary>
/// The start: builds the scene, lays out a short stretch of road, and runs 40 s of game time with a
/// scripted mouse, printing what the scripts do.
/// </summary>
public static class Program
{
	const float RunSeconds = 40.0f;
	/// <summary>
	/// Each pair is a start and an end in game seconds, end excluded: at t = 4.3 the mouse is held,
	/// at t = 4.6 it is let go.
	/// </summary>
	static readonly float[][] MouseHeld = { new[] { 4.0f, 4.6f }, new[] { 7.4f, 7.8f }, new[] { 12.2f, 12.7f }, new[] { 15.5f, 16.0f } };

	public static void Main()
	{
		Scene scene = Scene.Build();
		GameManager game = scene.Game;
		LayOutLevel(scene);
		// The light is put to stop here, and lightStopped starts as true to match, so the first
		// frame prints no light change.
		TrafficLight light = scene.DeployObstacle(StaticObstacle.ID.TrafficLight, 45.0f, -3.5f).GetComponent<TrafficLight>();
		light.SetState(TrafficLight.State.Stopped);
		Vehichle jeep = scene.DeployVehicle(Vehichle.Type.Type1, 60.0f);

		// posted and ended count the entries of the growing sound and power-up lists already
		// printed; the loops below print only the ones added since.
		int posted = 0, coins = 0, ended = 0;
		string anim = "", missions = "";
		bool knockedOut = false, gameOver = false, lightStopped = true, jeepMoving = true;
		Spine.Unity.SkeletonAnimation dog = scene.Dog.GetComponent<Spine.Unity.SkeletonAnimation>();
		string dogAnim = dog.AnimationName;
		// A value of -1 means no respawn is waiting; the check below tests for a value above zero.
		float respawnAt = -1.0f;
		bool pickedUp = false;
		while (Time.time < RunSeconds)
		{
			float t = Time.time;
			if (!game.IsGameStarted && t >= 0.5f)
			{
				game.StartGame();
				Print("game started");
			}
			// The jet is given once, on the first frame at or after 14 s when the player is
			// running or flying; until then it is tried again each frame.
			if (!pickedUp && t >= 14.0f && scene.Player.IsRunningOrFlying())
			{
				pickedUp = true;
				Print("picks up a jet");
				scene.Player.SetPickUpPower(PickUp.Type.Jet);
			}
			if (respawnAt > 0.0f && t >= respawnAt)
			{
				respawnAt = -1.0f;
				Print("respawn asked");
				scene.Player.ReSpawn();
			}
			// The button state is set before the frame, so the scripts in that frame read it.
			scene.Mouse(Array.Exists(MouseHeld, span => t >= span[0] && t < span[1]));
			scene.Frame();

			string shown = scene.Player.AnimationObjList.Find(o => o.activeSelf).name;
			if (shown != anim)
				Print("animation " + (anim = shown) + " at " + scene.Player.transform.position);
			for (; posted < AkSoundEngine.Posted.Count; ++posted)
				Print("sound " + AkSoundEngine.Posted[posted].Name + " on " + AkSoundEngine.Posted[posted].Object.name);
			if (game.Coins != coins)
				Print("coins " + (coins = game.Coins));
			// The assignment sits inside the condition, so only a change from false to true is
			// printed; a change back to false still updates knockedOut, without a line.
			if (game.IsPlayerKnockedOut != knockedOut && (knockedOut = game.IsPlayerKnockedOut))
				Print("hit by " + scene.Player.LastColliderName);
			if (game.IsGameOver != gameOver)
			{
				Print((gameOver = game.IsGameOver) ? "game over" : "back in the run");
				if (gameOver)
					respawnAt = Time.time + 1.0f;
			}
			for (; ended < game.EndedPowerUps.Count; ++ended)
				Print("power-up ended: " + game.EndedPowerUps[ended]);
			if (light.IsStopped() != lightStopped)
				Print("traffic light " + ((lightStopped = light.IsStopped()) ? "turns to stop" : "leaves stop"));
			if ((jeep.GetSpeed() > 0.0f) != jeepMoving)
				Print("jeep " + ((jeepMoving = jeep.GetSpeed() > 0.0f) ? "drives off" : "halts") + " at x " + jeep.transform.position.x.ToString("F1"));
			if (dog.AnimationName != dogAnim)
				Print("dog animation " + (dogAnim = dog.AnimationName));
			string m = string.Join(", ", MissionManager.Instance.Progress);
			if (m != missions)
				Print("missions " + (missions = m));
			// Time.time % 5 < 0.01 holds only near a multiple of 5 s, so with 0.02 s frames this
			// prints about once every 5 s while the player moves.
			if (scene.Player.AbsSpeed > 0 && Mathf.Abs(Time.time % 5.0f) < Scene.Dt / 2)
				Print("distance " + game.Distance.ToString("F1") + ", player at " + scene.Player.transform.position + ", dog at " + scene.Dog.transform.position);
		}

		Console.WriteLine();
		Console.WriteLine("Summary after " + Time.time.ToString("F1") + " s of game time:");
		Console.WriteLine("  distance " + game.Distance.ToString("F1") + ", coins " + game.Coins + ", game over " + game.IsGameOver);
		// Build leaves saved data as it is, so this count can include respawns from earlier runs.
		Console.WriteLine("  sounds posted " + AkSoundEngine.Posted.Count + ", lifetime respawns " + PlayerPrefs.GetInt("LifetimeRespawnCount"));
		Console.WriteLine("  missions " + missions + "; " + scene.FpsText.text);
		ShowSdkBridge();
	}

	/// <summary>
	/// Coins on the ground and in the air, a cow, a slant beam with its debris, a bin and a board.
	/// </summary>
	static void LayOutLevel(Scene scene)
	{
		for (float x = 6.0f; x <= 12.0f; x += 1.5f)
			scene.AddCoin(x, Scene.GroundY + 0.5f);
		for (float x = 18.0f; x <= 24.0f; x += 1.5f)
			scene.AddCoin(x, 2.0f);
		scene.DeployEnemy(56.0f);
		scene.DeployObstacle(StaticObstacle.ID.SlantUpBeam, 170.0f, 2.0f);
		scene.DeployObstacle(StaticObstacle.ID.Bin, 190.0f, 0.0f);
		scene.DeployObstacle(StaticObstacle.ID.DistanceBoard, 225.0f, 0.0f);
	}

	/// <summary>
	/// The Android SDK bridge: one map round trip, and one SDK value that the host puts in.
	/// </summary>
	static void ShowSdkBridge()
	{
		Dictionary<string, string> map = new Dictionary<string, string> { { "player", "raju" }, { "score", "1200" } };
		// The map goes out to the hash-map form and back; each entry prints as "[key, value]".
		Dictionary<string, string> back = CSharpUtil.getDictionaryFromHashMap(CSharpUtil.getHashMapFromDictionary(map));
		Console.WriteLine("  SDK bridge: map round trip " + string.Join(", ", back));
		// The value is written through the Java class wrapper and read back through the C#
		// constants class, which shows that the host carries it across.
		new AndroidJavaClass("in/co/cc/nsdk/constants/BeltarixConstants$LeaderBoard").SetStatic("TYPE", "weekly");
		Console.WriteLine("  SDK bridge: LeaderBoard.TYPE = " + BeltarixConstants.LeaderBoard.TYPE);
	}

	static void Print(string what)
	{
		// The time has two decimals and is padded to six characters, e.g. "  4.00 s  game
		// started".
		Console.WriteLine(Time.time.ToString("F2").PadLeft(6) + " s  " + what);
	}
}
