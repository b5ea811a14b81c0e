/*
 * Revives the player after death. showRebirth needs PlayerMachine to accept REBIRTH and this
 * component to be enabled. It restores the collider and falling flags, flips a left-facing player,
 * plays Rebirth, adds a sound after 0.5 s and starts a camera fade. completeRebirthAnim finishes
 * the revival and disables both PlayerDying and this component.
 */
using UnityEngine;

namespace LorriFen.Galdano
{	
	public class PlayerRebirth : MonoBehaviour
	{
		PlayerBase _player;
		private Flip _flip;
		private LifeBar2 _lifeBar;
		private PlayerDying _dying;

		public PlayerRebirth ()
		{
		}

		private void Start ()
		{
			_player = GetComponent<PlayerBase> ();
			_flip = GetComponent<Flip> ();
			_lifeBar = GetComponent<LifeBar2> ();
			_dying = GetComponent<PlayerDying> ();
			enabled = false;
		}

		public virtual void showRebirth ()
		{
			if (!PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.REBIRTH)) {
				return;
			}
			// Start disables this component, so other code must enable it before a rebirth can
			// play.
			if (!enabled) {
				return;
			}
			Debug.Log ("<color=red>ShowRebirth Player: " + _player + "</color>");
			Debug.Log ("<color=red>Show PhysicCollider: " + _player.physicCollider + "</color>");
			_player.physicCollider.enabled = true;
			_player.canJump = _player.canDown = false;

			_player.getFirstDown = false;
			_player.isFallingObstacle = _player.isFalling = false;
			_player.activeMovement (false);
			_player.finalizeCurrentEntities ();
			// A left-facing player is flipped with flipWithoutRestrict before the clip.
			if (_player.isLeft) {
				_flip.flipWithoutRestrict ();
			}
			_player.animationManager.play ("Rebirth", completeRebirthAnim);
			Invoke ("soundRebirth", 0.5f);
			Camera.main.GetComponent<Fade> ().startFade (true, 1f, 0f);
		}

		private void soundRebirth(){
			_player.soundControllerEntity.play(WordEntityState.APPEAR,2);
		}

		//metimos aca las cosas que queramos que pase cuando termina la animacion
		public virtual void completeRebirthAnim (string msg)
		{	_player.completedRebirth(string.Empty);
			_player.nameLifeBar.reset ();
			_player.launchRebirthEndEvent ();
			_player.control.stopVibration ();
			Debug.Log ("<color=red>Entro al complete de la animacion de playerRebirth</color>");
			_player.isDying = false;
			// Disabling both components here means the next rebirth again needs this one enabled
			// first.
			_dying.enabled = false;
			enabled = false;
		}

	}
}
