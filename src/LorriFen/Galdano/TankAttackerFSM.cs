/*
 * Whitelists the state transitions for the tank, rejecting every pair not listed. NONE goes to
 * APPEAR and APPEAR to IDLE. IDLE goes to CHASE, ATTACK, TURN or BACK_TO_BASE, and CHASE to IDLE,
 * ATTACK, TURN or BACK_TO_BASE. TURN and ATTACK return to IDLE, BACK_TO_BASE goes to IDLE or TURN,
 * DYING goes to DEAD, and DEAD goes nowhere. No state accepts HURT.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class TankAttackerFSM : MobFSM
	{
		public TankAttackerFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds soundController)
			: base (entity, ai, animations, movement, soundController)
		{

		}

		protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
		{
			// This early return accepts DYING from any current state, including DYING and DEAD.
			if (newState == WordEntityState.DYING) return true;

			switch (currentState)
			{
			case WordEntityState.NONE:
				if (newState == WordEntityState.APPEAR)
				{
					return true;
				}
				break;
			case WordEntityState.APPEAR:
				if (newState == WordEntityState.IDLE)
				{
					return true;
				}
				break;
			case WordEntityState.IDLE:
				if (newState == WordEntityState.CHASE || newState == WordEntityState.ATTACK || newState == WordEntityState.TURN ||
					newState == WordEntityState.BACK_TO_BASE)
				{
					return true;
				}
				break;
			case WordEntityState.CHASE:
				if (newState == WordEntityState.IDLE || newState == WordEntityState.ATTACK || newState == WordEntityState.TURN
					|| newState == WordEntityState.BACK_TO_BASE)
				{
					return true;
				}
				break;
			case WordEntityState.TURN:
				if (newState == WordEntityState.IDLE)
				{
					return true;
				}
				break;
			case WordEntityState.ATTACK:
				if (newState == WordEntityState.IDLE)
				{
					return true;
				}
				break;
			case WordEntityState.BACK_TO_BASE:
				if (newState == WordEntityState.IDLE || newState == WordEntityState.TURN)
				{
					return true;
				}
				break;
			case WordEntityState.DYING:
				if (newState == WordEntityState.DEAD)
				{
					return true;
				}
				break;
			case WordEntityState.DEAD:
				break;
			default:
				// An unexpected current state is reported and then rejected.
				this.showDefaultStateMessage<MobAI>();
				break;
			}
			return false;
		}



	}
}
