/*
 * Holds the artifact state machine. A fixed transition table decides which proposed states are
 * accepted. Entering a state plays the matching animation and sound for the current substate.
 * APPEAR enables colliders, DEAD disables them, and DYING notifies the summon. Leaving
 * USE_COMPLETED or USE_FAILED calls back into the owning ArtifactAI.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ArtifactFSM: WordEntityFSM {
		protected ArtifactUsingData[] _usingData;

		public ArtifactFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds sound): base(entity, ai, animations, sound) {
			_usingData = entity.ToArtifact().usingData;
		}

		#region State Validation

		/// <summary>
		/// Any pair not listed is rejected. For example, USE_START to IDLE returns false, so a use
		/// must pass through USE_COMPLETED or USE_FAILED. IDLE and ATTACK accept themselves, which
		/// lets the same state restart. DEAD accepts nothing.
		/// </summary>
		protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex) {
			switch(currentState) {
				case WordEntityState.NONE:
					if(newState == WordEntityState.APPEAR) {
						return true;
					}
					break;
				case WordEntityState.APPEAR:
					if(newState == WordEntityState.IDLE) {
						return true;
					}
					break;
				case WordEntityState.IDLE:
					if(newState == WordEntityState.USE_START || newState == WordEntityState.HURT || 
						newState == WordEntityState.DYING || newState == WordEntityState.ATTACK || newState == WordEntityState.IDLE) {
						return true;
					}
					break;
				case WordEntityState.USE_START:
					if(newState == WordEntityState.USE_COMPLETED || newState == WordEntityState.USE_FAILED) {
						return true;
					}
					break;
				case WordEntityState.USE_COMPLETED:
					if(newState == WordEntityState.IDLE) {
						return true;
					}
					break;
				case WordEntityState.USE_FAILED:
					if(newState == WordEntityState.IDLE) {
						return true;
					}
					break;
				case WordEntityState.HURT:
					if(newState == WordEntityState.IDLE) {
						return true;
					}
					break;
				case WordEntityState.DYING:
					if(newState == WordEntityState.DEAD) {
						return true;
					}
					break;
				case WordEntityState.ATTACK:
					if(newState == WordEntityState.IDLE || newState == WordEntityState.ATTACK) {
						return true;
					}
					break;
				case WordEntityState.DEAD:
					break;
			}
			return false;
		}

		#endregion

		#region State Manipulation

		/// <summary>
		/// Each state plays its animation and its sound with the current substate id, so the
		/// substate picks the animation and sound variant.
		/// </summary>
		protected override void enterStateProcessing() {
			switch(currentState) {
				case WordEntityState.NONE:
					break;
				case WordEntityState.APPEAR:
					_animations.showAppear(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					_entity.enableAllColliders(true);
					break;
				case WordEntityState.IDLE:
					_animations.showIdle(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					break;
				case WordEntityState.USE_START:
					_animations.showUseStart(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					break;
				case WordEntityState.USE_COMPLETED:
					_animations.showUseCompleted(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					break;
				case WordEntityState.USE_FAILED:
					_animations.showUseFailed(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					break;
				case WordEntityState.HURT:
					_animations.showHurt(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					break;
				case WordEntityState.DYING:
					_animations.showDying(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					// Assumes the entity also converts to a summon, since the result is used
					// without a check.
					_entity.ToSummon().entityDyingHandler();
					break;
				case WordEntityState.DEAD:
					_animations.showDead(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					_entity.enableAllColliders(false);
					break;
				case WordEntityState.ATTACK:
					_animations.showAttack(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					break;
			}
		}

		/// <summary>
		/// Only the two use-result states have exit work. The AI is reached through an as-cast, so
		/// the FSM's AI must be an ArtifactAI.
		/// </summary>
		protected override void exitStateProcessing() {
			switch(currentState) {
				case WordEntityState.NONE:
					break;
				case WordEntityState.APPEAR:
					break;
				case WordEntityState.IDLE:
					break;
				case WordEntityState.USE_START:
					break;
				// Passes the substate being left, so the AI knows which completion variant
				// finished.
				case WordEntityState.USE_COMPLETED:
					((_ai as ArtifactAI)).useCompletedFinalized(currentSubStateId);
					break;
				case WordEntityState.USE_FAILED:
					((_ai as ArtifactAI)).useFailedFinalized(currentSubStateId);
					break;
				case WordEntityState.HURT:
					break;
				case WordEntityState.DYING:
					break;
				case WordEntityState.DEAD:
					break;
			}
		}

		#endregion
	}
}
