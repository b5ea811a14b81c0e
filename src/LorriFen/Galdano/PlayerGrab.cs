/*
 * Controls ledge hanging and rope grabs. showHanging freezes the player with zero gravity, plays
 * the hang clip and snaps the player to a grab point or parents it to a GrabObject. While the
 * player cannot move, button 6 either climbs a ledge through upPlatform or lets go of a rope
 * through releaseGrab. A climb moves the player each frame while _canImpulse is set. Animation
 * callbacks chain Haimrik_Hanging, Haimrik_HangingPUpVert and Haimrik_HangingPUpHoriz, and then
 * finishedHangingUp calls fallPlatform. fallPlatform restores gravity, collider and movement.
 * Gravity and parent saved in Start are what every release and reset restores.
 */
using UnityEngine;
using System.Collections;
using System;

namespace LorriFen.Galdano
{
	public class PlayerGrab : MonoBehaviour
	{
		private Player _player;
		private Control _control;
		private bool _isGrab;
		private bool _grabRope;
		private bool _isHanging;
		private CircleCollider2D _physicCollider;
		private Rigidbody2D _rigi;
		private float _initGravity;
		private Transform _parentInit;
		private GrabObject _grabObject;
		int _direction = 1;
		private bool _canImpulse;
		private Transform _pointGrab;
		private Transform _downCollider;

		private Action _actionAfterRelease;

		public PlayerGrab ()
		{
			
		}

		private void Start ()
		{
			_player = GetComponent<Player> ();
			_rigi = GetComponent<Rigidbody2D> ();
			_control = new Control ();
			_physicCollider = GetComponent<CircleCollider2D> ();
			// DownCollider is found by name across the whole scene, once. showHanging lines it up
			// with the grab point.
			_downCollider = GameObject.Find ("DownCollider").transform;
			Debug.Log ("Collider PLayer Grab: " + _downCollider);
			_initGravity = _rigi.gravityScale;
			_parentInit = transform.parent;
			enabled = true;
		}

		private void Update ()
		{
			// Button 6 is read here only while the player cannot move. A ledge grab then climbs,
			// and a rope grab releases.
			if (!_player.canMove) {
				if (_isGrab) {
					_control.detectButtonDown (6, upPlatform);
				} else if (_grabRope) {
					_control.detectButtonDown (6, releaseGrab);
				}
			}

			// Climb motion is per frame and not scaled by time. Each frame adds 5 up and
			// _direction sideways, for example (-1, +5) when _direction is -1, until the vertical
			// clip ends.
			if (_canImpulse) {
				transform.position += Vector3.up * 5f;
				transform.position += _direction * Vector3.right;
			}
		}
		public void upPlatform (string msg)
		{
			Debug.Log ("<color=blue> upPlatform: " + _isHanging + " </color>");
			// _isHanging makes this run once. The collider is turned off during the climb, and
			// jumping stays blocked until the horizontal clip ends.
			if (!_isHanging) {
				_isHanging = true;
				_player.animationManager.play ("Haimrik_HangingPUpVert", completedAnimation);
				_canImpulse = true;
				_physicCollider.enabled = false;
				_player.canJump = false;
			}
		}
		public void fallPlatform (string msg)
		{
			Debug.Log ("<color=blue> fallPlatform: " + _isHanging + " </color>");
			// Does nothing while hanging, so code that ends a climb clears _isHanging first, as
			// finishedHangingUp does.
			if (!_isHanging) {
				_player.doingAction = false;
				_player.setCanMove (true);
				_rigi.velocity = Vector2.zero;
				_rigi.gravityScale = _initGravity;
				_isGrab = false;
				_physicCollider.enabled = true;
				Debug.Log ("<color=blue> fallPlatform </color>");
			}
		}

