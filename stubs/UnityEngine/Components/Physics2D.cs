// Stand-in for the Unity engine: 2D physics (Rigidbody2D, colliders, collisions, raycasts, joints). See PhysicsWorld.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum ForceMode2D { Force, Impulse }
	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

	public sealed class Rigidbody2D : Component
	{
		Vector2 _velocity;
		bool _sleeping;
		public float angularVelocity, gravityScale = 1f, mass = 1f, angularDrag = 0.05f;
		public bool simulated = true;
		public RigidbodyType2D bodyType;
		public RigidbodyConstraints2D constraints;
		public Vector2 centerOfMass;

		public Vector2 velocity { get { return _velocity; } set { _velocity = value; _sleeping = false; } }
		public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
			set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
		}

		void Awake() { PhysicsWorld.Register(PhysicsWorld.bodies2D, this); }

		public void Sleep() { _sleeping = true; }
		public void WakeUp() { _sleeping = false; }

		// Forces change the velocity of a dynamic body only: an impulse at once, a force over one fixed step.
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (bodyType == RigidbodyType2D.Dynamic) velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
		}
		public void AddRelativeForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { AddForce(transform.rotation * (Vector3)force, mode); }
		// The torque part of an off-centre force is not modelled.
		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) { AddForce(force, mode); }

		internal void Move(float dt)
		{
			if (!simulated || _sleeping || bodyType == RigidbodyType2D.Static) return;
			Vector3 p = transform.position;
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) == 0) p.x += _velocity.x * dt;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) == 0) p.y += _velocity.y * dt;
			if (p != transform.position) transform.position = p;
			if (angularVelocity != 0f && !freezeRotation) transform.rotation = Quaternion.Euler(0f, 0f, angularVelocity * dt) * transform.rotation;
		}
	}

	public class PhysicsMaterial2D : Object
	{
		public float friction = 0.4f, bounciness;
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;
		internal long serial;

		void Awake() { serial = PhysicsWorld.Register(PhysicsWorld.colliders2D, this); }

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		// Half the world size of the shape before scaling (a box's half size, a circle's radius).
		internal abstract Vector2 LocalExtents { get; }

		// Axis-aligned world bounds from the transform's position and lossy scale (rotation ignored).
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale, p = transform.position;
				Vector2 e = LocalExtents;
				var size = new Vector3(Math.Abs(e.x * s.x) * 2f, Math.Abs(e.y * s.y) * 2f, 0f);
				return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z), size);
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		internal override Vector2 LocalExtents { get { return size * 0.5f; } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2 LocalExtents { get { return new Vector2(radius, radius); } }
	}

	// The points are not kept: the shape counts as the unit box Unity gives a new polygon collider.
	public class PolygonCollider2D : Collider2D
	{
		internal override Vector2 LocalExtents { get { return new Vector2(0.5f, 0.5f); } }
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Rigidbody2D rigidbody;
		public ContactPoint2D[] contacts;

		internal Collision2D(Collider2D other, Vector3 contact)
		{
			collider = other; rigidbody = other.attachedRigidbody;
			contacts = new[] { new ContactPoint2D { point = contact } };
		}

		// The other object: its rigidbody's when it has one, as Unity.
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	// Joints keep their settings; nothing pulls the bodies together.
	public class Joint2D : Behaviour { public Rigidbody2D connectedBody; }
	public class AnchoredJoint2D : Joint2D { public Vector2 anchor; }
	public class HingeJoint2D : AnchoredJoint2D { }
	public class DistanceJoint2D : AnchoredJoint2D { }

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		// The nearest hit on the colliders' bounds (triggers too, as Unity's default queriesHitTriggers).
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var all = Hits(origin, direction, distance, layerMask);
			return all.Length > 0 ? all[0] : default(RaycastHit2D);
		}

		static RaycastHit2D[] Hits(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			foreach (var c in PhysicsWorld.colliders2D)
			{
				if (!c.enabled || !PhysicsWorld.Live(c) || !PhysicsWorld.InMask(c.gameObject, layerMask)) continue;
				Bounds b = c.bounds;
				var min = new Vector3(b.min.x, b.min.y, float.NegativeInfinity);
				var max = new Vector3(b.max.x, b.max.y, float.PositiveInfinity);
				if (!PhysicsWorld.RayBox(origin, dir, min, max, out float d) || d > distance) continue;
				hits.Add(new RaycastHit2D { collider = c, point = origin + dir * d, distance = d });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
