using UnityEngine;

public enum AudioFXId
{
	ObstacleBreak,
}

/// <summary>
/// Plays the short effect sounds, each the Wwise event of its id's name.
/// </summary>
public class AudioFXManager : MonoBehaviour
{
	public static AudioFXManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public void Play(AudioFXId id)
	{
		WWisePlayer.Instance.PostSoundEvent(this, id.ToString());
	}
}
