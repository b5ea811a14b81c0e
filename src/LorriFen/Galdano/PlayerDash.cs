/*
 * Runs a grounded dash left or right from buttons 8 and 9, which Control polls every frame. A dash
 * starts only if avoidDash allows it and PlayerMachine accepts DASH. It then sets the player's
 * dash flags, plays a front or back clip based on facing, and applies an impulse. Timed callbacks
 * run the cooldown: finished returns control after 0.5 s, and delay re-allows dashing 0.5 s later.
 * cancelDash stops that sequence at any time.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerDash : MonoBehaviour
	{
		private PlayerBase _player;
		private Control _control;
		private PlayerJump _playerJump;
		private Rigidbody2D _rigi;

		private bool _canForceDash = true;
		private bool _canDash = true;
		public float forceX = 700f;
		public float forceY = 300f;

		public PlayerDash()
		{
		}

		private void Start ()
		{
			_player = GetComponent<PlayerBase> ();
			_playerJump = GetComponent<PlayerJump> ();
			_rigi = GetComponent<Rigidbody2D> ();
			_control = new Control ();
		}

		private void Update ()
		{
			// These callbacks can be reached on many frames in a row. avoidDash and _canDash keep
			// a second dash from starting until the cooldown clears.
			_control.detectButton (8, showDashLeft);
			_control.detectButton (9, showDashRight);
		}
		private void showDashRight (string isRigth)
		{
			if (avoidDash ())
				return;
			_player.resetAttack();
			_player.canIdle = _player.isDashing = true;
			_player.isAttackHand = _player.isAttack = _player.isRun = _player.isIdle = false;
			_player.activeMovement (false);
			_player.isMovingRight = true;
			_control.stopVibration ();
			// Facing picks the clip. Dashing right plays DashFront when getFlip() > 0 and DashBack
			// when it is <= 0. showDashLeft uses the opposite pairing.
			if (_player.getFlip() > 0) {
				_player.animationManager.play ("DashFront");
			} else {
				_player.animationManager.play ("DashBack");
			}
			_player.soundControllerEntity.play(WordEntityState.TAUNT,0);

			dashRight (_player.getFlip());
			_player.activeFlip (false);
		}
		private void showDashLeft (string isRigth)
		{
			if (avoidDash ())
				return;
			_player.resetAttack();
			_player.canIdle = _player.isDashing = true;
			_player.isAttackHand = _player.isAttack = _player.isRun = _player.isIdle = false;
			_player.activeMovement (false);
			_player.isMovingLeft = true;
			_control.stopVibration ();
			if (_player.getFlip() > 0) {
				_player.animationManager.play ("DashBack");
			} else {
				_player.animationManager.play ("DashFront");
			}
			_player.soundControllerEntity.play(WordEntityState.TAUNT,0);

			dashLeft (_player.getFlip());
			_player.activeFlip (false);
		}
		private bool avoidDash ()
		{
			Debug.Log ("<color=red>avoidDash</color>");
			if (_player.isCutScene || !_canDash || !_player.isGrounded) {
				return true;
			}
			// Once the flag checks pass, the dash goes ahead only if PlayerMachine's checkState
			// accepts DASH.
			return !PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.DASH);
		}
		private void dashRight (int flip)
		{
			_canDash = false;
			// Velocity is zeroed so the impulse alone sets the dash. With default values and speed
			// > 0, the impulse is (700, 300) in the body's local axes; otherwise it is (0, 300), a
			// vertical hop.
			_rigi.velocity = Vector3.zero;
			if (_player.speed > 0f) {
				_rigi.AddRelativeForce (new Vector2 (forceX, forceY), ForceMode2D.Impulse);
			} else {
				_rigi.AddRelativeForce (new Vector2 (0, forceY), ForceMode2D.Impulse);
			}
			// Invoke finds the method by its name string, so renaming finished or delay silently
			// stops these callbacks.
			Invoke ("finished", 0.5f);
		}
		private void dashLeft (int flip)
		{
			_canDash = false;
			_rigi.velocity = Vector3.zero;
			if (_player.speed > 0f) {
				_rigi.AddRelativeForce (new Vector2 (-forceX, forceY), ForceMode2D.Impulse);
			} else {
				_rigi.AddRelativeForce (new Vector2 (0, forceY), ForceMode2D.Impulse);
			}
			Invoke ("finished", 0.5f);
		}
		private void finished ()
		{
			// While drowned, delay is never scheduled, so _canDash stays false until cancelDash or
			// canDashTrue runs.
			if(_player.isDrowned)
				return;
			// Cooldown timing: finished runs 0.5 s after the dash and delay 0.5 s after that.
			// Dashing returns about 1 s after the start, and only if canForceDash is true.
			Invoke ("delay", 0.5f);
			_player.isDashing = false;
			_player.lockLeft = false;
			_player.lockRight = false;
			_player.isMovingLeft = _player.isMovingRight = false;
			// Dash flags are cleared first. If appear, dying or damage is active, movement, flip
			// and jump stay off here.
			if (_player.playerAppear.enabled||_player.playerDying.enabled||_player.playerDamage.enabled)
				return;
			_player.canMove = true;
			_player.activeMovement (true);
			_player.activeFlip (true);
			_player.activeJump (true);
		}
		public void cancelDash ()
		{
			// CancelInvoke with no arguments drops both a pending finished and a pending delay, so
			// _canDash is set here directly. The null checks allow a call before Start.
			CancelInvoke ();
			_canDash = true;
			if (_rigi != null)
				_rigi.velocity = Vector3.zero;
			if (_player != null)
				_player.isDashing = false;
		}

		private void delay ()
		{
			if (canForceDash)
				_canDash = true;
		}
		public void canDashTrue ()
		{
			_canDash = true;
		}
			
		public bool canForceDash {
			get {
				return _canForceDash;
			}
			set {
				_canForceDash = value;
			}
		}
	}
}
