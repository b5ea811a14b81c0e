/*
 * Defines which state changes the jester accepts and what each state does on entry.
 * validateNextState allows NONE to IDLE, IDLE to IDLE with substate 1 or 2, IDLE to DYING, and
 * DYING to DEAD. It refuses every other request, and DEAD accepts nothing. On entry, APPEAR and
 * IDLE turn colliders on and play their animation, while DYING turns them off only in substate 1.
 * Exit processing does nothing for any state.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class JesterFSM : WordEntityFSM
	{

		public JesterFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) :
		base(entity, ai, animations, soundController)
		{
		}


		#region WordEntityFSM Members

		protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
		{
			switch (currentState)
			{
				case WordEntityState.NONE:
					if (newState == WordEntityState.IDLE)
						return true;
					break;

				case WordEntityState.IDLE:
					// IDLE with any other substate index falls through and is refused.
					if (newState == WordEntityState.IDLE && nextSubstateIndex == 1)
						return true;
					if (newState == WordEntityState.IDLE && nextSubstateIndex == 2)
						return true;
					if (newState == WordEntityState.DYING)
						return true;
					break;

				case WordEntityState.DYING:
					if (newState == WordEntityState.DEAD)
						return true;
					break;
				
				case WordEntityState.DEAD:
					break;

				default:
					showDefaultStateMessage<JesterFSM>();
					break;
			}
			return false;
		}

		protected override void enterStateProcessing()
		{
			switch (currentState)
			{
				case WordEntityState.NONE:
					break;

				case WordEntityState.APPEAR:
					_entity.enableAllColliders(true);
					_animations.showAppear(currentSubStateId);
					break;

				case WordEntityState.IDLE:
					_animations.showIdle(currentSubStateId);
					_entity.enableAllColliders(true);
					_sounds.play(currentState, currentSubStateId);
					break;

				case WordEntityState.DYING:
					_animations.showDying(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					// JesterAI proposes DYING with substate 1 after the EART kill and with 0 after
					// the leech drain. Only the EART kill switches colliders off here.
					if(currentSubStateId ==  1)
						_entity.enableAllColliders(false);
					break;
				
				case WordEntityState.DEAD:
					break;

				default:
					showDefaultStateMessage<JesterFSM>();
					break;
			}
		}
    

		protected override void exitStateProcessing()
		{
			switch (previousState)
			{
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
					showDefaultStateMessage<JesterFSM>();
					break;
			}
		}
		#endregion

	}

}
