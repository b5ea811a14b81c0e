/*
 * Defines the ocean trap's transition rules and enter actions. IDLE may re-enter itself only with
 * substate 1 or 2, which is how OceanAI repaints its idle on element hits; IDLE accepts no other
 * target. NONE may go straight to IDLE, skipping APPEAR. Entering IDLE reads OceanAI.subState, so
 * this FSM relies on an OceanAI owner.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class OceanFSM : TrapFSM 
	{
		public OceanFSM (WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base (entity, ai, animations, soundController)
		{
		}
		protected override bool validateNextState (WordEntityState newState, int nextSubstateIndex)
		{
			switch (currentState)
			{
			case WordEntityState.NONE:
				if(newState == WordEntityState.APPEAR || newState == WordEntityState.IDLE)
				{
					return true;
				}
				break;
			case WordEntityState.APPEAR:
				if(newState == WordEntityState.IDLE)
				{
					return true;
				}
				break;
			case WordEntityState.IDLE:
				if(newState == WordEntityState.IDLE)
				{
					// A request for IDLE with substate 0, or any other target, is refused while
					// idle.
					if(nextSubstateIndex == 1 || nextSubstateIndex == 2)
					 {
						return true;
					}
				}
				break;
			case WordEntityState.HURT:
				if(newState == WordEntityState.IDLE || newState == WordEntityState.DYING)
				{
					return true;
				}
				break;
			case WordEntityState.ATTACK:
				if(newState == WordEntityState.IDLE || newState == WordEntityState.HURT || newState == WordEntityState.DYING)
				{
					return true;
				}
				break;
			case WordEntityState.DYING:
				if(newState == WordEntityState.DEAD)
				{
					return true;
				}
				break;
			case WordEntityState.DEAD:
				break;
			default:
				showDefaultStateMessage<TrapFSM>();
				break;
			}

			return false;
		}

		protected override void enterStateProcessing ()
		{
			switch (currentState)
			{
			case WordEntityState.NONE:
				break;
			case WordEntityState.APPEAR:
				_entity.enableAllColliders(true);
				_animations.showAppear(0);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.IDLE:
				// Uses the AI's subState rather than currentSubStateId. OceanAI sets the field
				// before proposing, so the two agree.
				_animations.showIdle((_ai as OceanAI).subState);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.HURT:
				_animations.showHurt(0);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.ATTACK:
				_animations.showAttack(0);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.DYING:
				_animations.showDying(0);
				_sounds.play(currentState, currentSubStateId);
				_entity.enableAllColliders(false);
				// Colliders go off on dying so the trap stops reacting.
				_entity.ToAutonomousEntity().entityDyingHandler();
				break;
			case WordEntityState.DEAD:
				// DEAD plays a sound and the dead handler but no animation.
				_sounds.play(currentState, currentSubStateId);
				_entity.ToAutonomousEntity().entityDeadHandler();
				break;
			default:
				showDefaultStateMessage<OceanFSM>();
				break;
			}
		}
	}
}
