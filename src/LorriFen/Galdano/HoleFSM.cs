/*
 * Transition rules and entry actions for the pit trap. Accepted transitions are NONE to IDLE or
 * ATTACK, IDLE to ATTACK or DYING, ATTACK to DYING, and DYING to DEAD; DEAD accepts nothing.
 * Entering ATTACK plays the attack animation and sound and enables the effectors. DYING switches
 * off all colliders and calls the dying handler, and DEAD calls the dead handler. Exit processing
 * does nothing for the known states.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class HoleFSM : TrapFSM
	{
		// *********************************************************************
		// MÉTODOS DE INSTANCIA
		// *********************************************************************
		public HoleFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base(entity, ai, animations, soundController)
		{
		}

		// ----------------------------------------------------------------------
		protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
		{
			// Any unmatched proposal returns false; for example ATTACK to IDLE is refused, so the
			// hole stays in ATTACK.
			switch(currentState)
			{
				case WordEntityState.NONE:
					if(newState == WordEntityState.IDLE || newState == WordEntityState.ATTACK)
					{
						return true;
					}
					break;

				case WordEntityState.IDLE:
					if((newState == WordEntityState.ATTACK) || (newState == WordEntityState.DYING))
					{
						return true;
					}
					break;         

				case WordEntityState.ATTACK:
					if(newState == WordEntityState.DYING)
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

				// A state without a case logs a message and refuses the transition.
				default:
					showDefaultStateMessage<TrapFSM>();
					break;
			}
			return false;
		}

		// ----------------------------------------------------------------------
		protected override void exitStateProcessing()
		{
			switch(previousState)
			{
				case WordEntityState.NONE:
					break;

				case WordEntityState.IDLE:
					break;

				case WordEntityState.ATTACK:
					break;

				case WordEntityState.DYING:
					break;
			
				case WordEntityState.DEAD:
					break;

				default:
					showDefaultStateMessage<HoleFSM>();
					break;
			}
		}

		// ------------------------------------------------------------------------
		protected override void enterStateProcessing()
		{
			//Variable autónoma de entidad que define su estado
			switch(currentState)
			{
				case WordEntityState.NONE:
					break;

				case WordEntityState.IDLE:
					// IDLE only turns colliders on; it starts no animation or sound.
					_entity.enableAllColliders(true);
					break;
            
				case WordEntityState.ATTACK:
					// The attack animation always uses index 0, while the sound follows the
					// current substate.
					_animations.showAttack(0);
					_sounds.play(currentState, currentSubStateId);
					_entity.enableEffectors(true);
					break;

				case WordEntityState.DYING:
					_entity.enableAllColliders(false);
					// The dying animation follows the substate HoleAI chose: 1 from IDLE, 2 from
					// ATTACK.
					_animations.showDying(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					_entity.ToAutonomousEntity().entityDyingHandler();
					break;

				case WordEntityState.DEAD:
					_animations.showDead(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					_entity.ToAutonomousEntity().entityDeadHandler();
					break;

				default:
					showDefaultStateMessage<HoleFSM>();
					break;
			}
		}
	}
}
