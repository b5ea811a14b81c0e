/*
 * Subclasses the mob state machine so that leaving a state runs this archer's cleanup. Leaving
 * IDLE resets the idle timer on the owning ArcherCooperTrainingLvl3AI, leaving ATTACK starts the
 * attack rest time, and leaving CHASE or BACK_TO_BASE stops movement.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ArcherCooperTrainingFSM : MobFSM
	{

		public ArcherCooperTrainingFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds soundController) : base(entity,ai,animations,movement,soundController)
		{		
		}
		        
		/// <summary>
		/// realiza la lógica de finalización de los estados
		/// </summary>
		protected override void exitStateProcessing()
		{
			// By the time this runs, processNextState has already moved the old state into
			// previousState, so previousState is the state being left.
			switch(previousState)
			{
			case WordEntityState.NONE:
				break;
				
			case WordEntityState.APPEAR:
				break;
				
			case WordEntityState.IDLE:
				(_ai as ArcherCooperTrainingLvl3AI).exitIdleState();
				break;
				
			case WordEntityState.CHASE:
				_movement.stop();
				break;
				
			case WordEntityState.TURN:
				break;
				
			case WordEntityState.HURT:
				break;
				
			case WordEntityState.ATTACK:
				((MobAI)_ai).setAttackRestTime();
				break;
				
			case WordEntityState.BACK_TO_BASE:
				_movement.stop();
				break;
				
			case WordEntityState.TELEPORT:
				break;
				
			case WordEntityState.DYING:
				break;
			
			case WordEntityState.DEAD:
				break;

			case WordEntityState.TAUNT:
				break;

			case WordEntityState.DEFY:
				break;

			case WordEntityState.JUMPING:
				break;

			case WordEntityState.CROUCH:
				break;

			case WordEntityState.FALLING:
				break;

				default:
					// Any state not listed here, such as LANDING, is logged as unhandled.
					Debug.Log("Exit State: "+previousState);
					showDefaultStateMessage<ArcherCooperTrainingFSM>();
					break;
			}
		}
	}
}