		private void releaseGrab (string msg)
		{
			Debug.Log ("Show Release");

			// The callback from changeKinematic runs before the release. It stays stored until
			// changeKinematic replaces it.
			if (_actionAfterRelease != null)
				_actionAfterRelease ();
			
			_player.finalizeDoingAction ();
			_player.isJump = true;
			_player.isGrounded = false;
			_player.isRun = false;
			_player.isWalk = false;
			_player.setCanMove (true);
			_player.animationManager.play ("JumpStart", null);
			_rigi.isKinematic = false;
			_rigi.gravityScale = _initGravity;
			// Math.Sign gives -1, 0 or 1, so the impulse is (-500, 300), (0, 300) or (500, 300).
			// With no input the release goes straight up. restartGrab runs 0.55 s later to clear
			// the rope flag and show idle.
			int direction = Math.Sign(_player.inputX);
			Invoke ("restartGrab", 0.55f);
			_rigi.AddForce (new Vector2 (500 * direction, 300), ForceMode2D.Impulse);
			_grabObject.hideTrigger ();
			transform.parent = _parentInit;
			transform.localRotation = Quaternion.identity;

		}

		public IEnumerator finishedUp(){
			int direction = _player.isLeft ? -1 : 1;
			while(true){
				transform.position += Vector3.right * 2 * direction;
				Debug.Log ("<color=yellow>HangingUpHor While</color>"+_player.animationManager.currentAnimation);
				yield return null;
			}
		}

		private IEnumerator impulseToUp ()
		{
			while(_player.animationManager.currentAnimation != "Haimrik_Hanging" && _player.animationManager.currentAnimation != "Haimrik_HangingPUpHoriz"){
				transform.position += Vector3.up * 5f;
				Debug.Log ("<color=lime>HangingUpVer While Animation</color>"+ _player.animationManager.currentAnimation);
				yield return null;
			}
		}


		public void resetToChangeRoom ()
		{
			_player.transform.parent = null;
			// Hanging state is dropped before fallPlatform, because it restores gravity and
			// collider only when not hanging.
			if (_isHanging) {
				_canImpulse = false;
				_isHanging = false;
				_direction = 1;
				_player.canJump = true;
			}
			fallPlatform (string.Empty);
			transform.position = new Vector3 (transform.position.x, -400f,0f);
			_rigi.isKinematic = false;
			_rigi.gravityScale = _initGravity;
			_player.showIdle ();
			_player.setCanMove(true);
		}

		public void resetGeneral ()
		{
			// Calling Start here lets this run even if Unity has not called Start yet.
			if (_player == null)
				Start ();
			_player.transform.parent = null;
			_rigi.isKinematic = false;
			_rigi.gravityScale = _initGravity;
			_physicCollider.enabled = true;
			_isGrab = false;
			_isHanging = false;
		}

