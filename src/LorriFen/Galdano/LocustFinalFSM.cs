/*
 * Final locust state machine with rules like LocustFSM, plus its own exit and enter processing.
 * IDLE may go to DYING from either substate. Leaving ATTACK sets the rest time through TrapAI, and
 * entering ATTACK stops the player's movement. Entering DYING disables colliders, zeroes hit
 * points and calls the dying handler, and entering DEAD calls the dead handler.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class LocustFinalFSM : TrapFSM {
		#region INITIALIZATION METHODS
		/// <summary>
		/// Initializes a new instance of the <see cref="LocustFinalFSM"/> class.
		/// </summary>
		public LocustFinalFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base (entity, ai, animations, soundController){
		}
		#endregion

		#region OVERRIDE METHODS
		protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex){

			switch (currentState){

			case WordEntityState.NONE:
				if (newState == WordEntityState.APPEAR){
					return true;
				}
				break;


			case WordEntityState.APPEAR:
				if (newState == WordEntityState.IDLE || (newState == WordEntityState.ATTACK && validateAnimationCompleted("appear"))){
					return true;
				}
				break;


			case WordEntityState.IDLE:
				// DYING is accepted from any IDLE substate, which the poison-soil path in
				// LocustFinalAI needs when it proposes DYING with substate 1.
				if ((currentSubStateId == 0 && newState == WordEntityState.ATTACK) || 
					(newState == WordEntityState.DYING)){
					return true;
				}else if (newState == WordEntityState.IDLE && currentSubStateId == 0 && nextSubstateIndex == 1){
					return true;
				}else if (newState == WordEntityState.IDLE && currentSubStateId == 1 && nextSubstateIndex == 0){
					return true;
				}
				break;


			case WordEntityState.ATTACK:
					// ATTACK to ATTACK is accepted, so a second attack can follow directly.
					if (newState == WordEntityState.IDLE || newState == WordEntityState.DYING || newState == WordEntityState.ATTACK){
					return true;
				}
				break;

			case WordEntityState.DYING:
				if (newState == WordEntityState.DEAD){
					return true;
				}
				break;


			case WordEntityState.DEAD:
				// Until the trap is destroyed, the only way to change its current state is from its finalize() method.
				break;


			default:
				// Unknown states are reported and the proposal is rejected.
				showDefaultStateMessage<LocustFSM>();
				break;
			}

			return false;
		}		



		protected override void exitStateProcessing(){

			switch (previousState){

			case WordEntityState.NONE:
				break;


			case WordEntityState.APPEAR:
				break;


			case WordEntityState.IDLE:
				break;


			case WordEntityState.HURT:
				break;


			case WordEntityState.ATTACK:
				((TrapAI)_ai).setAttackRestTime();
				break;


			case WordEntityState.DYING:
				break;


			case WordEntityState.DEAD:
				// Until the trap is destroyed, the only way to change its current state is from its finalize() method.
				break;


			default:
				showDefaultStateMessage<TrapFSM>();
				break;
			}
		}
			

		protected override void enterStateProcessing(){

			switch (currentState){

			case WordEntityState.NONE:
				break;


			case WordEntityState.APPEAR:
				_entity.enableAllColliders(true);
				_animations.showAppear(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;


			case WordEntityState.IDLE:
				_animations.showIdle(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;


			case WordEntityState.HURT:
				_animations.showHurt(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;


			case WordEntityState.ATTACK:
				// The player is stopped here as well as in the AI, so any route into ATTACK
				// freezes movement.
				_entity.level.levelsManager.player.setCanMove(false);
				_animations.showAttack(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;


			case WordEntityState.DYING:
				_animations.showDying(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				// Colliders go off and hit points drop to zero before the dying handler runs.
				_entity.enableAllColliders(false);
				_entity.setHitPointsToZero();
				_entity.ToAutonomousEntity().entityDyingHandler();
				break;


			case WordEntityState.DEAD:
				_animations.showDead(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				// DEAD only plays its animation and sound and calls the dead handler; this FSM has
				// no AI-specific post-death step.
				_entity.ToAutonomousEntity().entityDeadHandler();
				break;


			default:
				showDefaultStateMessage<TrapFSM>();
				break;

			}
		}
		#endregion
	}
}
