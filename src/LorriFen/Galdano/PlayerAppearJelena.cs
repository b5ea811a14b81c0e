/*
 * Runs a respawn appearance for one character. It proceeds only in the APPEAR state, stops the
 * body, and flips both the sprite and the facing flag. It finishes at once on the first call and
 * through the rising-up animation on later calls.
 */
using System;
using UnityEngine;
using Rewired;

namespace LorriFen.Galdano
{
	public class PlayerAppearJelena : PlayerAppear
	{
		public bool _firstAppear = false;
		
		public override void showAppear(bool isTeleporter)
		{
			if(PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.APPEAR) == false)
			{
				return;
			}

			UnderwaterAI underwateAI = UnityEngine.Object.FindObjectOfType<UnderwaterAI>();
			if(underwateAI != null && underwateAI.state == true)
			{
				// Records the swim appear name while an underwater AI reports its state as true.
				_currentAppear = "Haimrik_appear_swim";
			}


			if(_soundController != null)
			{
				_soundController.play(WordEntityState.APPEAR, 0);
			}

			this._player.rigibody.velocity = Vector2.zero;
			Vector3 scale = base.gameObject.transform.localScale;
			// The x scale and isLeft are flipped together so the sprite and the facing flag stay
			// in step.
			scale.x *= -1;
			base.gameObject.transform.localScale = scale;
			this._player.isLeft = !this._player.isLeft;

			if(_firstAppear == false)
			{
				_firstAppear = true;
				finishedAppear(string.Empty);
			}
			else
			{
				this._player.animationManager.play("Haimrik_risingUp", finishedAppear);
			}
		}
		
		protected override void finishedAppear(string name)
		{
			base.finishedAppear(name);
			// After the base finish, mixed movement input is switched off for the player.
			this._player.mixInputMovement = false;
		}
	}
}
