using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The engine's 2D physics as far as the scripts need it, done by the host: dynamic bodies fall
/// and move by their velocities (a body that hangs by enabled hinges stays), and colliders that meet
/// get the trigger or collision messages (enter, stay, exit), as does their body's object. Colliders
/// of one body never meet, nor do two colliders without a body. Rotation is not taken into account.
/// </summary>
public class HostPhysics
{
	public const float Gravity = -9.81f;

	HashSet<KeyValuePair<Collider2D, Collider2D>> Touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

	/// <summary>
	/// Moves the bodies, then sends the messages; returns the pairs that met in this step.
	/// </summary>
	public List<KeyValuePair<Collider2D, Collider2D>> Step(float dt)
	{
		foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
		{
			if (IsHeld(rb))
				continue;
			rb.velocity += new Vector2(0.0f, Gravity * dt);
			rb.transform.position += (Vector3)(rb.velocity * dt);
			rb.transform.Rotate(0.0f, 0.0f, rb.angularVelocity * dt);
		}

		List<Collider2D> colliders = new List<Collider2D>();
		List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
		{
			if (c.enabled)
			{
				colliders.Add(c);
				bodies.Add(BodyOf(c));
			}
		}

		HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
		for (int i = 0; i < colliders.Count; ++i)
		{
			for (int j = i + 1; j < colliders.Count; ++j)
			{
				// Objects keep their order, so a pair keeps its order from step to step.
				if (bodies[i] != bodies[j] && Overlap(colliders[i], colliders[j]))
					now.Add(new KeyValuePair<Collider2D, Collider2D>(colliders[i], colliders[j]));
			}
		}

		List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
		foreach (KeyValuePair<Collider2D, Collider2D> pair in now)
		{
			bool stays = Touching.Contains(pair);
			if (!stays)
				entered.Add(pair);
			Send(stays ? "Stay" : "Enter", pair);
		}
		foreach (KeyValuePair<Collider2D, Collider2D> pair in Touching)
		{
			if (!now.Contains(pair) && pair.Key && pair.Value)
				Send("Exit", pair);
		}
		Touching = now;
		return entered;
	}

	/// <summary>
	/// A kinematic body, or one that hangs by an enabled hinge from a held body or from the world.
	/// </summary>
	static bool IsHeld(Rigidbody2D rb)
	{
		HingeJoint2D hinge = rb.GetComponent<HingeJoint2D>();
		return rb.isKinematic || (hinge && hinge.enabled && (hinge.connectedBody == null || IsHeld(hinge.connectedBody)));
	}

	public static Rigidbody2D BodyOf(Collider2D c)
	{
		for (Transform t = c.transform; t != null; t = t.parent)
		{
			Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
			if (rb)
				return rb;
		}
		return null;
	}

	static void Send(string kind, KeyValuePair<Collider2D, Collider2D> pair)
	{
		bool trigger = pair.Key.isTrigger || pair.Value.isTrigger;
		Deliver(pair.Key, pair.Value, kind, trigger);
		Deliver(pair.Value, pair.Key, kind, trigger);
	}

	static void Deliver(Collider2D self, Collider2D other, string kind, bool trigger)
	{
		object arg = trigger ? (object)other : new Collision2D(other);
		string message = (trigger ? "OnTrigger" : "OnCollision") + kind + "2D";
		self.gameObject.SendMessage(message, arg);
		Rigidbody2D body = BodyOf(self);
		if (body && body.gameObject != self.gameObject)
			body.gameObject.SendMessage(message, arg);
	}

	/// <summary>
	/// Circles and boxes, with their objects' scale.
	/// </summary>
	static bool Overlap(Collider2D a, Collider2D b)
	{
		if (a is CircleCollider2D && b is BoxCollider2D)
			return Overlap(b, a);
		Vector3 pa = a.transform.position, pb = b.transform.position;
		if (a is CircleCollider2D ca && b is CircleCollider2D cb)
		{
			float r = ca.radius * Mathf.Abs(a.transform.lossyScale.x) + cb.radius * Mathf.Abs(b.transform.lossyScale.x);
			return (pa - pb).sqrMagnitude < r * r;
		}
		Vector3 sa = a.transform.lossyScale;
		Vector2 ha = new Vector2(((BoxCollider2D)a).size.x * Mathf.Abs(sa.x), ((BoxCollider2D)a).size.y * Mathf.Abs(sa.y)) / 2.0f;
		if (b is BoxCollider2D bb)
		{
			Vector3 sb = b.transform.lossyScale;
			return Mathf.Abs(pa.x - pb.x) < ha.x + bb.size.x * Mathf.Abs(sb.x) / 2.0f && Mathf.Abs(pa.y - pb.y) < ha.y + bb.size.y * Mathf.Abs(sb.y) / 2.0f;
		}
		float rb = ((CircleCollider2D)b).radius * Mathf.Abs(b.transform.lossyScale.x);
		Vector3 nearest = new Vector3(Mathf.Max(pa.x - ha.x, Mathf.Min(pb.x, pa.x + ha.x)), Mathf.Max(pa.y - ha.y, Mathf.Min(pb.y, pa.y + ha.y)));
		return (nearest - pb).sqrMagnitude < rb * rb;
	}
}
