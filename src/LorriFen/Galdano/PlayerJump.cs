/*
 * Makes the player jump on button 6 and steers it in the air. showJump needs PlayerMachine to
 * accept JUMP; it then sets the jump flags, plays JumpStart and applies an impulse. Update reads
 * axis 0 every frame and, during a jump, passes a target horizontal velocity to PlayerMovement.
 * deactiveJump clears the flags.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerJump : MonoBehaviour
	{
		protected Control _control;
		protected PlayerBase _player;
		private Rigidbody2D _rigi;
		protected PlayerMovement _movement;
		protected Flip _flip;
		protected bool _isJump;
		protected float _inputX;
		protected int flip;
		protected int _jumpPower = 600;
		protected int _jumpPowerX = 15;
		protected float _speed = 500f;


		public PlayerJump ()
		{
		}

		private void Start ()
		{
			_control = new Control ();
			_player = GetComponent<PlayerBase> ();
			_movement = GetComponent<PlayerMovement> ();
			_rigi = GetComponent <Rigidbody2D> ();

		}

		protected void Update ()
		{
			_control.detectButtonDown (6, showJump);
			_inputX = _player.control.detectAxis (0);

			// While airborne with input, horizontal velocity is steered each frame. With speed > 0
			// the target is 500 or -500 by the input's sign, otherwise 0. It is passed to
			// applyVelocity with the current x velocity.
			if (_isJump && _inputX!=0f) {
				flip =  _player.isLeft ? -1 : 1;
				float xVelocity = 0f;
				if (_player.speed > 0f)
					xVelocity = Vector2.right.x * _speed * Mathf.Sign (_inputX);
				
				_movement.applyVelocity (xVelocity, _rigi.velocity.x);

				if (_inputX > 0f) {
					_player.isMovingRight = true;
					_player.isMovingLeft = false;
				} else {
					_player.isMovingRight = false;
					_player.isMovingLeft = true;
				}
			}
		}

		public virtual void showJump(string message=""){
			// Returns only when the component is disabled and no jump is active, so a disabled
			// component still runs this during a jump.
			if (!enabled&&!_isJump)
				return;
			if (!PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.JUMP)) {
				return;
			}
			_isJump = true;
			_player.isJump = true;
			_player.activeMovement (false);
			_player.isGrounded = false;
			_player.animationManager.play ("JumpStart");
			_player.soundControllerEntity.play(WordEntityState.JUMPING,0);

			// With no input the impulse is (0, 600). With input and speed > 0 it is (15, 600)
			// facing right or (-15, 600) facing left. Facing decides the sign, not the input.
			if (_inputX == 0f) {
				applyForce (0f, _jumpPower,true);
			} else {
				flip =  _player.isLeft ? -1 : 1;
				if (_player.speed > 0f) {
					applyForce (_jumpPowerX * flip, _jumpPower,true);
				} else {
					applyForce (0f, _jumpPower,true);
				}
			} 
		}
		public void applyForce (float x, float y, bool isImpulsed=false)
		{
			Vector2 jumpForce = new Vector2 (x, y);
			if (isImpulsed)
				_rigi.AddForce (jumpForce,ForceMode2D.Impulse);
			else
				_rigi.AddForce (jumpForce);
		}

		public virtual void deactiveJump ()
		{
			// Looks up the player so this also works before Start.
			if (_player == null)
				_player = GetComponent<PlayerBase> ();
			_isJump = false;
			_player.isJump = false;
		}

		public bool isJump {
			get {
				return _isJump;
			}
			set {
				_isJump = value;
			}
		}

		public int jumpPower {
			get {
				return _jumpPower;
			}
			set {
				_jumpPower = value;
			}
		}

		public int jumpPowerX {
			get {
				return _jumpPowerX;
			}
			set {
				_jumpPowerX = value;
			}
		}
	}
}
