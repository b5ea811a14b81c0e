// Stand-in for the Unity engine: 3D physics (Rigidbody, colliders, collisions, raycasts). See PhysicsWorld.cs.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity can report several contact points for one collision, but this stub always gives
	/// exactly one, at the point it is handed.
	/// </summary>
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true;
		public float mass = 1f;
		public RigidbodyConstraints constraints;

		void Awake() { PhysicsWorld.Register(PhysicsWorld.bodies3D, this); }

		// Forces change the velocity of a non-kinematic body; Force and Acceleration act over one fixed step.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			float dt = Time.fixedDeltaTime;
			velocity += mode == ForceMode.Impulse ? force / mass : mode == ForceMode.VelocityChange ? force
				: mode == ForceMode.Acceleration ? force * dt : force / mass * dt;
		}

		// angularVelocity is in radians per second about the world axes.
		internal void Move(float dt)
		{
			Vector3 p = transform.position, v = velocity;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			if (v != Vector3.zero) transform.position = p + v * dt;
			Vector3 w = angularVelocity * (dt * Mathf.Rad2Deg);
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
			if (w != Vector3.zero) transform.rotation = Quaternion.Euler(w) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		internal long serial;

		void Awake() { serial = PhysicsWorld.Register(PhysicsWorld.colliders3D, this); }

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		// Axis-aligned world bounds from the transform's position and lossy scale (rotation ignored).
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale, size = Vector3.Scale(LocalSize, s);
				return new Bounds(transform.position + Vector3.Scale(LocalCenter, s), new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize
		{
			get
			{
				float d = radius * 2f, h = Math.Max(height, d);
				return new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;

		internal Collision(Collider other, Vector3 contact)
		{
			collider = other; rigidbody = other.attachedRigidbody;
			contacts = new[] { new ContactPoint { point = contact } };
		}

		// The other object: its rigidbody's when it has one, as Unity.
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		// The nearest hit on the colliders' bounds (triggers too, as Unity's default).
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			Vector3 dir = direction.normalized;
			foreach (var c in PhysicsWorld.colliders3D)
			{
				if (!c.enabled || !PhysicsWorld.Live(c) || !PhysicsWorld.InMask(c.gameObject, layerMask)) continue;
				Bounds b = c.bounds;
				// Unlike Unity, which tests each collider's true shape, this stub tests the ray
				// only against the collider's axis-aligned bounds box. A capsule is therefore hit
				// at the face of its enclosing box, not on its curved surface.
				if (!PhysicsWorld.RayBox(origin, dir, b.min, b.max, out float d) || d > maxDistance || found && d >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { collider = c, point = origin + dir * d, distance = d };
				found = true;
			}
			return found;
		}
	}
}
