/*
 * Moves its GameObject along x each frame at currentSpeed, only while canMove is set. Left takes
 * precedence over right. BossLevelManager clears canMove to pass the motion over to wordline
 * scrolling.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class BossMovement:MonoBehaviour {
		float _currentSpeed;
		public float initSpeed = 400;
		bool _activeMovement;
		bool _isMovingRight;
		bool _isMovingLeft;
		
		/// <summary>
		/// Start resets the speed to initSpeed, so any currentSpeed assigned before Start runs is
		/// overwritten.
		/// </summary>
		void Start () {
			_currentSpeed = initSpeed;
		}

		void Update () {
			if( _activeMovement ) {
				if( _isMovingLeft ) {
					transform.Translate(-_currentSpeed * Time.deltaTime, 0, 0);
				}
				else if (_isMovingRight) {
					transform.Translate(_currentSpeed * Time.deltaTime, 0, 0);
				}
			}
		}

		public void stopMovingSides() {
			_isMovingLeft = _isMovingRight = false;
		}

		#region Getters / Setters
		public float currentSpeed { get { return _currentSpeed; } set { _currentSpeed = value; } }
		public bool canMove { get { return _activeMovement; } set { _activeMovement = value;  } }
		public bool isMovingRight { get { return _isMovingRight; } set { _isMovingRight = value;  } }
		public bool isMovingLeft { get { return _isMovingLeft; } set { _isMovingLeft = value;  } }
		public bool isMovingAnySide { get { return _isMovingLeft || _isMovingRight; } }
		#endregion
	}
}
