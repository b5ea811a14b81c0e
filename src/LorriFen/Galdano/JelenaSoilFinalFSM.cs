/*
 * Trap state machine that decides which state changes are allowed and runs the side effects of
 * leaving and entering each state. validateNextState accepts or rejects a proposal based on
 * currentState, exitStateProcessing acts on previousState, and enterStateProcessing plays the
 * animation and sound for currentState. The AI is cast to TrapAI when APPEAR is left, and to
 * Jelena_Soil_Final when ATTACK is left or DEAD is entered, so the attached AI must be of those
 * types. Entering DYING or DEAD also drives the autonomous entity's death handlers.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class JelenaSoilFinalFSM : TrapFSM {
		#region INITIALIZATION METHODS
		/// <summary>
		/// Initializes a new instance of the <see cref="JelenaSoilFinalFSM"/> class.
		/// </summary>
		public JelenaSoilFinalFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base (entity, ai, animations, soundController){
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
				// From APPEAR, IDLE is always accepted, but ATTACK only once the "appear"
				// animation has completed and the player is live.
				if (newState == WordEntityState.IDLE || (newState == WordEntityState.ATTACK && validateAnimationCompleted("appear") && _entity.playerIsLive)){
					return true;
				}
				break;


			case WordEntityState.IDLE:
				// Because && binds tighter than ||, the player-live check guards only ATTACK, and
				// HURT or DYING are accepted from IDLE regardless.
				if (newState == WordEntityState.ATTACK && _entity.playerIsLive  || newState == WordEntityState.HURT || newState == WordEntityState.DYING){
					return true;
				}
				break;


			case WordEntityState.HURT:
				if (newState == WordEntityState.IDLE || newState == WordEntityState.DYING){
					return true;
				}
				break;


			case WordEntityState.ATTACK:
					if (newState == WordEntityState.IDLE || newState == WordEntityState.HURT || newState == WordEntityState.DYING){
					return true;
				}
				break;

			case WordEntityState.DYING:
				if (newState == WordEntityState.DEAD){
					return true;
				}
				break;


			// No proposal is accepted here, so the case falls through to return false.
			case WordEntityState.DEAD:
				// Until the trap is destroyed, the only way to change its current state is from its finalize() method.

				break;


			default:
				// An unknown state is reported and the proposal is rejected.
				showDefaultStateMessage<TrapFSM>();
				break;
			}

			return false;
		}


		protected override void exitStateProcessing(){

			switch (previousState){

			case WordEntityState.NONE:
				break;


			// Leaving APPEAR re-evaluates whether the trap should attack, through the TrapAI cast.
			case WordEntityState.APPEAR:
				((TrapAI)_ai).validateAttackConditions();
				break;


			case WordEntityState.IDLE:
				break;


			case WordEntityState.HURT:
				break;


			// Each exit from ATTACK restarts the AI's rest period before the next attack.
			case WordEntityState.ATTACK:
				((Jelena_Soil_Final)_ai).setAttackRestTime();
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
				_animations.showAttack(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;


			case WordEntityState.DYING:
				_animations.showDying(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				// Colliders are switched off and hit points are forced to zero before the dying
				// handler runs, so the handler sees an entity that can no longer be hit.
				_entity.enableAllColliders(false);
				_entity.setHitPointsToZero();
				_entity.ToAutonomousEntity().entityDyingHandler();
				break;


			case WordEntityState.DEAD:
				_animations.showDead(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);


				
				((Jelena_Soil_Final)_ai).afterDead();

				
				// The AI's afterDead step runs before the entity's dead handler.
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
