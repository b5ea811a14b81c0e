/*
 * Transition rules for a locust trap whose IDLE state has two substates. Only validateNextState is
 * overridden, so enter and exit behaviour comes from TrapFSM. Substate 0 is the only one that can
 * attack and substate 1 the only one that can die. The trap moves between the two by proposing
 * IDLE with the other substate index.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class LocustFSM : TrapFSM {
		#region INITIALIZATION METHODS
		/// <summary>
		/// Initializes a new instance of the <see cref="LocustFSM"/> class.
		/// </summary>
		public LocustFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base (entity, ai, animations, soundController){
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


			// For example, IDLE/0 to ATTACK is accepted and IDLE/0 to DYING is rejected, while
			// IDLE/1 to DYING is accepted and IDLE/1 to ATTACK is rejected.
			case WordEntityState.IDLE:
				if ((currentSubStateId == 0 && newState == WordEntityState.ATTACK) || 
					(currentSubStateId == 1 && newState == WordEntityState.DYING)){
					return true;
				}else if (newState == WordEntityState.IDLE && currentSubStateId == 0 && nextSubstateIndex == 1){
					return true;
				}else if (newState == WordEntityState.IDLE && currentSubStateId == 1 && nextSubstateIndex == 0){
					return true;
				}
				break;


			case WordEntityState.ATTACK:
					// ATTACK to ATTACK is accepted, so an attack can be restarted.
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



		#endregion
	}
}
