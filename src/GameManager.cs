using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the run's state (started, paused, over), its distance and coins, and what the player
/// reports: knock-outs, respawns, head start and the power-ups that end.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public GameObject PlayerObj;
	public float PowerUpDuration = 10.0f;
	/// <summary>
	/// Part of the screen height kept at the top for the HUD, where a touch is not a fly input.
	/// </summary>
	public float HudHeightFraction = 0.1f;

	public bool IsGamePaused;
	public bool IsGameStarted { get; private set; }
	public bool IsGameOver { get; private set; }
	public bool IsPlayerKnockedOut { get; private set; }
	public bool IsHeadStartOn { get; private set; }
	public float Distance { get; private set; }
	public int Coins { get; private set; }

	public List<PickUp.Type> EndedPowerUps = new List<PickUp.Type>();
	/// <summary>
	/// Obstacles coming up that a warning indicator points at, each until it is on screen.
	/// </summary>
	public List<Transform> WarningTargets = new List<Transform>();

	Player PlayerScript;
	MainCameraScript CameraScript;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (CameraScript == null)
			CameraScript = Camera.main.GetComponent<MainCameraScript>();
		float maxX = CameraScript.MaxX;
		WarningTargets.RemoveAll(t => !t.gameObject.activeInHierarchy || t.position.x < maxX);
	}

	/// <summary>
	/// Sets the run going at the current difficulty's speed.
	/// </summary>
	public void StartGame()
	{
		DifficultyManager diffMgr = DifficultyManager.Instance;
		GetPlayerScript().SetSpeed(diffMgr.DifficultyParams[diffMgr.DifficultyInt].PlayerSpeed);
		IsGameStarted = true;
	}

	public Player GetPlayerScript()
	{
		if (PlayerScript == null)
			PlayerScript = PlayerObj.GetComponent<Player>();
		return PlayerScript;
	}

	public bool IsMouseOnGameArea()
	{
		Vector3 p = Input.mousePosition;
		return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height * (1.0f - HudHeightFraction);
	}

	public bool IsPlayerJetOrCarPowerOn()
	{
		Player player = GetPlayerScript();
		return player.IsJetPowerOn || player.IsCarPowerOn;
	}

	public void NotifDistanceIncrement(float dx)
	{
		Distance += dx;
	}

	public void NotifCoinCollect(int value)
	{
		Coins += value;
	}

	public void NotifyPlayerKnockedOut()
	{
		IsPlayerKnockedOut = true;
	}

	public void NotifyGameOver()
	{
		IsGameOver = true;
	}

	/// <summary>
	/// The run goes on: the player can fly again.
	/// </summary>
	public void NotifyPlayerRespawn()
	{
		IsGameOver = false;
		IsPlayerKnockedOut = false;
	}

	public void NotifyHeadStart(bool isOn)
	{
		IsHeadStartOn = isOn;
	}

	public void NotifyPowerDeactivation(PickUp.Type type)
	{
		EndedPowerUps.Add(type);
	}

	/// <summary>
	/// Points a warning at an obstacle that is coming up at height y, from the top or the bottom,
	/// until it is on screen.
	/// </summary>
	public void ShowWarningIndicator(float y, Transform target, bool isTop, bool hideOnScreen, Sprite icon)
	{
		WarningTargets.Add(target);
	}
}
