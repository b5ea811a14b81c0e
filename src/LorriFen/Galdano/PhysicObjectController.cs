/*
 * Records an object's transform and Rigidbody2D settings in Start, so that restartToInitialValues
 * can put them back after physics has moved it. setKinematic switches simulation on or off in
 * between.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PhysicObjectController : MonoBehaviour
	{
		private Vector3 _initialPosition;
		private Quaternion _initialRotation;
		private Vector3 _initialScale;
		private Rigidbody2D _rigidbody2D;
		private bool _isKinematic;
		private Vector2 _initialVelocity;
		private float _initialAngularSpeed;
		private float _initialAngularDrag;
		private float _initialGravityScale;

		// **************************************************
		void Start ()
		{
			// World position and rotation are recorded, with local scale.
			_initialPosition = transform.position;
			_initialRotation = transform.rotation;
			_initialScale = transform.localScale;

			_rigidbody2D = GetComponent <Rigidbody2D> ();

			_isKinematic = _rigidbody2D.isKinematic;
			_initialVelocity = _rigidbody2D.velocity;
			_initialAngularSpeed = _rigidbody2D.angularVelocity;
			_initialAngularDrag = _rigidbody2D.angularDrag;
			_initialGravityScale = _rigidbody2D.gravityScale;
		}

		// **************************************************
		public void restartToInitialValues ()
		{
			transform.position = _initialPosition;
			transform.rotation = _initialRotation;
			transform.localScale = _initialScale;

			// The transform is restored even without a Rigidbody2D, and then the physics values
			// are skipped.
			if (_rigidbody2D == null)
				return;

			_rigidbody2D.isKinematic = _isKinematic;
			_rigidbody2D.velocity = _initialVelocity;
			_rigidbody2D.angularVelocity = _initialAngularSpeed;
			_rigidbody2D.angularDrag = _initialAngularDrag;
			_rigidbody2D.gravityScale = _initialGravityScale;
		}

		// **************************************************
		public void setKinematic (bool option)
		{
			// Relies on Start having run and found a Rigidbody2D.
			_rigidbody2D.isKinematic = option;
		}
	}
}
