/*
 * Plays the player's appear animation once the player state machine allows the APPEAR state, then
 * hands control back when it ends: flip, movement, down and attack are restored, or the zoom idle
 * is shown, and isAppear is cleared.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerAppear:MonoBehaviour
	{
		
		protected PlayerBase _player;
		protected WordEntitySounds _soundController;
		protected String _currentAppear = "Appear";
		
		/// <summary>
		/// The component is disabled here and again at the end of finishedAppear.
		/// </summary>
		void Awake(){
			_player = GetComponent<PlayerBase>();
			_soundController = GetComponent<WordEntitySounds>();
			this.enabled = false;

		}
		
		public virtual void showAppear(Boolean isTeleporter){
			if(!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.APPEAR)){
				return;
			}

			UnderwaterAI undAi = GameObject.FindObjectOfType<UnderwaterAI>();
			// The swim animation name is never set back to Appear in this class, so it stays in
			// effect for later calls on this instance.
			if (undAi != null && undAi.state) {
				_currentAppear = "Haimrik_appear_swim";
			}

			if(_soundController != null && ! isTeleporter){
				
				_soundController.play(WordEntityState.APPEAR, 0);
			}
			
			this._player.rigibody.velocity = Vector3.zero;
			
			this._player.animationManager.play(_currentAppear, finishedAppear);
		}
		
		protected virtual void finishedAppear(String name){
			if(!_player.inZoomMode){
				
				_player.activeFlip(true);
				_player.activeMovement(true);
				_player.activeFlip(true);
				_player.activeDown(true);
				
				if(_player.playerDamage.enabled){
					_player.playerDamage.enabled = false;	
				}
				
				_player.activeAttack(true);
			}
			else{
				_player.showIdleAfterCameraZoom();
			}
			
			_player.isAppear = false;
			
			this.enabled = false;
		}
	}
}
