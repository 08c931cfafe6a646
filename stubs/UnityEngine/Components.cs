// Stand-in for the Unity engine's built-in components and services that the game's scripts use:
// Camera, renderers, TextMesh, ParticleSystem, the 2D physics components (data only: nothing is
// simulated, the host delivers trigger and collision messages), Time, Input, Screen, Debug and
// PlayerPrefs (kept in memory). The host sets what a device or an artist would give.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class HideInInspector : Attribute
	{
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// The active camera tagged "MainCamera", or null.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects)
				{
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>())
						return go.GetComponent<Camera>();
				}
				return null;
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Bounds bounds;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer
	{
	}

	/// <summary>
	/// Art is a blank placeholder: a sprite is only its name.
	/// </summary>
	public class Sprite : Object
	{
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public enum ForceMode2D
	{
		Force,
		Impulse,
	}

	/// <summary>
	/// Forces change the velocities of a dynamic body; a kinematic body ignores them.
	/// </summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public bool isKinematic;
		public float mass = 1f;

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (!isKinematic)
				velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.deltaTime);
		}

		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
		{
			if (!isKinematic)
				angularVelocity += torque / mass * (mode == ForceMode2D.Impulse ? 1f : Time.deltaTime);
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
	}

	/// <summary>
	/// What a collision message carries: the other collider.
	/// </summary>
	public class Collision2D
	{
		public readonly Collider2D collider;

		public Collision2D(Collider2D other) { collider = other; }

		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class HingeJoint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public bool autoConfigureConnectedAnchor = true;
		public Vector2 anchor;
		public Vector2 connectedAnchor;
	}

	/// <summary>
	/// The game clock; Engine.Frame advances it.
	/// </summary>
	public static class Time
	{
		internal static double Now;

		public static float deltaTime { get; private set; }
		public static float time { get { return (float)Now; } }
		public static float timeSinceLevelLoad { get { return (float)Now; } }

		internal static void Advance(float dt)
		{
			deltaTime = dt;
			Now += dt;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			Now = 0;
		}
	}

	/// <summary>
	/// The host sets the mouse; a button let go this frame reads as up until the frame ends.
	/// </summary>
	public static class Input
	{
		static readonly bool[] Held = new bool[3], HeldLastFrame = new bool[3];

		public static Vector3 mousePosition { get; set; }

		public static void SetMouseButton(int button, bool down) { Held[button] = down; }

		public static bool GetMouseButton(int button) { return Held[button]; }

		public static bool GetMouseButtonUp(int button) { return HeldLastFrame[button] && !Held[button]; }

		internal static void EndFrame() { Array.Copy(Held, HeldLastFrame, Held.Length); }

		internal static void Reset()
		{
			Array.Clear(Held, 0, Held.Length);
			Array.Clear(HeldLastFrame, 0, HeldLastFrame.Length);
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> Ints = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) { Ints[key] = value; }

		public static void DeleteAll() { Ints.Clear(); }
	}
}
