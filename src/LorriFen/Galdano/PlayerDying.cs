/*
 * Runs the player's death and the level restart that follows it. showDying and customDying both
 * need PlayerMachine to accept DYING. Both recover from a trap fall and ignore a player already
 * dying. They then end sniper mode, stop movement, set isDying and fire the death start event. The
 * Dying or Death clip calls completedDying, which clears combat flags, restarts the level and
 * disables this component. A showDying without animation uses afterShowDying after 1 s instead.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerDying : MonoBehaviour
	{
		protected PlayerBase _player;
		private Rigidbody2D _rigi;
		protected CircleCollider2D _physicCollider;

		public PlayerDying ()
		{
		}

		private void Start ()
		{
			_player = GetComponent<PlayerBase> ();
			_rigi = GetComponent<Rigidbody2D> ();
			_physicCollider = GetComponent<CircleCollider2D> ();
			enabled = false;
		}

		public virtual void showDying (bool showAnim=true)
		{
			if (!PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.DYING)) {
				Debug.Log ("<color=red>PlayerDying.showDying - checkState DYING es falso.</color>");
				return;
			}

			_player.soundControllerEntity.play(WordEntityState.DYING,0);

			// Trap-fall recovery runs before the isDying check, so even a repeated call
			// straightens the body, stops its motion and re-enables the collider. The dying sound
			// above also plays on every call that passes the state check.
			if(_player.isTrapFall){
				_rigi.constraints = RigidbodyConstraints2D.FreezeRotation;
				transform.eulerAngles = Vector3.zero;
				_rigi.velocity = Vector3.zero;
				_rigi.angularVelocity = 0f;
				_physicCollider.enabled = true;
				_player.isTrapFall = false;
			}
			
			if (_player.isDying) {
				Debug.Log ("<color=red>PlayerDying.showDying - no reproduce muerte porque ya esta muriendo.</color>");
				return;
			}

			if (_player.sniperMode.enabled)
				_player.sniperMode.endSniperMode ();
			_player.sniperMode.enabled = false;
			_player.activeMovement (false);
			_player.activeJump (false);
			_player.activeDown (false);

			_player.isDying = true;
			_player.isJump = _player.canMove = false;
			_player.tutorialDetector.removeTutorials ();
			_player.playerAttack.restartPlayerProcess ();
			// With showAnim false no clip plays. afterShowDying restarts the level after 1 s and,
			// unlike completedDying, leaves this component enabled.
			if (showAnim) {
				showAnimDying ();
			} else
				Invoke ("afterShowDying", 1f);
			GameController.instance.gameStatsPlusValueDeath ();
			_player.launchDeathStartEvent ();
		}

		protected virtual void showAnimDying(){
			_player.animationManager.play ("Dying", completedDying);
		}

		/// <summary>
		/// Plays Death instead of Dying. It skips the sound, the down disable, tutorial removal,
		/// the attack reset and the death stat.
		/// </summary>
		public void customDying(){
			if (!PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.DYING))
				return;
			if(_player.isTrapFall){
				_rigi.constraints = RigidbodyConstraints2D.FreezeRotation;
				transform.eulerAngles = Vector3.zero;
				_rigi.velocity = Vector3.zero;
				_rigi.angularVelocity = 0f;
				_physicCollider.enabled = true;
				_player.isTrapFall = false;
			}
			Debug.Log("---custom death1--- ");
			if (_player.isDying)
				return;
			if (_player.sniperMode.enabled)
				_player.sniperMode.endSniperMode ();
			_player.sniperMode.enabled = false;
			_player.activeMovement (false);
			_player.activeJump (false);
			_player.isDying = true;
			_player.isJump = _player.canMove = false;
			Debug.Log("---custom death2--- ");
			_player.animationManager.play ("Death", completedDying);
			_player.launchDeathStartEvent ();
		}

		protected void completedDying(string name){
			Debug.Log("<color=yellow>completedDying</color>");
			_player.detectCollision.stopMovement = false;
			_player.activeMovement (false);
			_player.activeFlip (false);
			_player.activeDown (false);
			_player.activeAttack (false);
			// Clearing isDying here lets a later death run its full path again.
			_player.isAttackHand = _player.inCustomUpAttack = _player.inCustomAttackAnimation = _player.isDashing = _player.isAttack = _player.isDying = false;
			_player.levelsManager.restartLevel ();
			_player.control.stopVibration ();
			_player.finalizeCurrentEntities ();

			enabled = false;
		}

		private void afterShowDying(){
			_player.finalizeCurrentEntities ();
			_player.detectCollision.stopMovement = false;
			_player.isAttackHand = _player.isDashing = _player.isAttack = _player.isDying = false;
			_player.levelsManager.restartLevel ();
		}
	}
}
