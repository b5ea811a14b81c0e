/*
 * Specialises the mob state machine for this boss. Entering TELEPORT plays an animation chosen by
 * the substate. A transition table decides which state changes are accepted before the base rules
 * are consulted. Substates 1 and 2 are set back to 0 once their animation starts.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class CooperFSM : MobFSM {

		public CooperFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds soundController) : base(entity, ai, animations, movement, soundController) {
			_movement = movement;
		}

		/// <summary>
		/// Only TELEPORT substates 0, 1 and 2 are handled here, and each returns early, so the base
		/// entry logic never runs for them. Any other state or substate falls through to the base.
		/// </summary>
		protected override void enterStateProcessing(){
			switch (currentState) {
			case WordEntityState.TELEPORT: 
				switch (currentSubStateId) {
				case 0:
					_sounds.play (currentState, currentSubStateId);
					_animations.showTeleport (currentSubStateId);
					return;
				case 1:
					_movement.stop ();
					_animations.animator.Play ("Cooper_exitPortal");
					// Substate 0 is restored after the exit animation starts, so while the state
					// stays TELEPORT, chaseAfterPlayerTeleported treats the boss as busy.
					currentSubStateId = 0;
					return;
				case 2:
					_animations.animator.Play ("Copper_blur");
					currentSubStateId = 0;
					return;
				}
				break;
			default:
				break;
			}

			base.enterStateProcessing ();
		}

		protected override bool validateNextState (WordEntityState newState, int nextSubstateIndex)
		{ 
			// A move into DYING is accepted from any state except DYING and DEAD. From those two
			// states the request goes on to the table and the base checks.
			if (currentState != WordEntityState.DYING && currentState != WordEntityState.DEAD && newState == WordEntityState.DYING) {
				return true;
			}

			Debug.Log ("currentState: " + currentState);
			Debug.Log ("newState: " + newState);
			Debug.Log ("currentSubStateId: " + currentSubStateId);

			switch (currentState) {
				case WordEntityState.TURN:
					// From TURN and from HURT, TELEPORT is accepted only with a nonzero substate.
					// Substate 0, which teleported() proposes, is left to the base rules.
					if (newState == WordEntityState.IDLE 
						|| newState == WordEntityState.CHASE 
						|| (newState == WordEntityState.TELEPORT && nextSubstateIndex != 0)
						|| newState == WordEntityState.TURN)
						return true;			
					break;
				case WordEntityState.IDLE:
					if (newState == WordEntityState.TELEPORT)
						return true;
					break;
				case WordEntityState.TELEPORT:
					if (newState == WordEntityState.IDLE 
						|| newState == WordEntityState.TELEPORT)
						return true;	
					break;
				case WordEntityState.HURT:
					if ((newState == WordEntityState.TELEPORT && nextSubstateIndex != 0) 
						|| newState == WordEntityState.CHASE)
						return true;
					break;
			}

			// A change the table does not accept, including any change out of a state it does not
			// list, is decided by the base machine.
			return base.validateNextState (newState, nextSubstateIndex);
		}
	}
}
