/*
 * Walks a mob along its local x axis. move enables walking, after which Update adds acceleration
 * each frame up to maxSpeed and translates by direction times speed. stop disables walking and
 * zeroes the speed. The direction is +1 or -1, starting opposite the sign of the initial x scale,
 * and turn reverses it, rewrites the scale to match and mirrors the label found in Awake.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class MobMovement : WordEntityMovement
	{
		public float maxSpeed;
		public float acceleration;

		bool _movementEnabled;
		float _currentSpeed;
		float _currentDirection;
		ChangeColorWord _changeColorWord;


		// **************************************************
		public override void Awake ()
		{
			base.Awake ();
			_changeColorWord = GetComponentInChildren<ChangeColorWord>();
		}

		// **************************************************
		public override void initialize ()
		{
			base.initialize ();

			// A positive x scale gives direction -1, so an unflipped mob walks toward local -x.
			// stop then leaves it still until move is called.
			_currentDirection = -1f * Mathf.Sign (_currentScale.x);

			stop ();
		}

		// **************************************************
		public override void finalize ()
		{
			base.finalize ();
			_movementEnabled = false;
		}

		// **************************************************
		public void move ()
		{
			_movementEnabled = true;
		}

		// **************************************************
		public void stop ()
		{
			_movementEnabled = false;
			_currentSpeed = 0f;

		}

		// **************************************************
		public void turn ()
		{
			_currentDirection *= -1f;
			// The scale sign is kept opposite the direction, so direction 1 gives a negative x
			// scale.
			_currentScale.x = -1f * _currentDirection * Mathf.Abs (_currentScale.x);
			transform.localScale = _currentScale;

			if (_changeColorWord != null)
			{
				Vector2 locals = _changeColorWord.gameObject.transform.localScale;
				Vector2 localp = _changeColorWord.gameObject.transform.localPosition;
				
				locals.x *= -1;   
				_changeColorWord.gameObject.transform.localScale = locals;

				// The label's local x is set to -1.15 when its scale ends positive and 0.7 when
				// negative.
				if(Math.Sign(locals.x) == 1)
				{
					localp.x = -1.15f;
				}
				else
				{
					localp.x = 0.7f;
				}
				
				_changeColorWord.gameObject.transform.localPosition = localp;
			}
		}

		// **************************************************
		public float currentDirection
		{
			get
			{
				return _currentDirection;
			}
		}

		// **************************************************
		public void setCurrentSpeed (float speed)
		{
			// Replaces the current speed. On the next frame acceleration is added on top, and the
			// result is capped at maxSpeed.
			_currentSpeed = speed;
		}

		// **************************************************
		void Update ()
		{
			if (_movementEnabled)
				displacement ();
		}

		// **************************************************
		void displacement ()
		{
			updateSpeed ();

			transform.Translate (_currentDirection * _currentSpeed * Time.deltaTime, 0f, 0f);
		}

		// **************************************************
		void updateSpeed ()
		{
			// With acceleration 10 and maxSpeed 5, speed reaches the cap after half a second of
			// movement.
			_currentSpeed += acceleration * Time.deltaTime;

			if (_currentSpeed > maxSpeed)
				_currentSpeed = maxSpeed;
		}

		// **************************************************
		public void returnToInitPosture ()
		{
			// Clears rotation and rigidbody motion without changing direction, speed or whether
			// walking is enabled.
			transform.eulerAngles = Vector3.zero;

			_rigidBody.velocity = Vector2.zero;
			_rigidBody.angularVelocity = 0f;
		}

		// **************************************************
		public void setMaxSpeed (float newMaxSpeed)
		{
			maxSpeed = newMaxSpeed;
		}

		// **************************************************
		public void setAcceleration (float newAcceleration)
		{
			acceleration = newAcceleration;
		}
	}
}
