using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pooled falling rock that blinks eight times and is cleaned once it lands on the base platform;
/// rolling on a beam plays a loop sound.
/// </summary>
public class Rock : MonoBehaviour {

	private SpriteRenderer SR;
	private bool TouchingBeam;
	private float TouchingBeamTimer;
	private bool IsActive;

	//Boolean to check if the premade blink and appear coroutine is running
	private bool IsBlinkCoroutineRunning;
	//Boolean to check if the beam touch checker coroutine is running
	private bool IsBeamTouchCheckerCoroutineRunning;
	
	public void Deploy()
	{
		if (SR==null)
		{	
			SR = GetComponent<SpriteRenderer>();
		}
		TouchingBeam = false;
		SR.enabled = true;
		GetComponent<CircleCollider2D>().isTrigger = true;
		GetComponent<ObstaclePart>().Deploy(0.1f);
		StopAllCoroutines(); //Run before IsBlinkCoroutineRunning = false. Premature disabling of the OffCollider would cause the combo to break
		IsBlinkCoroutineRunning = false;
		IsBeamTouchCheckerCoroutineRunning = false;
		IsActive = true;
	}

	/// <summary>
	/// Eight off/on cycles of 0.05s each, so the rock lingers 0.8s before cleaning; the flag stops
	/// a second landing from restarting it.
	/// </summary>
	IEnumerator BlinkAndDisappear()
	{
		//If the coroutine is not already running start it
		if(!IsBlinkCoroutineRunning)
		{
			IsBlinkCoroutineRunning = true; //Keep track of the blink and appear coroutine
			WWisePlayer.Instance.PostSoundEvent(this, "RockFall");
			// Turns the collider solid for the blink time, undoing the trigger state set in
			// Deploy.
			GetComponent<CircleCollider2D>().isTrigger = false;
			for (int i = 0; i < 8; ++i)
			{
				if(SR)
				{
					SR.enabled = false;
				}
				yield return new WaitForSeconds(0.05f);
				if(SR)
				{
					SR.enabled = true;
				}
				yield return new WaitForSeconds(0.05f);
			}
			IsBlinkCoroutineRunning = false; //Keep track of the blink and appear coroutine
			GetComponent<ObjectCleaner>().Clean();

		}
		//Else do nothing
	}

	private void OnCollisionEnter2D(Collision2D collider)
	{
		if(collider.gameObject.name == "BasePlatform")
		{
			StartCoroutine(BlinkAndDisappear());
		}
		else if (collider.gameObject.name == "beam")
		{
			TouchingBeam = true;
			// Grace window refreshed on every stay contact; the checker stops the roll loop once
			// 0.1s pass with no contact.
			TouchingBeamTimer = 0.1f;
			WWisePlayer.Instance.PostSoundEvent(this,"Loop_MetalBallRoll");
			//If coroutine is not already running, start it
			StartCoroutine(BeamTouchChecker());
		}
	}

	private void OnCollisionStay2D(Collision2D collider)
	{
		if (collider.gameObject.name == "beam")
		{
			TouchingBeamTimer = 0.1f;
		}
	}

	private void OnCollisionExit2D(Collision2D collider)
	{
			
		if (collider.gameObject.name == "beam")
		{
		}
	}
	
	/// <summary>
	/// Counts the grace timer down each frame and posts the stop sound when it runs out; a second
	/// start while one runs exits at once.
	/// </summary>
	IEnumerator BeamTouchChecker()
	{
		//If the coroutine is not already running start it
		if(!IsBeamTouchCheckerCoroutineRunning)
		{
			//Keep track of this coroutine, can't have more than one of these instanced, the BeamTouchTimer would become inaccurate
			IsBeamTouchCheckerCoroutineRunning = true;
			while(TouchingBeam)
			{
				TouchingBeamTimer -= Time.deltaTime;
				if(TouchingBeamTimer <= 0.0f)
				{
					TouchingBeam = false;
					WWisePlayer.Instance.PostSoundEvent(this,"Stop_Loop_MetalBallRoll");
					break;
				}
				yield return null;
			}
			//Being here means the TouchingBeam = false, no need to set it here
			IsBeamTouchCheckerCoroutineRunning = false;
		}
		//Else do nothing
		yield return null;
	}

	/// <summary>
	/// Guarded by IsActive so the stop sound is posted only for a rock that was deployed.
	/// </summary>
	private void OnDisable()
	{
		if (IsActive)
		{
			IsActive = false;      
			//Since it is disabled no sense in keeping track of these counter variables, or the audios
			StopAllCoroutines();
			//Starts with the WwisePlayer included to ensure OnDisable is not called for any other reason than the reset of the game scene! 
			if(WWisePlayer.Instance)
			{
				WWisePlayer.Instance.PostSoundEvent(this, "Stop_Loop_MetalBallRoll");
			}
		}
	}
}