		public void showHanging (GameObject go = null)
		{
			Debug.Log ("<color=pink>Player Grab</color>");
			// A call while already hanging is ignored. Zero velocity and zero gravity below hold
			// the player in place.
			if (_isHanging)
				return;
			if (_player == null)
				return;
			_player.setCanMove (false);
			_player.animationManager.play ("Haimrik_Hanging", completedAnimation);
			_rigi.velocity = Vector2.zero;
			_rigi.gravityScale = 0f;
			if (go != null) {
				_grabObject = go.GetComponent<GrabObject> ();
				// With a GrabObject the player is parented to it and keeps its position. Otherwise
				// the player is snapped using the child points GrabPositionRight and
				// GrabPositionLeft.
				if (_grabObject != null) {
					transform.parent = go.transform;
				} else {
					Transform originRight = go.transform.FindChild ("GrabPositionRight");
					Transform originLeft = go.transform.FindChild ("GrabPositionLeft");
					Vector3 vector = Vector3.zero;
					if (originRight != null && originLeft != null) {
						float distanceLeft= 	Vector3.Distance (transform.position, originLeft.position);
						float distanceRight = 	Vector3.Distance (transform.position, originRight.position);
						// With both points, the nearer one is used; on a tie the left point wins.
						if (distanceLeft > distanceRight) {
							_pointGrab = originRight;
							_direction = 1;
						} else {
							_pointGrab = originLeft;
							_direction = -1;
						}

						vector = _pointGrab.position;
						// The player moves by the offset from DownCollider to the point. For
						// example, DownCollider at (10, 5) and the point at (12, 8) give disX = -2
						// and disY = -3, so the player moves by (+2, +3).
						float disX = _downCollider.position.x - vector.x;
						float disY = _downCollider.position.y - vector.y;
						Debug.Log ("disX: " + disX +" -- disY: "+disY);
						Vector3 newPos = transform.position;
						newPos.x -= disX;
						newPos.y -= disY;
						Debug.Log ("newX: " + newPos.x +" -- newY: "+newPos.y);
						transform.position = newPos;
					} else {
					
						// With neither point present, nothing is snapped, but the zero-gravity
						// hang has already started.
						if (originLeft == null && originRight == null)
							return;
						if (originLeft == null){
							_direction =-1;
							_pointGrab = originRight;
							Debug.Log ("Grab Right");
						}
						if (originRight == null){
							_pointGrab = originLeft;
							Debug.Log ("Grab Left");
						}
						vector = _pointGrab.position;
						float disX = _downCollider.position.x - vector.x;
						float disY = _downCollider.position.y - vector.y;
						Debug.Log ("disX: " + disX +" -- disY: "+disY);
						Vector3 newPos = transform.position;
						newPos.x -= disX;
						newPos.y -= disY;
						Debug.Log ("newX: " + newPos.x +" -- newY: "+newPos.y);
						transform.position = newPos;
					}
				}

			}
		}

		public void finishedHangingUp ()
		{
			Debug.Log ("<color=blue> finishedHangingUp: " + _isHanging + " </color>");
			_direction = 1;
			_isHanging = false;
			fallPlatform (string.Empty);
		}

		public void changeKinematic (bool isKin,Action release=null)
		{
			_rigi.isKinematic = isKin;
			_actionAfterRelease = release;
		}
			
		public void setObjectGrabbed (GrabObject go)
		{
			Debug.Log ("Grabbed Name: " + go.transform.parent.name);
			_grabObject = go;
		}

		private void restartGrab ()
		{
			_grabRope = false;
			_player.doingAction = false;
			_player.isIdle = false;
			_player.showIdle ();
		}

		private void completedAnimation (string name)
		{
			Debug.Log ("<color=blue> completedAnimation: " + _isHanging + " </color>");
			switch (name) {
			case "Haimrik_Hanging":
				// After the first hang clip, the idle hang loops unless a climb has already begun.
				// doingAction marks the player busy.
				if (!_canImpulse) {
					_player.animationManager.play ("Haimrik_HangingIdle", completedAnimation);
				}
				_player.doingAction = true;
				break;
			case "Haimrik_HangingPUpVert":
				Debug.Log ("<color=yellow> Entro a finalizar el HAIMRIK_HANGING_UP_VER </color>");
				_player.animationManager.play ("Haimrik_HangingPUpHoriz", completedAnimation);
				_canImpulse = false;
				if (_pointGrab != null) {
					// When the vertical climb ends, the player is placed on the grab point if one
					// was chosen, and the horizontal clip starts.
					transform.position = _pointGrab.position;
				}
				_pointGrab = null;
				break;
			case "Haimrik_HangingPUpHoriz":
				Debug.Log ("<color=orange> Entro a finalizar el HAIMRIK_HANGING_UP_HOR </color>");
				// The horizontal clip ends the climb: fallPlatform brings back gravity and
				// collider, and jumping is allowed again.
				finishedHangingUp ();
				_player.canJump = true;
				_player.doingAction = false;
				break;
			}
		}

		public bool isGrab {
			get {
				return _isGrab;
			}
			set {
				_isGrab = value;
			}
		}

		public bool grabRope {
			get {
				return _grabRope;
			}
			set {
				_grabRope = value;
			}
		}

		public float initGravity {
			get {
				return _initGravity;
			}
		}

		public bool isHanging {
			get {
				return _isHanging;
			}
		}
	}
}
