/*
 * States for the Sheryan tower: it appears, idles, is hurt and dies, and DEAD is final. Entering
 * DYING plays the dying animation and sound, turns colliders off, notifies the entity and starts
 * the AI's lateral dying effect.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class SheryanTowerFSM : WallFSM {

		public SheryanTowerFSM (WordEntity entity, WordEntityAI ai, WordEntityAnimations animations,WordEntitySounds soundController) : base (entity, ai, animations, soundController) {

		}

		/// <summary>
		/// HURT is entered from IDLE and returns to IDLE or goes to DYING; DYING leads only to
		/// DEAD.
		/// </summary>
		protected override bool validateNextState (WordEntityState newState, int nextSubstateIndex) {
			switch (this.currentState) {
			case WordEntityState.NONE:
				if (newState == WordEntityState.APPEAR || newState == WordEntityState.IDLE) {
					return true;
				}
				break;
			
			case WordEntityState.APPEAR:
				if (newState == WordEntityState.IDLE) {
					return true;
				}
				break;
			
			// IDLE accepts only HURT or DYING, so proposing IDLE while idle is rejected.
			case WordEntityState.IDLE:
				if (newState == WordEntityState.HURT || newState == WordEntityState.DYING) {
					return true;
				}
				break;
			
			case WordEntityState.HURT:
				if (newState == WordEntityState.IDLE || newState == WordEntityState.DYING) {
					return true;
				}
				break;
			
			case WordEntityState.DYING:
				if (newState == WordEntityState.DEAD) {
					return true;
				}
				break;
			
			// DEAD accepts no transition.
			case WordEntityState.DEAD:
				break;
				
			default:
				this.showDefaultStateMessage<WallFSM> ();
				break;
			}

			return false;		
		}

		protected override void enterStateProcessing () {
			switch (this.currentState) {
			case WordEntityState.NONE:
				break;
			
			case WordEntityState.APPEAR:
				this._entity.enableAllColliders (true);
				this._animations.showAppear (this.currentSubStateId);
				break;
			
			case WordEntityState.IDLE:
				this._animations.showIdle (this.currentSubStateId);
				this._entity.enableAllColliders (true);
				break;
				
			case WordEntityState.HURT:
				this._animations.showHurt (this.currentSubStateId);
				break;
			
			case WordEntityState.DYING:
				this._animations.showDying (this.currentSubStateId);
				this._sounds.play (this.currentState, this.currentSubStateId);
				this._entity.enableAllColliders (false);
				// After the entity is notified, the AI's lateral dying starts; the AI must be a
				// SheryanTowerAI, since with any other AI the cast gives null and the call throws.
				this._entity.ToAutonomousEntity ().entityDyingHandler ();
				(this._ai as SheryanTowerAI).showLateralDying ();
				break;
			
			case WordEntityState.DEAD:
				this._animations.showDead (this.currentSubStateId);
				this._entity.ToAutonomousEntity ().entityDeadHandler ();
				break;
				
			default:
				this.showDefaultStateMessage<WallFSM> ();
				break;
			}
		}

		/// <summary>
		/// No state does anything on exit; only an unknown previous state logs the default message.
		/// </summary>
		protected override void exitStateProcessing () {
			switch (this.previousState) {
			case WordEntityState.NONE:
				break;
			
			case WordEntityState.APPEAR:
				break;
			
			case WordEntityState.IDLE:
				break;
				
			case WordEntityState.HURT:
				break;
			
			case WordEntityState.DYING:
				break;
				
			case WordEntityState.DEAD:
				break;
				
			default:
				this.showDefaultStateMessage<WallFSM> ();
				break;
			}
		}
	}
}
