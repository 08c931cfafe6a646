/*
 * Runs a repeating signal cycle of Stopped, Ready and Running, each stage waiting its duration
 * before starting the next. Stopped turns on the box collider and forgets the vehicle; Running
 * turns it off and tells the one registered vehicle to start. Disabling clears the vehicle and
 * state and halts the cycle.
 */
using UnityEngine;
using System.Collections;

public class TrafficLight : MonoBehaviour 
{

	public enum State
	{
		Running, Stopped, Ready,
		NumStates,
		None = NumStates
	}
	/// <summary>
	/// Starts at None, and a disabled light goes back to it, so it reports no state.
	/// </summary>
	private State MyState = State.None;
	
	private Vehichle VScript;
	private BoxCollider2D BoxCollider;
	public Rigidbody2D MainRB;
	
	private void Start()
	{
	}
	
	public bool IsStopped()
	{
		return MyState == State.Stopped;
	}
	
	public void RegisterVehicle(Vehichle vScript)
	{
		// Only the first vehicle is kept; a later one is ignored until a stage clears it.
		if (VScript == null)
		{
			VScript = vScript;
		}
	}
	
	public bool IsRegistered()
	{
		return VScript != null;
	}

	IEnumerator StopSignal(float dur = 3.0f)
	{
		VScript = null;
		BoxCollider.enabled = true;
		MyState = State.Stopped;
		yield return new WaitForSeconds(dur);
		// Only the entry stage uses the caller's duration; every later stage waits 3 seconds.
		StartCoroutine(ReadySignal(3.0f));
	}
	
	IEnumerator StartSignal(float dur = 3.0f)
	{
		BoxCollider.enabled = false;
		if (VScript)
		{
			VScript.NotifyStart();
			VScript = null;
		}
		MyState = State.Running;
		yield return new WaitForSeconds(dur);
		StartCoroutine(StopSignal(3.0f));
	}
	
	IEnumerator ReadySignal(float dur = 3.0f)
	{
		MyState = State.Ready;
		yield return new WaitForSeconds(dur);
		StartCoroutine(StartSignal(3.0f));
	}
	
	public void SetState(State state, float dur = 3.0f)
	{
		switch (state)
		{
		case State.Stopped:
			StartCoroutine(StopSignal(dur));
			break;
		case State.Ready:
			StartCoroutine(ReadySignal(dur));
			break;
		case State.Running:
			StartCoroutine(StartSignal(dur));
			break;
		}
		MyState = state;
	}
	
	private void OnEnable()
	{
		if (BoxCollider == null)
		{
			BoxCollider = GetComponent<BoxCollider2D>();
			BoxCollider.enabled = false;
		}
		// Reset because a jet hit can leave the light's body non-kinematic.
		MainRB.isKinematic = true;
		transform.localRotation = Quaternion.Euler(Vector3.zero);
	}
	
	private void OnDisable()
	{
		VScript = null;
		MyState = State.None;
		StopAllCoroutines();
	}

	public void HandleJetHit()
	{
	}
}
