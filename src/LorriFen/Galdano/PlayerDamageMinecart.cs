/*
 * Ends a damage sequence for the minecart player. If an artifact is being manipulated, it releases
 * the action button and ends the manipulation, then clears all action flags. A surviving player
 * gets controls back and the idle-waiting pose; vibration stops and the component disables itself
 * in every case.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class PlayerDamageMinecart : PlayerDamage {

		protected override void completedDamage(string name){
			Debug.Log ("completedDamage");

			var playerMinecart = _player.GetComponent<PlayerMinecart>();
			Debug.Log("artifactMinecart: " + playerMinecart.artifactMinecart);
			if(playerMinecart.artifactMinecart != null) {
				playerMinecart.artifactMinecart.releaseActionButton(Artifact.ActivationButton.Action);
				playerMinecart.endArtifactManipulation();
			}

			_player.isDamage = _player.isCover = _player.inCustomUpAttack = _player.inCustomAttackAnimation = _player.isDashing =  _player.isThrow = false;
			_player.doingAction = _player.isDown = false;
			_player.canJump = true;
			_player.isJump = false;

			// At zero health, movement, attack, and down stay disabled.
			if(_player.health > 0){
				_player.activeMovement(true);
				_player.activeAttack(true);
				_player.activeDown(true);

				// Flip is restored only when no minecart artifact remains attached.
				if(playerMinecart.artifactMinecart == null) {
					_player.activeFlip(true);
				}

				_player.playerDown.cancelDown(string.Empty);
				_player.showIdleWaiting();
			}

			_control.stopVibration();
			this.enabled = false;
		}
	}
}
