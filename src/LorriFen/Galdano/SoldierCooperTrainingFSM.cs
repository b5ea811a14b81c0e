/*
 * State machine for the training soldier that changes only what happens on leaving a state.
 * Leaving IDLE resets the AI's idle timer, leaving CHASE or BACK_TO_BASE stops movement, and
 * leaving ATTACK starts the attack rest time. Other listed states need no cleanup, and an unlisted
 * state is logged through showDefaultStateMessage.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoldierCooperTrainingFSM : MobFSM
	{
		public SoldierCooperTrainingFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds soundController)
			: base(entity, ai, animations, movement, soundController)
		{}

		protected override void exitStateProcessing()
		{
			switch (previousState)
			{
				case WordEntityState.NONE:
					break;
				case WordEntityState.APPEAR:
					break;
				case WordEntityState.IDLE:
					(_ai as SoldierCooperTrainingLvl3AI).exitIdleState();
					break;
				case WordEntityState.CHASE:
					_movement.stop();
					break;
				case WordEntityState.TURN:
					break;
				case WordEntityState.HURT:
					break;
				case WordEntityState.ATTACK:
					(_ai as MobAI).setAttackRestTime();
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
					Debug.Log("Exit State: " + previousState);
					this.showDefaultStateMessage<SoldierCooperTrainingFSM>();
					break;
			}
		}
	}
}
