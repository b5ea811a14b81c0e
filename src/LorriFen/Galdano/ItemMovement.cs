/*
 * Moves a throwable item. Awake records whether its rigidbody starts kinematic and initialize
 * restores that. startLaunchSettings makes the body dynamic and throws it with an impulse and
 * spin, and it stays marked launched until finalize.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ItemMovement : WordEntityMovement
	{
		public float friction;
		public float bounciness;

		private bool _initialKinematic;
		private Collider2D _collider;

		//********************************************
		private bool _isLaunched;

		// **************************************************
		public override void Awake ()
		{
			base.Awake ();

			_initialKinematic = _rigidBody.isKinematic;
			_collider = GetComponent <Collider2D> ();
		}

		// **************************************************
		public override void initialize ()
		{
			base.initialize ();

            _rigidBody.isKinematic = _initialKinematic;
		}

		// **************************************************
		public override void finalize ()
		{
			base.finalize ();

			_isLaunched = false;
		}

		// **************************************************
		public void startLaunchSettings (Vector2 force, float angularVelocity)
		{
			Debug.Log ("<color=green>startLaunchSettings</color>");

			if (_collider != null)
			{
				// sharedMaterial is the physics material asset, so these values reach every
				// collider that shares it.
				_collider.sharedMaterial.friction = friction;
                _collider.sharedMaterial.bounciness = bounciness;
			}

			// Scale becomes 100 on each axis, with x taking the sign of the world x position. At x
			// = -3 the item is mirrored to -100, and at exactly 0 Mathf.Sign gives 1.
			transform.localScale = new Vector3 (100f * Mathf.Sign (transform.position.x), 100f, 100f);
			
			_rigidBody.isKinematic = false;
			_rigidBody.AddForce (force, ForceMode2D.Impulse);
			_rigidBody.angularVelocity = angularVelocity;

			_isLaunched = true;
		}

		// **************************************************
		public void stopMovement ()
		{
			// Halts velocity and spin and zeroes rotation, but leaves kinematic mode and
			// _isLaunched unchanged.
			_rigidBody.velocity = Vector2.zero;
			_rigidBody.angularVelocity = 0f;

			transform.eulerAngles = Vector3.zero;
		}

		public bool isLaunched
		{
			get
			{
				return _isLaunched;
			}
		}
	}
}
